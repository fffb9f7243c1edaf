namespace App.Markers
{
	/// <summary>
	/// How a media player fits the screen (the /M entry of a MinScreenSize dictionary): 0 keeps
	/// the aspect and shows all, 1 keeps it and fills, 2 stretches, 3 keeps the size with scroll
	/// bars, 4 keeps it without, 5 is the player's default.
	/// </summary>
	internal enum ScreenFitMode
	{
		Meet = 0,
		Slice = 1,
		Fill = 2,
		Scroll = 3,
		Hidden = 4,
		Default = 5,
	}
}
