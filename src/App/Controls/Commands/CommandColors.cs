/*
 * Adapts a CommandControl to IChildStyle for its commands. Font, visual style, orientation,
 * display mode, text placement and fore colour are read from the owner on every call, so they
 * follow later changes to the control. The highlight, pressed, checked, margin and separator
 * colours map onto members of the ColorScheme base, which is built from the same owner. IsActive
 * reports the owner's HorizontalText. The checked colours reuse HotDark and PressedLight, so
 * checked buttons share colours with hover and press.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Controls.Commands
{
	/// <summary>
	/// The palette of a CommandControl, handed to its commands as their style: font, style and
	/// layout come from the control, the colours from the Office2003 scheme.
	/// </summary>
	internal class CommandColors : ColorScheme, IChildStyle
	{
		private CommandControl owner;

		public CommandColors(CommandControl owner) : base(owner)
		{
			this.owner = owner;
		}

		public Control Owner { get { return owner; } }
		public Font Font { get { return owner.Font; } }
		VisualStyle IChildStyle.Style { get { return owner.Style; } }
		public BarOrientation ButtonOrientation { get { return owner.ButtonOrientation; } }
		public ContentMode DisplayMode { get { return owner.DisplayMode; } }
		public bool IsActive { get { return owner.HorizontalText; } }
		public Side TextPlacement { get { return owner.TextPlacement; } }
		public Color ForeColor { get { return owner.ForeColor; } }
		public Color DisabledForeColor { get { return SystemColors.GrayText; } }
		public Color HighlightColor { get { return HotLight; } }
		public Color HighlightBorderColor { get { return HotDark; } }
		public Color PressedColor { get { return PressedLight; } }
		public Color PressedBorderColor { get { return PressedDark; } }
		public Color CheckedColor { get { return HotDark; } }
		public Color CheckedBorderColor { get { return PressedLight; } }
		public Color ImageMarginColor { get { return HotBorder; } }
		public Color SeparatorDarkColor { get { return GripDark; } }
		public Color SeparatorLightColor { get { return GripLight; } }
	}
}
