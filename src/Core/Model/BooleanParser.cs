/*
 * Maps a trimmed attribute value to one of two shared keyword values and stores it under the
 * attribute's name; any value not in the table is reported as invalid. The table holds six
 * spellings: true, True and 1 for True, and false, False and 0 for False.
 */
using System;
using App.Core;

namespace Core.Model {
	/// <summary>
	/// Boolean value parser
	/// </summary>
	internal class BooleanParser {

		//*************
		//  Constant
		//*************

		public const int True = 2;
		public const int False = 3;

		//********************
		//  Fields
		//********************

		private static System.Collections.Hashtable keywords;

		public static readonly ParserBase.ParseHandler Handler;

		//********************
		//  Construct
		//********************

		static BooleanParser() {

			// The delegate is created once in the static constructor, so other code can register
			// the parser by reference to Handler.
			Handler = new ParserBase.ParseHandler( Parse );

			keywords = new System.Collections.Hashtable( 6 );

			// Each spelling of a value maps to the same instance, so "1" and "true" store
			// identical values.
			KeywordValue trueValue = new KeywordValue( True, "true" );
			KeywordValue falseValue = new KeywordValue( False, "false" );

			keywords[(CssString)"true"] = trueValue;
			keywords[(CssString)"false"] = falseValue;
			keywords[(CssString)"True"] = trueValue;
			keywords[(CssString)"False"] = falseValue;
			keywords[(CssString)"1"] = trueValue;
			keywords[(CssString)"0"] = falseValue;

		}

		//********************
		//  Parse
		//********************

		private static void Parse( XmlTokenReader param, AttributeParser parser, StyleTarget target ) {
			// A spelling missing from the table yields null through the cast, and that sends the
			// value to the invalid report.
			CssValue value = keywords[param.CurrentValue.Trim()] as CssValue;
			if( value == null ) {
				AttributeParser.ReportInvalidValue( param, parser, target );
			} else {
				target.Attributes.Add( param.CurrentName, value );
			}
		}

	}
}
