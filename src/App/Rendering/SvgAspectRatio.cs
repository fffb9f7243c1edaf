namespace App.Rendering
{
	/// <summary>
	/// preserveAspectRatio: Value 0 is none, 1 to 9 are xMinYMin, xMidYMin, xMaxYMin, xMinYMid,
	/// xMidYMid (the default), xMaxYMid, xMinYMax, xMidYMax, xMaxYMax; Slice is set for slice
	/// (meet is the default).
	/// </summary>
	internal class SvgAspectRatio
	{
		private static readonly string[] Alignments = { "none", "xMinYMin", "xMidYMin", "xMaxYMin", "xMinYMid", "xMidYMid", "xMaxYMid", "xMinYMax", "xMidYMax", "xMaxYMax" };

		private int value = 5;
		private bool slice;

		public SvgAspectRatio(string text)
		{
			if (text == null)
				return;
			foreach (string word in text.Split(' ', '\t', '\r', '\n'))
			{
				int index = System.Array.IndexOf(Alignments, word);
				if (index >= 0)
					value = index;
				else if (word == "slice")
					slice = true;
			}
		}

		public int Value
		{
			get { return value; }
		}

		public bool Slice
		{
			get { return slice; }
		}
	}
}
