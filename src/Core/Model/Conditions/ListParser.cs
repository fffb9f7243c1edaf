/*
 * Parses a comma-separated list of names, each optionally followed by an integer, into a flat
 * ValueList. The keywords none and inherit are handled first and stored as named values. If no
 * entry is produced, the value is reported as invalid.
 */
using App.Core;

namespace Core.Model.Conditions {
	/// <summary>
	/// Comma separated name list parser
	/// </summary>
	internal class ListParser {

		//*************
		//  Constant
		//*************

		public const int Inherit = 1;
		public const int None = 2;

		//*************
		//  Fields
		//*************

		private static readonly System.Collections.Hashtable keywords;

		public static readonly ParserBase.ParseHandler Handler;

		static ListParser() {
			Handler = new ParserBase.ParseHandler( Parse );

			keywords = new System.Collections.Hashtable( 2 );
			keywords[(CssString)"none"] = new KeywordValue( None, "none" );
			keywords[(CssString)"inherit"] = new KeywordValue( Inherit, "inherit" );
		}

		//*************
		//  Parse
		//*************

		private static void Parse( XmlTokenReader param, AttributeParser parser, StyleTarget target ) {
			if( !CssParser.TryApplyNamed( keywords, param, parser, target ) ) {
				ValueList list = new ValueList();
				CssString value = param.CurrentValue;
				int position = 0;
				// Each pass adds a name literal and then either an IntegerValue or null. An entry
				// without an integer still adds null, so names sit at even indexes and their
				// numbers sit at odd ones.
				while( value.SkipChar( ',', ref position ) ) {
					int length = value.GetTokenLength( position );
					// A zero-length token ends the loop; entries parsed before it are kept.
					if( length <= 0 ) {
						break;
					}
					list.Add( new LiteralValue( value.Substring( position, length ) ) );
					position += length;
					int number;
					if( value.ParseInteger( ref position, out number ) ) {
						list.Add( new IntegerValue( number ) );
					} else {
						list.Add( null );
					}
				}
				// An empty list is invalid, and in that case nothing is stored under the attribute
				// name.
				if( list.Count == 0 ) {
					AttributeParser.ReportInvalidValue( param, parser, target );
					return;
				}
				target.Attributes.Add( param.CurrentName, list );
			}
		}
	}
}
