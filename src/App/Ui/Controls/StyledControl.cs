using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// A bar drawn in a visual style: thin across its orientation, in the style of the tab renderer
	/// it belongs to, or Office 2003 without one.
	/// </summary>
	internal class StyledControl : Control
	{
		private const int Thickness = 2;
		private VisualStyle style;

		public StyledControl(BarOrientation orientation, ITabRenderer renderer)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			style = (renderer != null) ? renderer.Style : VisualStyle.Office2003;
			if (orientation == BarOrientation.Horizontal)
				Height = Thickness;
			else
				Width = Thickness;
		}

		public VisualStyle Style
		{
			get { return style; }
			set { style = value; Invalidate(); }
		}
	}
}
