/*
 * Parses rect(...) values. The keywords auto and inherit are stored as named values; otherwise the
 * value must begin with the token "rect", followed directly by "(", a comma-separated list and
 * ")". On success a RectValue holding the list is stored, and anything else is reported as
 * invalid. Type reports List.
 */
using System;
using App.Core;

namespace Core.Model.Conditions {
	/// <summary>
	/// rect() shape value
	/// </summary>
	internal class RectValue : CssValue {

		//*************
		//  Constant
		//*************

		public const int ComponentCount = 11;
		public const int Inherit = 1;
		public const int Auto = 2;

		//*************
		//  Fields
		//*************

		public readonly int Kind;
		public readonly ValueList items;

		private static readonly System.Collections.Hashtable keywords;

		public static readonly ParserBase.ParseHandler Handler;

		//*************
		//  Construct
		//*************

		private RectValue( int kind, ValueList items ) {
			Kind = kind;
			this.items = items;
		}

		static RectValue() {
			Handler = new ParserBase.ParseHandler( Parse );

			keywords = new System.Collections.Hashtable( 2 );
			keywords[(CssString)"auto"] = new KeywordValue( Auto, "auto" );
			keywords[(CssString)"inherit"] = new KeywordValue( Inherit, "inherit" );
		}

		//*************
		//  Parse
		//*************

		private static void Parse( XmlTokenReader param, AttributeParser parser, StyleTarget target ) {
			if( !CssParser.TryApplyNamed( keywords, param, parser, target ) ) {
				CssString value = param.CurrentValue;
				int start = 0;
				int length = -1;
				CssValueHelpers.MeasureToken( value, start, ref length );
				CssString rect = (CssString)"rect";
				// The length test comes first, so the substring is compared only when the first
				// token is exactly four characters long.
				if( length == 4 && value.Substring( start, length ).Equals( rect ) ) {
					start += length;
					// The character right after "rect" must be "(", so "rect (1,2)" is rejected.
					if( value[start] == '(' ) {
						start++;
						ValueList list = CssParser.ParseList( value, ref start, ',' );
						// The character where list parsing stopped must be ")"; any text after it
						// is not examined.
						if( value[start] == ')' ) {
							// Parsed rectangles always get Kind = ComponentCount (11); the keyword
							// path stores a KeywordValue instead of a RectValue.
							target.Attributes.Add( param.CurrentName, new RectValue( ComponentCount, list ) );
							return;
						}
					}
				}
				AttributeParser.ReportInvalidValue( param, parser, target );
			}
		}

		public int Type {
			get {
				return ValueTypes.List;
			}
		}
	}
}
