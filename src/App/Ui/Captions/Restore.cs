using System.Drawing;

namespace App.Ui.Captions
{
	/// <summary>
	/// What a closed window needs to come back as it was: its size.
	/// </summary>
	internal class Restore
	{
		private Size displaySize;

		public Restore(Size displaySize)
		{
			this.displaySize = displaySize;
		}

		public Size DisplaySize
		{
			get { return displaySize; }
		}
	}
}
