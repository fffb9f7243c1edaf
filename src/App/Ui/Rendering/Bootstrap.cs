using Microsoft.Win32;

namespace App.Ui.Rendering
{
	/// <summary>
	/// One-time set-up of the UI kit: the stock colours follow the user's system colours.
	/// </summary>
	internal class Bootstrap
	{
		private static bool initialized;

		private static ColorScheme StockColors;

		public static void Initialize()
		{
			if (initialized)
				return;
			initialized = true;
			SetupStockColors();
			SystemEvents.UserPreferenceChanged += delegate { StockColors.Reset(); };
		}

		public static void SetupStockColors()
		{
			if (StockColors == null)
				StockColors = new ColorScheme();
		}
	}
}
