/*
 * Derives a full Office2003 palette from one base colour and the system highlight. DefineBaseColor
 * stores the base and rebuilds every colour property at once, and Reset goes back to the system
 * control colour. The constructor calls Reset, so a new scheme is filled before any property is
 * read. Shades from the base colour are blends toward white or black; the hot and pressed shades
 * blend the highlight toward white, except PressedBorder, which blends it toward black.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Rendering
{
	/// <summary>
	/// The Office2003 palette: gradient, hot, pressed and grip colours worked out from a base
	/// colour (the system control colour unless one is defined) and the system highlight.
	/// </summary>
	internal class ColorScheme : IDisposable
	{
		private VisualStyle style = VisualStyle.Office2003;
		private bool defaultBaseColor = true;
		private Color baseColor;

		public ColorScheme()
		{
			// Without this call every derived colour would stay Color.Empty until a base is
			// defined.
			Reset();
		}

		public ColorScheme(Control owner) : this()
		{
		}

		public VisualStyle Style
		{
			get { return style; }
			set { style = value; }
		}

		public bool DefaultBaseColor
		{
			get { return defaultBaseColor; }
			set { defaultBaseColor = value; }
		}

		public void DefineBaseColor(Color color)
		{
			baseColor = color;
			// Each derived colour is rebuilt here; assigning baseColor alone would leave them
			// stale.
			Compute();
		}

		/// <summary>
		/// Goes back to the system colours, as after a change of the user's preferences.
		/// </summary>
		public void Reset()
		{
			defaultBaseColor = true;
			// The system colours are read now, so a Reset after a preference change picks up the
			// new values.
			DefineBaseColor(SystemColors.Control);
		}

		private void Compute()
		{
			// Highlight is read on every rebuild, not only once.
			Color highlight = SystemColors.Highlight;
			// A weight of 90 out of 255 keeps about a third of the base and the rest is white. For
			// example, a channel of 240 gives (240*90 + 255*165)/255 = 249.
			BaseColor1 = ColorUtil.BlendColors(baseColor, Color.White, 90);
			// Weight 230 darkens slightly: a channel of 240 gives 240*230/255 = 216.
			BaseColor2 = ColorUtil.BlendColors(baseColor, Color.Black, 230);
			GradientStart = BaseColor1;
			GradientMiddle = baseColor;
			GradientEnd = BaseColor2;
			BackgroundLight = ColorUtil.BlendColors(baseColor, Color.White, 60);
			BackgroundDark = baseColor;
			BackgroundBorder = ColorUtil.BlendColors(baseColor, Color.Black, 180);
			HotLight = ColorUtil.BlendColors(highlight, Color.White, 50);
			HotDark = ColorUtil.BlendColors(highlight, Color.White, 90);
			HotBorder = highlight;
			PressedLight = ColorUtil.BlendColors(highlight, Color.White, 110);
			PressedDark = ColorUtil.BlendColors(highlight, Color.White, 150);
			PressedBorder = ColorUtil.BlendColors(highlight, Color.Black, 200);
			// These copies read colours assigned above, so they must stay after those assignments.
			AppWorkspaceLight = BaseColor1;
			AppWorkspaceDark = BaseColor2;
			AppWorkspaceBorder = BackgroundBorder;
			GripDark = ColorUtil.BlendColors(baseColor, Color.Black, 140);
			GripLight = Color.White;
			ActiveStart = HotLight;
			ActiveEnd = HotDark;
			InactiveStart = BaseColor1;
			InactiveEnd = BaseColor2;
		}

		public Color BaseColor { get { return baseColor; } }
		public Color BaseColor1 { get; private set; }
		public Color BaseColor2 { get; private set; }
		public Color GradientStart { get; private set; }
		public Color GradientMiddle { get; private set; }
		public Color GradientEnd { get; private set; }
		public Color BackgroundLight { get; private set; }
		public Color BackgroundDark { get; private set; }
		public Color BackgroundBorder { get; private set; }
		public Color HotLight { get; private set; }
		public Color HotDark { get; private set; }
		public Color HotBorder { get; private set; }
		public Color PressedLight { get; private set; }
		public Color PressedDark { get; private set; }
		public Color PressedBorder { get; private set; }
		public Color AppWorkspaceLight { get; private set; }
		public Color AppWorkspaceDark { get; private set; }
		public Color AppWorkspaceBorder { get; private set; }
		public Color GripDark { get; private set; }
		public Color GripLight { get; private set; }
		public Color ActiveStart { get; private set; }
		public Color ActiveEnd { get; private set; }
		public Color InactiveStart { get; private set; }
		public Color InactiveEnd { get; private set; }

		public void Dispose()
		{
		}
	}
}
