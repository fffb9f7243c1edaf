namespace App.Rendering
{
	/// <summary>
	/// The mask an element refers to, as "#id"; none when it has none.
	/// </summary>
	internal class SvgMaskingAttribute
	{
		private SvgStringAttribute mask;

		public SvgMaskingAttribute(SvgNode owner)
		{
			mask = SvgStringAttribute.FromUrl(owner.GetAttribute("mask"));
		}

		public SvgStringAttribute Mask
		{
			get { return mask; }
		}
	}
}
