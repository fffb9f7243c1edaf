namespace App.Markers
{
	/// <summary>
	/// What a rendition action does (/OP): play, stop, pause, resume, or play after stopping.
	/// </summary>
	internal enum RenditionOperation
	{
		Play = 0,
		Stop = 1,
		Pause = 2,
		Resume = 3,
		Replay = 4,
	}
}
