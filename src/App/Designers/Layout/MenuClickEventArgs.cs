using System;

namespace App.Designers.Layout
{
	/// <summary>
	/// Tells a clicked menu item how it was chosen.
	/// </summary>
	internal class MenuClickEventArgs : EventArgs
	{
		public enum ClickSource
		{
			Mouse,
			Keyboard,
			Mnemonic,
			Shortcut
		}

		private ClickSource source;

		public MenuClickEventArgs(ClickSource source)
		{
			this.source = source;
		}

		public ClickSource Source
		{
			get { return source; }
		}
	}
}
