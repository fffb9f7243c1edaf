using System.Drawing;

namespace App.Ui.Captions
{
	/// <summary>
	/// What a closed or floated window needs to come back as it was: its size and its place in its zone.
	/// </summary>
	internal class Restore
	{
		private Size displaySize;
		private int position = -1;

		public Restore(Size displaySize)
		{
			this.displaySize = displaySize;
		}

		public Restore(Size displaySize, int position) : this(displaySize)
		{
			this.position = position;
		}

		/// <summary>
		/// The window's index among its zone's windows; -1 puts it after them.
		/// </summary>
		public int Position
		{
			get { return position; }
		}

		public Size DisplaySize
		{
			get { return displaySize; }
		}
	}
}
