namespace App.Markers
{
	/// <summary>
	/// The border effect of an annotation (/BE /S): none (S) or cloudy (C).
	/// </summary>
	internal enum EffectKind
	{
		None = 0,
		Cloudy = 1,
	}
}
