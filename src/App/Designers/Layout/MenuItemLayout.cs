using System.Drawing;

namespace App.Designers.Layout
{
	/// <summary>
	/// Where the menu bar drew one of its items (or the overflow chevron), and what it reacts to.
	/// </summary>
	internal class MenuItemLayout
	{
		public Rectangle DrawRect;
		public Rectangle SelectRect;
		public CommandHost Command;
		public bool Chevron;
		public char Mnemonic;

		public MenuItemLayout(Rectangle chevronRect)
		{
			DrawRect = SelectRect = chevronRect;
			Chevron = true;
		}

		public MenuItemLayout(CommandHost command, Rectangle drawRect, Rectangle selectRect)
		{
			Command = command;
			DrawRect = drawRect;
			SelectRect = selectRect;
			int amp = command.Text.IndexOf('&');
			if (amp >= 0 && amp < command.Text.Length - 1)
				Mnemonic = char.ToUpper(command.Text[amp + 1]);
		}

		public bool Enabled
		{
			get { return Chevron || Command.Enabled; }
		}

		public bool Separator
		{
			get { return !Chevron && Command.Text == "-"; }
		}

		/// <summary>
		/// True for an item that opens a drop-down.
		/// </summary>
		public bool Expansion
		{
			get { return Chevron || Command.Items.Count > 0; }
		}
	}
}
