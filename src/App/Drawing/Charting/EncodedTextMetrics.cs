/*
 * Declares per-glyph and aggregate font metrics, and the named anchor lines those metrics can be
 * resolved and measured against.
 */
namespace App.Drawing.Charting
{
	internal interface IFontMetrics
	{
		GlyphBox this[ int index ]{ get; }
		FontAnchor ResolveAnchor( App.Core.Axis axis, bool vertical );
		FontAdjustments GetAnchorPoint( FontAnchor anchor, bool vertical );
		double MeasureAnchor( FontAnchor anchor, App.Core.Axis axis, bool vertical );
		double MeasureSpan( int start, int length );

		double TotalWidth();
		double TotalHeight();
		double LeftBearing();
		double RightBearing();
		double TopOffset();
		double BottomOffset();
		double LeftOffset();
		double RightOffset();
		double GetWidth( bool vertical );
		double GetHeight( bool vertical );
		double GetDepth( bool vertical );

		App.Core.BoundingBox Bounds {get;}
	}

	/// <summary>
	/// Values are explicit and run without gaps from 0 to 13, so an integer read from storage maps
	/// one-to-one onto a member.
	/// </summary>
	internal enum FontAnchor
	{
		Baseline = 0,
		Ascender = 1,
		Descender = 2,
		XHeight = 3,
		CapHeight = 4,
		Midline = 5,
		Mean = 6,
		Hanging = 7,
		Ideographic = 8,
		Alphabetic = 9,
		Top = 10,
		Middle = 11,
		Bottom = 12,
		Reference = 13,
	}
}
