/*
 * Wraps a Windows hook on the current thread and turns its CBT calls into window events.
 * WindowsHook installs the native hook, and its HookProc raises HookInvoked for each non-negative
 * call and then passes the call to the next hook. DialogHook subscribes to HookInvoked and casts
 * the code to DialogMessageKind. It reads the class name and title of the window whose handle
 * comes in wParam into shared fields, then raises WindowCreated, WindowActivated or
 * WindowDestroyed with a copy of those fields. Events arrive only between Install and Uninstall.
 */
using System;

namespace App.Hooks
{
	/// <summary>
	/// Data of a window reported by the hook
	/// </summary>
	internal class WindowEventArgs : EventArgs
	{
		public IntPtr Handle;
		public string Title;
		public string ClassName; //the window class name
		public bool IsDialog; //is dialog class?
	}//end class WindowEventArgs

	/// <summary>
	/// Hook more general class
	/// </summary>
	internal class WindowsHook
	{
		//the main event
		public event HookEventHandler HookInvoked;

		// for window hooks
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		protected static extern IntPtr SetWindowsHookEx(HookType idHook, HookCallback lpfn, IntPtr hMod, int dwThreadId);	//"User32.DLL" 

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		protected static extern int UnhookWindowsHookEx(IntPtr hhk);	//"User32.DLL" 
 
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		protected static extern int CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);		//"User32.DLL" 

		protected void RaiseHookEvent(HookEventArgs e)
		{
			if (HookInvoked != null)
			{
				HookInvoked(this, e);
			}
		}

		protected IntPtr hookHandle = IntPtr.Zero;
		/// <summary>
		/// Kept in a field so the delegate handed to native code stays reachable for as long as the
		/// hook is installed.
		/// </summary>
		protected WindowsHook.HookCallback hookCallback;
		protected HookType hookType;
		public WindowsHook(HookType type)
		{
			hookType = type;
			hookCallback = new HookCallback(this.HookProc);
		}

		/// <summary>
		/// With a caller's callback, HookProc is not installed, so HookInvoked fires only if that
		/// callback raises it.
		/// </summary>
		public WindowsHook(HookType type, WindowsHook.HookCallback callback)
		{
			this.hookType = type;
			this.hookCallback = callback;
		}

		protected int HookProc(int code, IntPtr wParam, IntPtr lParam)
		{
			// Negative codes go straight to the next hook without raising HookInvoked.
			if (code < 0)
			{
				return CallNextHookEx(hookHandle, code, wParam, lParam);
			}
			HookEventArgs args = new HookEventArgs();
			args.code = code;
			args.wParam = wParam;
			args.lParam = lParam;
			RaiseHookEvent(args);
			return CallNextHookEx(hookHandle, code, wParam, lParam);
		}

		public void Install()
		{
			// A zero module handle with the current thread id limits the hook to this thread, and
			// the returned handle is kept for CallNextHookEx and Uninstall.
			hookHandle = SetWindowsHookEx(hookType, hookCallback, IntPtr.Zero, AppDomain.GetCurrentThreadId());
		}

		public void Uninstall()
		{
			UnhookWindowsHookEx(hookHandle);
		}

		//delegates
		public delegate void HookEventHandler(object sender, HookEventArgs e);
		public delegate int HookCallback(int code, IntPtr wParam, IntPtr lParam);
	}//end class WindowsHook

	/// <summary>
	/// Hook that reports window events of the current thread
	/// </summary>
	internal class DialogHook : WindowsHook
	{
		//window events
		public event WindowEventHandler WindowCreated;
		public event WindowEventHandler WindowActivated;
		public event WindowEventHandler WindowDestroyed;

		//delegates
		public delegate void WindowEventHandler(object sender, WindowEventArgs e);

		public DialogHook() : base (HookType.Cbt)
		{
			this.HookInvoked += new WindowsHook.HookEventHandler(this.OnHookInvoked);
		}

		public DialogHook(WindowsHook.HookCallback callback) : base(HookType.Cbt, callback)
		{
			this.HookInvoked += new WindowsHook.HookEventHandler(this.OnHookInvoked);
		}

		private void OnHookInvoked(object sender, HookEventArgs e)
		{
			//create messages
			DialogMessageKind kind = (DialogMessageKind)e.code;
			IntPtr wParam = e.wParam;
			IntPtr lParam = e.lParam;

			// Codes other than these three kinds raise nothing, and HookProc still passes the call
			// on to the next hook.
			switch (kind)
			{
				case DialogMessageKind.CreateWindow:
					HandleCreate(wParam, lParam);
					break;
				case DialogMessageKind.ActivateWindow:
					HandleActivate(wParam, lParam);
					break;
				case DialogMessageKind.DestroyWindow:
					HandleDestroy(wParam, lParam);
					break;
			}
		}//end OnHookInvoked

		private void HandleCreate(IntPtr wParam, IntPtr lParam)
		{
			ReadWindowInfo(wParam);
			RaiseWindowCreated();
		}

		private void HandleActivate(IntPtr wParam, IntPtr lParam)
		{
			ReadWindowInfo(wParam);
			RaiseWindowActivated();
		}

		private void HandleDestroy(IntPtr wParam, IntPtr lParam)
		{
			ReadWindowInfo(wParam);
			RaiseWindowDestroyed();
		}

		/// <summary>
		/// Overwrites the shared fields that FillEventArgs copies, so each Raise call must follow
		/// its read within the same hook call.
		/// </summary>
		private void ReadWindowInfo(IntPtr wParam)
		{
			windowHandle = wParam;

			//get class nm
			System.Text.StringBuilder className = new System.Text.StringBuilder();
			// The buffers cap the class name at 40 and the title at 256 characters, including the
			// terminator, so a 50-character class name comes back cut to 39.
			className.Capacity = 40;
			GetClassName(windowHandle, className, 40);
			windowClassName = className.ToString();

			//get title
			System.Text.StringBuilder title = new System.Text.StringBuilder();
			title.Capacity = 256;
			GetWindowText(windowHandle, title, 256);
			windowTitle = title.ToString();

			//get if dialog
			isDialogClass = (windowClassName == "#32770");
		}

		protected virtual void RaiseWindowCreated()
		{
			// Event args are built only when a handler is subscribed, so with no handlers the
			// window data is read but not passed on.
			if (WindowCreated != null)
			{
				WindowEventArgs args = new WindowEventArgs();
				FillEventArgs(args);
				this.WindowCreated(this, args);
			}
		}

		protected virtual void RaiseWindowActivated()
		{
			if (WindowActivated != null)
			{
				WindowEventArgs args = new WindowEventArgs();
				FillEventArgs(args);
				this.WindowActivated(this, args);
			}
		}

		protected virtual void RaiseWindowDestroyed()
		{
			if (WindowDestroyed != null)
			{
				WindowEventArgs args = new WindowEventArgs();
				FillEventArgs(args);
				this.WindowDestroyed(this, args);
			}
		}

		private void FillEventArgs(WindowEventArgs e)
		{
			//create message struct
			e.Handle = windowHandle;
			e.Title = windowTitle;
			e.ClassName = windowClassName;
			e.IsDialog = isDialogClass;
		}

		/// <summary>
		/// Hold the last window that was read, and stay valid only between ReadWindowInfo and the
		/// Raise call that follows it.
		/// </summary>
		protected IntPtr windowHandle = IntPtr.Zero;
		protected string windowTitle = "";
		protected string windowClassName = "";
		protected bool isDialogClass = false;

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		protected static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder className, int maxCount);	//"User32.DLL"

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		protected static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int maxCount);	//"User32.DLL"
	}

	

}//end namespace
