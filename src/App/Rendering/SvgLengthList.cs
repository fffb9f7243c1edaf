using System.Collections;

namespace App.Rendering
{
	/// <summary>
	/// A list of SvgLengthAttribute, such as stroke-dasharray.
	/// </summary>
	internal class SvgLengthList
	{
		private ArrayList items;

		public SvgLengthList(string text)
		{
			items = SvgLengthAttribute.ParseList(text);
		}

		public int GetCount()
		{
			return items.Count;
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
