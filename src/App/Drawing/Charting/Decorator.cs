/*
 * Defines the contract for a font face used in charting. It covers identity and style properties,
 * glyph index lookup, glyph and kerning tables, subsetting and embedding flags, and outline or
 * bitmap capability. It also covers drawing text into a DrawingContext and writing the face to a
 * Stream. The attached IFontMetrics is settable, so metrics can be swapped on an existing face.
 */
using System.Drawing;
using System.IO;
using System.Collections;

namespace App.Drawing.Charting
{
	internal interface IFontFace
	{
		string Path { get; }

		bool IsEmbedded { get; set; }
		bool IsSubset { get; set; }

		string Description { get; }
		string PostScriptName { get; }
		string FullName { get; }
		Hashtable Glyphs { get; }

		bool IsBold { get; set; }

		FontStyle Style { get; set; }
		ushort Weight { get; }
		
		float Ascent { get; }
		
		IFontMetrics Metrics { get; set; }
		
		Hashtable KerningPairs { get; }
		
		int GetGlyphIndex( int code );
		
		bool TrySubset( int glyph, bool force );
		
		bool Compare( IFontDescriptor descriptor );


		bool HasOutlines { get; }
		bool HasBitmaps { get; }

		void DrawText( double x, double y, App.Drawing.Document.DrawingContext context, string text, double size );

		/// <summary>
		/// This overload takes already resolved glyphs with a separate list of widths instead of a
		/// string.
		/// </summary>
		void DrawText( double x, double y, App.Drawing.Document.DrawingContext context, ArrayList glyphs, ArrayList widths, double size );
		
		void Unload( int glyph );
			
		bool IsValid { get; }
		
		bool TryApply( int glyph, bool first, bool second );

		void WriteTo( Stream stream, bool embed );
	}
}
