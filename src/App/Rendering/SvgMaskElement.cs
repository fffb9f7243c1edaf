/*
 * Gives a mask's box and the unit systems that its box and content are measured in.
 */
namespace App.Rendering
{
	/// <summary>
	/// A mask: its box (-10%, -10%, 120%, 120% of the masked element by default) and content.
	/// </summary>
	internal class SvgMaskElement : SvgContainer
	{
		/// <summary>
		/// A missing x or y falls back to -10% and a missing width or height to 120%, so an unset
		/// box reaches a tenth past each side; a value that is given but does not parse gives 0
		/// instead.
		/// </summary>
		public SvgLengthAttribute X { get { return new SvgLengthAttribute(GetAttribute("x") ?? "-10%", 0); } }
		public SvgLengthAttribute Y { get { return new SvgLengthAttribute(GetAttribute("y") ?? "-10%", 0); } }
		public SvgLengthAttribute Width { get { return new SvgSizeAttribute(GetAttribute("width") ?? "120%", 0); } }
		public SvgLengthAttribute Height { get { return new SvgSizeAttribute(GetAttribute("height") ?? "120%", 0); } }

		/// <summary>
		/// The box and the content pass different values, 1 here and 0 below.
		/// </summary>
		public SvgUnitsAttribute MaskUnits
		{
			get { return new SvgUnitsAttribute(GetAttribute("maskUnits"), 1); }
		}

		public SvgUnitsAttribute MaskContentUnits
		{
			get { return new SvgUnitsAttribute(GetAttribute("maskContentUnits"), 0); }
		}
	}
}
