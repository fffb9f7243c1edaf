using System;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The position of an element's content that goes on inside an enclosing layout: it starts
	/// from the content position that layout stands at.
	/// </summary>
	internal class AdapterPosition : ElementLayout
	{
		public AdapterPosition(FoElement element, ElementLayout layout, ContentContext context) : base(element)
		{
			if(layout != null)
				SetContent(layout.Content, element);
		}
	}
}
