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
		public static Color n5106
		{
			get { return colors.BackgroundDark; }
		}

		/// <summary>The darkest edge shade, the border colour.</summary>
		public static Color n5111
		{
			get { return colors.BackgroundBorder; }
		}
	}
}
