using System.Xml;

namespace App.Rendering
{
	/// <summary>
	/// A text element.
	/// </summary>
	internal class SvgTextElement : SvgTextPositioning
	{
		/// <summary>
		/// The glyph orientation text is set with: upright (no quarter turns).
		/// </summary>
		public const int DefaultLayout = 0;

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
