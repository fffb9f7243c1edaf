/*
 * A g element whose getters build a new attribute object from its current attributes on every
 * call, so nothing is cached between reads.
 */
namespace App.Rendering
{
	/// <summary>
	/// A g element.
	/// </summary>
	internal class SvgGroupElement : SvgContainer
	{
		/// <summary>
		/// Returning true here sets g apart from containers such as defs, which keep the default
		/// false.
		/// </summary>
		public override bool IsGroup
		{
			get { return true; }
		}

		public SvgDisplayAttribute Display
		{
			get { return new SvgDisplayAttribute(this); }
		}

		public SvgFontAttribute Font
		{
			get { return new SvgFontAttribute(this); }
		}

		public SvgTransformAttribute Transform
		{
			get { return new SvgTransformAttribute(GetAttribute("transform")); }
		}

		public SvgOpacity Opacity
		{
			get { return new SvgOpacity(this); }
		}

		public SvgMaskingAttribute Masking
		{
			get { return new SvgMaskingAttribute(this); }
		}

		public SvgClipAttribute Clip
		{
			get { return new SvgClipAttribute(this); }
		}
	}
}
