using System.Xml;

namespace App.Rendering
{
	/// <summary>
	/// A text element.
	/// </summary>
	internal class SvgTextElement : SvgTextPositioning
	{
		public override int Type
		{
			get { return 5; }
		}

		internal override void Load(SvgParser parser, XmlElement element, SvgNode parent)
		{
			base.Load(parser, element, parent);
			if (GetAttribute("space") != "preserve")
			{
				Collapse(true);
				TrimEnd();
			}
		}
	}
}
