/*
 * Supplies parse handlers for border colour and for the border shorthand, and reuses
 * BorderParser's handlers for width and style. The colour handler accepts inherit, the keyword
 * "invert" or a colour expression. The shorthand reads whitespace-separated tokens into width,
 * style and colour slots, fills any unset slot with its default, and then stores all three
 * longhands plus the raw text under the shorthand's own name. The static constructor fills
 * Color.keywords, which both handlers read, so it must run before either handler parses anything.
 */
using System;
using App.Core;

namespace Core.Model.Conditions {
	/// <summary>
	/// Border shorthand and border colour parser
	/// </summary>
	internal class BorderParser2 {

		//**********************
		//  Fields
		//**********************

		public static readonly ParserBase.ParseHandler ColorHandler;
		public static readonly ParserBase.ParseHandler WidthHandler;
		public static readonly ParserBase.ParseHandler StyleHandler;
		public static readonly ParserBase.ParseHandler ShorthandHandler;

		static BorderParser2() {

			ColorHandler = new ParserBase.ParseHandler( ThisPropFactory );
			WidthHandler = BorderParser.WidthParser;
			StyleHandler = BorderParser.StyleParser;
			ShorthandHandler = new ParserBase.ParseHandler( Parse );

			// Color
			BorderParser2.Color.keywords = new System.Collections.Hashtable( 1 );
			
			CssString value = (CssString)"invert";
			BorderParser2.Color.keywords[value] = new KeywordValue( Color.Invert, "invert" );
		}

		//**********************

		private static void ThisPropFactory( XmlTokenReader param, AttributeParser parser, StyleTarget target ) {
			CssString value = param.CurrentValue.Trim();
			// Inherit is checked before named keywords and colour syntax, so "inherit" is never
			// treated as a colour.
			if( CssValueHelpers.TryParseInherit( value, param.CurrentName, target ) ) {
				return;
			}
			if( CssParser.TryApplyNamed( Color.keywords, param, parser, target ) ) {
 				return;
			}

			int i = 0;
			// Parsing starts at the beginning of the trimmed value.
			ColorValue colorValue = CssParser.ParseColor( value, ref i );

			CssValue cv = colorValue;
			if( colorValue != null ) {
				target.Attributes.Add( param.CurrentName, cv );
				return;
			}

			AttributeParser.ReportInvalidValue( param, parser, target );
		}

		//**********************

		private static void Parse( XmlTokenReader param, AttributeParser parser, StyleTarget target ) {
			int start = 0;
			int end = -1;

			CssString value = param.CurrentValue.Trim();

			// inherit
			if( CssValueHelpers.TryParseInherit( value, param.CurrentName, target ) ) {
				return;
			}

			CssValueHelpers.MeasureToken( value, start, ref end );

			CssValue color = null;	 // border-color
			CssValue style = null;	 // border-style
			CssValue width = null;	 // border-width

			// A token that fits none of the empty slots is reported as invalid.
			while( value.SkipWhiteSpace( ref start ) ) {
				CssValueHelpers.MeasureToken( value, start, ref end );
				
				if( width == null ) {
					if( (width = CssValueHelpers.ParseValueOrKeyword( value, ref start, ref end, BorderParser.Width.keywords, true )) != null ) {
						continue;
					}
				}
				if( style == null ) {
					if( (style = CssValueHelpers.TryMatchKeyword( BorderParser.Style.keywords, value, ref start, ref end )) != null ) {
						continue;
					}
				}
				if( color == null ) {
					if( (color = GetValue( value, ref start, ref end )) != null ) {
						continue;
					}
				}
				// One unmatched token rejects the whole declaration, and none of the three
				// longhands is stored.
				AttributeParser.ReportInvalidValue( param, parser, target );
				return;
			}

			// Missing parts take defaults; for example, "thin" alone stores thin, the default
			// style and invert.
			if( width == null ) {
				width = BorderParser.Width.Default;
			}

			if( style == null ) {
				style = BorderParser.Style.Default;
			}
			
			if( color == null ) {
				color = Color.Default;
			}

			// The longhands are stored under fixed ids, while the shorthand's own name keeps the
			// unparsed text as a LiteralValue. Because Add overwrites, a longhand declared later
			// replaces these values.
			target.Attributes.Add( MessageIds.BorderColor, color );
			target.Attributes.Add( MessageIds.BorderStyle, style );
			target.Attributes.Add( MessageIds.BorderWidth, width );
			target.Attributes.Add( param.CurrentName, new LiteralValue( value ) );
		}

		private static CssValue GetValue( CssString value, ref int start, ref int end ) {
			CssValue color;
			// The keyword is tried before colour syntax, so "invert" resolves to the shared
			// keyword value.
			if( (color = CssValueHelpers.TryMatchKeyword( Color.keywords, value, ref start, ref end )) != null ) {
				return color;
			}
			ColorValue colorValue = CssParser.ParseColor( value, ref start );
			color = colorValue;
			if( colorValue != null ) {
				end--;
				return color;
			}
			return null;
		}

		//**********************
		//  Color
		//**********************

		public class Color {
			/// <summary>
			/// Default is the invert keyword, so a shorthand with no colour token stores invert as
			/// its colour.
			/// </summary>
			public const int Invert = 2;

			internal static System.Collections.Hashtable keywords;

			public static KeywordValue Default = new KeywordValue( Invert, "invert" );
		}

	}
}
