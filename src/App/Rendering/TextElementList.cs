using System.Collections;

namespace App.Rendering
{
	/// <summary>
	/// The text elements a glyph run is built from, in order.
	/// </summary>
	internal class TextElementList : CollectionBase
	{
		public int Add(SvgTextPositioning element)
		{
			return List.Add(element);
		}

		public SvgTextPositioning this[int index]
		{
			get { return (SvgTextPositioning)List[index]; }
		}
	}
}
