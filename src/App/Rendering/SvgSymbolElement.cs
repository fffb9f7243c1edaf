namespace App.Rendering
{
	/// <summary>
	/// A symbol: drawn only through a use.
	/// </summary>
	internal class SvgSymbolElement : SvgContainer
	{
		internal static readonly string[] OverflowKeywords = { "visible", "hidden", "scroll", "auto" };

		public override int Type
		{
			get { return 22; }
		}

		public SvgViewBox ViewBox
		{
			get { return new SvgViewBox(GetAttribute("viewBox")); }
		}

		/// <summary>
		/// 1 where the content is clipped to the box (hidden, the default), 0 where it is not.
		/// </summary>
		public SvgNumberAttribute Overflow
		{
			get { return Clipping(this); }
		}

		internal static SvgNumberAttribute Clipping(SvgNode owner)
		{
			int value = (int)SvgNumberAttribute.Parse(owner.GetAttribute("overflow"), OverflowKeywords, 1).Value;
			return new SvgNumberAttribute(value == 1 || value == 2 ? 1 : 0);
		}
	}
}
