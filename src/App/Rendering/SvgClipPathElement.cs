namespace App.Rendering
{
	/// <summary>
	/// A clipPath: the union of its shapes and text clips what refers to it.
	/// </summary>
	internal class SvgClipPathElement : SvgContainer
	{
		public SvgUnitsAttribute Units
		{
			get { return new SvgUnitsAttribute(GetAttribute("clipPathUnits"), 0); }
		}

		public SvgClipAttribute Clip
		{
			get { return new SvgClipAttribute(this); }
		}
	}
}
