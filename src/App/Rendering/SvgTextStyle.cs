/*
 * Reads one node's text properties once, at construction, into fields that the getters hand back
 * unchanged, so the object reflects the node as it stood when built.
 */
namespace App.Rendering
{
	/// <summary>
	/// The text properties: text-anchor (0 start, 1 middle, 2 end), word-spacing and
	/// letter-spacing (0 for normal), baseline-shift and text-decoration (0 none, 1 underline,
	/// 2 overline, 3 line-through).
	/// </summary>
	internal class SvgTextStyle
	{
		private static readonly string[] Anchors = { "start", "middle", "end" };
		private static readonly string[] Decorations = { "none", "underline", "overline", "line-through" };

		private SvgNumberAttribute anchor;
		private SvgLengthAttribute wordSpacing;
		private SvgLengthAttribute letterSpacing;
		private SvgBaselineShift baselineShift;
		private SvgNumberAttribute decoration;

		public SvgTextStyle(SvgNode owner)
		{
			// A keyword's index in Anchors becomes its number, with 0 for anything else; for
			// example "middle" gives 1. The first three properties come through GetProperty, the
			// last two through GetAttribute.
			anchor = SvgNumberAttribute.Parse(owner.GetProperty("text-anchor"), Anchors, 0);
			wordSpacing = new SvgLengthAttribute(owner.GetProperty("word-spacing"), 0);
			letterSpacing = new SvgLengthAttribute(owner.GetProperty("letter-spacing"), 0);
			baselineShift = new SvgBaselineShift(owner.GetAttribute("baseline-shift"));
			// The value is likewise indexed in Decorations, so "line-through" gives 3.
			decoration = SvgNumberAttribute.Parse(owner.GetAttribute("text-decoration"), Decorations, 0);
		}

		public SvgNumberAttribute Anchor
		{
			get { return anchor; }
		}

		public SvgLengthAttribute WordSpacing
		{
			get { return wordSpacing; }
		}

		public SvgLengthAttribute LetterSpacing
		{
			get { return letterSpacing; }
		}

		public SvgBaselineShift BaselineShift
		{
			get { return baselineShift; }
		}

		public SvgNumberAttribute Decoration
		{
			get { return decoration; }
		}
	}
}
