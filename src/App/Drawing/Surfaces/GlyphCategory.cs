/*
 * Classifies glyphs into fourteen categories; Space is 0 and therefore the default value.
 */
namespace App.Drawing.Surfaces
{
	internal enum GlyphCategory
	{
		Space,
		Letter,
		Digit,
		Punctuation,
		Symbol,
		Control,
		Mark,
		Ligature,
		Private,
		Unassigned,
		Combining,
		Wide,
		Narrow,
		Halfwidth
	}
}
