namespace App.Drawing.Rendering
{
	/// <summary>
	/// The lines of a table: its frame and the rules between rows and columns.
	/// </summary>
	internal enum LineStyle
	{
		None,
		Solid,
		Dashed
	}
}
