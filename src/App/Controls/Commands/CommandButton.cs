using System.Drawing;
using App.Ui.Rendering;

namespace App.Controls.Commands
{
	/// <summary>
	/// A command's place on a CommandControl: its bounds, set by the layout engine, and its state.
	/// </summary>
	internal class CommandButton
	{
		private IChildStyle style;
		private CommandBase command;

		public bool Visible;
		public Rectangle Bounds;
		public ItemState State;

		public CommandButton(IChildStyle style, CommandBase command)
		{
			this.style = style;
			this.command = command;
		}

		public CommandBase Command
		{
			get { return command; }
		}

		public bool Contains(Point point)
		{
			return Visible && Bounds.Contains(point);
		}

		public void Draw(Graphics graphics, Rectangle clip)
		{
			if (Visible && Bounds.IntersectsWith(clip))
				command.Draw(graphics, style, Bounds, State, style.ButtonOrientation == BarOrientation.Vertical);
		}
	}
}
