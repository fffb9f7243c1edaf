/*
 * Reads visibility through GetProperty and display through GetAttribute, both once in the
 * constructor; the getters return those fixed values.
 */
namespace App.Rendering
{
	/// <summary>
	/// Visibility (inherited: 0 visible, 1 hidden, 2 collapse) and display (Mode 16 for none,
	/// 0 otherwise).
	/// </summary>
	internal class SvgDisplayAttribute
	{
		private static readonly string[] VisibilityKeywords = { "visible", "hidden", "collapse" };

		private SvgNumberAttribute visibility;
		private SvgNumberAttribute mode;

		public SvgDisplayAttribute(SvgNode owner)
		{
			visibility = SvgNumberAttribute.Parse(owner.GetProperty("visibility"), VisibilityKeywords, 0);
			string display = owner.GetAttribute("display");
			// Only "none" after trimming gives 16. The flag passed is whether display is absent.
			// For example, " none " gives 16 and "inline" gives 0.
			mode = new SvgNumberAttribute(display != null && display.Trim() == "none" ? 16 : 0, display == null);
		}

		public SvgNumberAttribute Visibility
		{
			get { return visibility; }
		}

		public SvgNumberAttribute Mode
		{
			get { return mode; }
		}
	}
}
