namespace App.Rendering
{
	/// <summary>
	/// The inherited font properties: font-size (the size of the "font" settings where nothing
	/// sets it), font-family, font-weight and font-style.
	/// </summary>
	internal class SvgFontAttribute
	{
		private SvgLengthAttribute size;
		private string family;
		private string weight;
		private string style;

		public SvgFontAttribute(SvgNode owner)
		{
			double defaultSize = owner.OwnerRoot != null ? owner.OwnerRoot.DefaultFontSize : SvgLengthAttribute.DefaultFontSize;
			size = new SvgLengthAttribute(owner.GetProperty("font-size"), defaultSize);
			family = owner.GetProperty("font-family");
			weight = owner.GetProperty("font-weight");
			style = owner.GetProperty("font-style");
		}

		public SvgLengthAttribute Size
		{
			get { return size; }
		}

		/// <summary>
		/// The family list as written, or null.
		/// </summary>
		public string Family
		{
			get { return family; }
		}

		public bool IsBold
		{
			get { return weight == "bold" || weight == "bolder" || weight == "600" || weight == "700" || weight == "800" || weight == "900"; }
		}

		public bool IsItalic
		{
			get { return style == "italic" || style == "oblique"; }
		}
	}
}
