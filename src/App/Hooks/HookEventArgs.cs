using System;

namespace App.Hooks
{
	/// <summary>
	/// Parameters of a hook call
	/// </summary>
	internal class HookEventArgs : System.EventArgs
	{
		//hook parameters
		public int code; //DialogMessageKind
		/// <summary>
		/// Native hook arguments, unchanged. DialogHook reads wParam as the window handle.
		/// </summary>
		public IntPtr wParam;
		public IntPtr lParam;
	}//end class HookEventArgs
}//end namespace
