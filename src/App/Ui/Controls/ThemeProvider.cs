using System.Drawing;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// Theme colours of the Office 2003 style for edges drawn outside a colour scheme's owner.
	/// </summary>
	internal class ThemeProvider
	{
		private static ColorScheme colors = new ColorScheme();

		/// <summary>The dark edge shade.</summary>
		public static Color BackgroundDark
		{
			get { return colors.BackgroundDark; }
		}

		/// <summary>The darkest edge shade, the border colour.</summary>
		public static Color BackgroundBorder
		{
			get { return colors.BackgroundBorder; }
		}
	}
}
