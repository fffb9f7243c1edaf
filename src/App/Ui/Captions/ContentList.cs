/*
 * Typed Content list over CollectionBase; Add returns the stored content, which CaptionBar.Add
 * passes to its caller.
 */
using System.Collections;

namespace App.Ui.Captions
{
	internal class ContentList : CollectionBase
	{
		public Content Add(Content value)
		{
			List.Add(value);
			return value;
		}

		public bool Contains(Content value)
		{
			return List.Contains(value);
		}

		public Content this[int index]
		{
			get { return (Content)List[index]; }
		}
	}
}
