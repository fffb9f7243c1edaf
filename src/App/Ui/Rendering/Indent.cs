namespace App.Ui.Rendering
{
	/// <summary>
	/// Space kept free on each side of a block.
	/// </summary>
	internal struct Indent
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;

		public Indent(int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
	}
}
