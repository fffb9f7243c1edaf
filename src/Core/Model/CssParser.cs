/*
 * Turns CSS-like attribute text into CssValue objects: lengths with units, lists, integers,
 * colours, identifiers, quoted strings, and arithmetic expressions with function calls. Most parse
 * methods take a CssString and a ref cursor k. They advance k past what they consume, and on
 * failure they return null with k put back where it started, so callers can try alternatives one
 * after another. The Apply handlers start the cursor at 0 on token.CurrentValue. They then either
 * add the result to target.Attributes under token.CurrentName or call
 * AttributeParser.ReportInvalidValue. Expressions are handled in two steps: ParseTerms splits the
 * text into a flat list of operands, operator chars and nested lists, and BuildExpression folds
 * that list into BinaryExpression trees by precedence.
 */
using System;
using Publishing;
using System.Text;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using App.Core;
using Reader.Collections;

namespace Core.Model
{
	/// <summary>
	/// All members are static, and the static constructor fills both keyword tables before any
	/// static member is first used, so no lookup sees a partly filled table.
	/// </summary>
	internal class CssParser
	{
		/// <summary>
		/// Maps a unit suffix to a LengthUnit code; the empty suffix maps to 0, which the length
		/// parsers treat as "no unit".
		/// </summary>
		private static KeywordTable Units = new KeywordTable(14);
		/// <summary>
		/// Maps a colour keyword to a code that ParseColor turns into a Color; a lookup code of 0
		/// means the name is not a colour.
		/// </summary>
		private static KeywordTable ColorTable = new KeywordTable(148);

		public static string[] ColorNames = new string[] { "aliceblue", "antiquewhite", "aqua", "aquamarine", "azure", "beige", "bisque", "black", "blanchedalmond", "blue", "blueviolet", "brown", "burlywood", "cadetblue", "chartreuse", "chocolate", "coral", "cornflowerblue", "cornsilk", "crimson", "cyan", "darkblue", "darkcyan", "darkgoldenrod", "darkgray", "darkgreen", "darkgrey", "darkkhaki", "darkmagenta", "darkolivegreen", "darkorange", "darkorchid", "darkred", "darksalmon", "darkseagreen", "darkslateblue", "darkslategray", "darkslategrey", "darkturquoise", "darkviolet", "deeppink", "deepskyblue", "dimgray", "dimgrey", "dodgerblue", "firebrick", "floralwhite", "forestgreen", "fuchsia", "gainsboro", "ghostwhite", "gold", "goldenrod", "grey", "green", "greenyellow", "honeydew", "hotpink", "indianred", "indigo", "ivory", "khaki", "lavender", "lavenderblush", "lawngreen", "lemonchiffon", "lightblue", "lightcoral", "lightcyan", "lightgoldenrodyellow", "lightgray", "lightgreen", "lightgrey", "lightpink", "lightsalmon", "lightseagreen", "lightskyblue", "lightslategray", "lightslategrey", "lightsteelblue", "lightyellow", "lime", "limegreen", "linen", "magenta", "maroon", "mediumaquamarine", "mediumblue", "mediumorchid", "mediumpurple", "mediumseagreen", "mediumslateblue", "mediumspringgreen", "mediumturquoise", "mediumvioletred", "midnightblue", "mintcream", "mistyrose", "moccasin", "navajowhite", "navy", "oldlace", "olive", "olivedrab", "orange", "orangered", "orchid", "palegoldenrod", "palegreen", "paleturquoise", "palevioletred", "papayawhip", "peachpuff", "peru", "pink", "plum", "powderblue", "purple", "red", "rosybrown", "royalblue", "saddlebrown", "salmon", "sandybrown", "seagreen", "seashell", "sienna", "silver", "skyblue", "slateblue", "slategray", "slategrey", "snow", "springgreen", "steelblue", "tan", "teal", "thistle", "tomato", "turquoise", "violet", "wheat", "white", "whitesmoke", "yellow", "yellowgreen" };

		/// <summary>
		/// Each field wraps one Apply method below so it can be invoked through
		/// ParseTypes.ParseHandler; all of them except ApplyRaw either store a parsed value or
		/// report the text as invalid.
		/// </summary>
		public static readonly ParseTypes.ParseHandler LengthHandler = new ParseTypes.ParseHandler(ApplyLength);
		public static readonly ParseTypes.ParseHandler ExpressionHandler = new ParseTypes.ParseHandler(ApplyExpression);
		public static readonly ParseTypes.ParseHandler ListHandler = new ParseTypes.ParseHandler(ApplyList);
		public static readonly ParseTypes.ParseHandler IntegerHandler = new ParseTypes.ParseHandler(ApplyInteger);
		public static readonly ParseTypes.ParseHandler ColorHandler = new ParseTypes.ParseHandler(ApplyColor);
		public static readonly ParseTypes.ParseHandler IdentifierHandler = new ParseTypes.ParseHandler(ApplyIdentifier);
		public static readonly ParseTypes.ParseHandler RawHandler = new ParseTypes.ParseHandler(ApplyRaw);

		static CssParser()
		{
			Units.Add("cm", 2);
			Units.Add("deg", 9);
			Units.Add("grad", 10);
			Units.Add("in", 5);
			Units.Add("mm", 1);
			// Lets a number with no letters after it look up the empty string, get 0 and keep the
			// cursor right after the digits.
			Units.Add("", 0);
			Units.Add("pc", 6);
			Units.Add("%", 7);
			Units.Add("pt", 3);
			Units.Add("px", 4);
			Units.Add("rad", 8);
			Units.Add("ex", 12);
			Units.Add("em", 11);

			// Values are 0xRRGGBB with a zero alpha byte; ParseColor adds alpha 255 when it builds
			// the Color.
			ColorTable.Add("aliceblue", 0xF0F8FF);
			ColorTable.Add("antiquewhite", 0xFAEBD7);
			ColorTable.Add("aqua", 0x00FFFF);
			ColorTable.Add("aquamarine", 0x7FFFD4);
			ColorTable.Add("azure", 0xF0FFFF);
			ColorTable.Add("beige", 0xF5F5DC);
			ColorTable.Add("bisque", 0xFFE4C4);
			// ParseColor reserves code 0 for "no match" and maps 1 back to Color.Black, so black
			// is stored as 1 rather than as its RGB value of 0.
			ColorTable.Add("black", 0x000001);
			ColorTable.Add("blanchedalmond", 0xFFEBCD);
			ColorTable.Add("blue", 0x0000FF);
			ColorTable.Add("blueviolet", 0x8A2BE2);
			ColorTable.Add("brown", 0xA52A2A);
			ColorTable.Add("burlywood", 0xDEB887);
			ColorTable.Add("cadetblue", 0x5F9EA0);
			ColorTable.Add("chartreuse", 0x7FFF00);
			ColorTable.Add("chocolate", 0xD2691E);
			ColorTable.Add("coral", 0xFF7F50);
			ColorTable.Add("cornflowerblue", 0x6495ED);
			ColorTable.Add("cornsilk", 0xFFF8DC);
			ColorTable.Add("crimson", 0xDC143C);
			ColorTable.Add("cyan", 0x00FFFF);
			ColorTable.Add("darkblue", 0x00008B);
			ColorTable.Add("darkcyan", 0x008B8B);
			ColorTable.Add("darkgoldenrod", 0xB8860B);
			ColorTable.Add("darkgray", 0xA9A9A9);
			ColorTable.Add("darkgreen", 0x006400);
			ColorTable.Add("darkgrey", 0xA9A9A9);
			ColorTable.Add("darkkhaki", 0xBDB76B);
			ColorTable.Add("darkmagenta", 0x8B008B);
			ColorTable.Add("darkolivegreen", 0x556B2F);
			ColorTable.Add("darkorange", 0xFF8C00);
			ColorTable.Add("darkorchid", 0x9932CC);
			ColorTable.Add("darkred", 0x8B0000);
			ColorTable.Add("darksalmon", 0xE9967A);
			ColorTable.Add("darkseagreen", 0x8FBC8F);
			ColorTable.Add("darkslateblue", 0x483D8B);
			ColorTable.Add("darkslategray", 0x2F4F4F);
			ColorTable.Add("darkslategrey", 0x2F4F4F);
			ColorTable.Add("darkturquoise", 0x00CED1);
			ColorTable.Add("darkviolet", 0x9400D3);
			ColorTable.Add("deeppink", 0xFF1493);
			ColorTable.Add("deepskyblue", 0x00BFFF);
			ColorTable.Add("dimgray", 0x696969);
			ColorTable.Add("dimgrey", 0x696969);
			ColorTable.Add("dodgerblue", 0x1E90FF);
			ColorTable.Add("firebrick", 0xB22222);
			ColorTable.Add("floralwhite", 0xFFFAF0);
			ColorTable.Add("forestgreen", 0x228B22);
			ColorTable.Add("fuchsia", 0xFF00FF);
			ColorTable.Add("gainsboro", 0xDCDCDC);
			ColorTable.Add("ghostwhite", 0xF8F8FF);
			ColorTable.Add("gold", 0xFFD700);
			ColorTable.Add("goldenrod", 0xDAA520);
			ColorTable.Add("gray", 0x808080);
			ColorTable.Add("grey", 0x808080);
			ColorTable.Add("green", 0x008000);
			ColorTable.Add("greenyellow", 0xADFF2F);
			ColorTable.Add("honeydew", 0xF0FFF0);
			ColorTable.Add("hotpink", 0xFF69B4);
			ColorTable.Add("indianred", 0xCD5C5C);
			ColorTable.Add("indigo", 0x4B0082);
			ColorTable.Add("ivory", 0xFFFFF0);
			ColorTable.Add("khaki", 0xF0E68C);
			ColorTable.Add("lavender", 0xE6E6FA);
			ColorTable.Add("lavenderblush", 0xFFF0F5);
			ColorTable.Add("lawngreen", 0x7CFC00);
			ColorTable.Add("lemonchiffon", 0xFFFACD);
			ColorTable.Add("lightblue", 0xADD8E6);
			ColorTable.Add("lightcoral", 0xF08080);
			ColorTable.Add("lightcyan", 0xE0FFFF);
			ColorTable.Add("lightgoldenrodyellow", 0xFAFAD2);
			ColorTable.Add("lightgray", 0xD3D3D3);
			ColorTable.Add("lightgreen", 0x90EE90);
			ColorTable.Add("lightgrey", 0xD3D3D3);
			ColorTable.Add("lightpink", 0xFFB6C1);
			ColorTable.Add("lightsalmon", 0xFFA07A);
			ColorTable.Add("lightseagreen", 0x20B2AA);
			ColorTable.Add("lightskyblue", 0x87CEFA);
			ColorTable.Add("lightslategray", 0x778899);
			ColorTable.Add("lightslategrey", 0x778899);
			ColorTable.Add("lightsteelblue", 0xB0C4DE);
			ColorTable.Add("lightyellow", 0xFFFFE0);
			ColorTable.Add("lime", 0x00FF00);
			ColorTable.Add("limegreen", 0x32CD32);
			ColorTable.Add("linen", 0xFAF0E6);
			ColorTable.Add("magenta", 0xFF00FF);
			ColorTable.Add("maroon", 0x800000);
			ColorTable.Add("mediumaquamarine", 0x66CDAA);
			ColorTable.Add("mediumblue", 0x0000CD);
			ColorTable.Add("mediumorchid", 0xBA55D3);
			ColorTable.Add("mediumpurple", 0x9370DB);
			ColorTable.Add("mediumseagreen", 0x3CB371);
			ColorTable.Add("mediumslateblue", 0x7B68EE);
			ColorTable.Add("mediumspringgreen", 0x00FA9A);
			ColorTable.Add("mediumturquoise", 0x48D1CC);
			ColorTable.Add("mediumvioletred", 0xC71585);
			ColorTable.Add("midnightblue", 0x191970);
			ColorTable.Add("mintcream", 0xF5FFFA);
			ColorTable.Add("mistyrose", 0xFFE4E1);
			ColorTable.Add("moccasin", 0xFFE4B5);
			ColorTable.Add("navajowhite", 0xFFDEAD);
			ColorTable.Add("navy", 0x000080);
			ColorTable.Add("oldlace", 0xFDF5E6);
			ColorTable.Add("olive", 0x808000);
			ColorTable.Add("olivedrab", 0x6B8E23);
			ColorTable.Add("orange", 0xFFA500);
			ColorTable.Add("orangered", 0xFF4500);
			ColorTable.Add("orchid", 0xDA70D6);
			ColorTable.Add("palegoldenrod", 0xEEE8AA);
			ColorTable.Add("palegreen", 0x98FB98);
			ColorTable.Add("paleturquoise", 0xAFEEEE);
			ColorTable.Add("palevioletred", 0xDB7093);
			ColorTable.Add("papayawhip", 0xFFEFD5);
			ColorTable.Add("peachpuff", 0xFFDAB9);
			ColorTable.Add("peru", 0xCD853F);
			ColorTable.Add("pink", 0xFFC0CB);
			ColorTable.Add("plum", 0xDDA0DD);
			ColorTable.Add("powderblue", 0xB0E0E6);
			ColorTable.Add("purple", 0x800080);
			ColorTable.Add("red", 0xFF0000);
			ColorTable.Add("rosybrown", 0xBC8F8F);
			ColorTable.Add("royalblue", 0x4169E1);
			ColorTable.Add("saddlebrown", 0x8B4513);
			ColorTable.Add("salmon", 0xFA8072);
			ColorTable.Add("sandybrown", 0xF4A460);
			ColorTable.Add("seagreen", 0x2E8B57);
			ColorTable.Add("seashell", 0xFFF5EE);
			ColorTable.Add("sienna", 0xA0522D);
			ColorTable.Add("silver", 0xC0C0C0);
			ColorTable.Add("skyblue", 0x87CEEB);
			ColorTable.Add("slateblue", 0x6A5ACD);
			ColorTable.Add("slategray", 0x708090);
			ColorTable.Add("slategrey", 0x708090);
			ColorTable.Add("snow", 0xFFFAFA);
			ColorTable.Add("springgreen", 0x00FF7F);
			ColorTable.Add("steelblue", 0x4682B4);
			ColorTable.Add("tan", 0xD2B48C);
			ColorTable.Add("teal", 0x008080);
			ColorTable.Add("thistle", 0xD8BFD8);
			ColorTable.Add("tomato", 0xFF6347);
			// Code 2 is mapped to Color.Transparent in ParseColor instead of being read as an RGB
			// value.
			ColorTable.Add("transparent", 2);
			ColorTable.Add("turquoise", 0x40E0D0);
			ColorTable.Add("violet", 0xEE82EE);
			ColorTable.Add("wheat", 0xF5DEB3);
			ColorTable.Add("white", 0xFFFFFF);
			ColorTable.Add("whitesmoke", 0xF5F5F5);
			ColorTable.Add("yellow", 0xFFFF00);
			ColorTable.Add("yellowgreen", 0x9ACD32);
		}

		/// <summary>
		/// Parses a number followed by an optional unit
		/// </summary>
		public static ExpressionEvaluator ParseLength(CssString p, ref int k)
		{
			double number;

			// ParseNumber moves k past the digits; without a number there is no length at all.
			if (!p.ParseNumber(ref k, out number)) return null;

			// Marks where the unit suffix starts, so the cursor can be rewound there if the suffix
			// is not a known unit.
			int i = k;

			char c;
			// Reads letters and '%' until the first other char; that char is read too, so the
			// cursor ends one past it.
			do {
				c = p[k++];
			} while (c == '%' || Char.IsLetter(c));
			// Steps back onto the first char after the suffix. For "12px;", k lands on ';' and the
			// looked-up text is "px".
			k -= 1;

			LengthUnit unit = (LengthUnit) p.Lookup(Units, i, k - i).Code;

			// An unknown suffix also yields 0, so for "12foo" the result is 12 with no unit and k
			// left on 'f', leaving "foo" for the caller.
			if (unit == 0)
				k = i;

			return new ExpressionEvaluator(number, unit);
		}

		/// <summary>
		/// Parses a number followed by an optional unit taken from the given table
		/// </summary>
		public static ExpressionEvaluator ParseLengthWithUnits(KeywordTable units, CssString p, ref int k)
		{
			double number;

			if (!p.ParseNumber(ref k, out number)) return null;

			int i = k;

			char c;
			do {
				c = p[k++];
			} while (c == '%' || Char.IsLetter(c));
			k -= 1;

			// Works like ParseLength, but the caller chooses the table, so the set of accepted
			// suffixes and their codes depends on that table.
			int unit = p.Lookup(units, i, k - i).Code;

			if (unit == 0)
				k = i;

			return new ExpressionEvaluator(number, (LengthUnit) unit);
		}

		/// <summary>
		/// Parses either a length or an expression in parentheses
		/// </summary>
		public static ParsedValue ParseOptionalExpression(CssString p, ref int k)
		{
			int i = k;
			ParsedValue value = null;

			// When SkipWhiteSpace returns false, nothing is parsed and null is returned.
			if (p.SkipWhiteSpace(ref k)) {
				if (p[k] == '(') {
					k++;
					value = ParseExpression(p, ref k);
					// A parenthesised form needs a closing ')' right after the expression;
					// otherwise the whole attempt fails and the cursor is rewound.
					if (p[k] != ')')
						value = null;
					else
						k++;
				} else {
					value = ParseLength(p, ref k);
				}
			}

			if (value == null)
				k = i;

			return value;
		}

		private static void ApplyLength(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int i = 0;
			// Only a leading length is needed; text after it is not read.
			ExpressionEvaluator value = ParseLength(token.CurrentValue, ref i);

			if (value == null)
				AttributeParser.ReportInvalidValue(token, reporter, target);
			else
				target.Attributes.Add(token.CurrentName, value);
		}

		/// <summary>
		/// Parses a comma separated list of lengths
		/// </summary>
		public static ValueList ParseList(CssString p, ref int k, char separator)
		{
			ArrayList values = new ArrayList();

			// Each length must be followed by a ',' for the loop to go on. A comma followed by
			// something that is not a length ends the list, keeping what was read, so "1, 2, 3"
			// gives three values.
			for (ExpressionEvaluator value = ParseLength(p, ref k); value != null; value = ParseLength(p, ref k)) {
				values.Add(value);
				if (!p.SkipChar(',', ref k))
					break;
			}

			// Null when not even one length could be read.
			if (values.Count == 0)
				return null;
			else
				return new ValueList(values);
		}

		private static void ApplyList(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int i = 0;
			ValueList value = ParseList(token.CurrentValue, ref i, ',');

			if (value == null)
				AttributeParser.ReportInvalidValue(token, reporter, target);
			else
				target.Attributes.Add(token.CurrentName, value);
		}

		private static void ApplyInteger(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int i = 0;
			int value;

			if (token.CurrentValue.ParseInteger(ref i, out value)) {
				target.Attributes.Add(token.CurrentName, new IntegerValue(value));
				return;
			}

			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Parses one length or a pair of lengths
		/// </summary>
		public static CssValue ParseLengthPair(CssString p, ref int k)
		{
			// Returns a single ExpressionEvaluator when only one length is present and a two-item
			// ValueList for two, so callers must handle both types.
			ExpressionEvaluator value = ParseLength(p, ref k);
			ArrayList values = new ArrayList(2);

			if (value == null)
				return null;
			values.Add(value);

			// The second length is optional; on failure ParseLength leaves the cursor after the
			// first one.
			if ((value = ParseLength(p, ref k)) == null)
				return (ExpressionEvaluator) values[0];
			values.Add(value);

			return new ValueList(values);
		}

		public static void ApplyLengthPair(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int i = 0;
			CssValue value = ParseLengthPair(token.CurrentValue, ref i);

			if (value != null)
				target.Attributes.Add(token.CurrentName, value);
			else
				AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Parses a function argument: an expression, an identifier or a quoted string
		/// </summary>
		private static CssValue ParseArgument(CssString p, ref int k)
		{
			// The order matters. A bare identifier makes ParseExpression return null with k
			// restored, because BuildExpression makes no ParsedValue out of a lone LiteralValue.
			// Identifiers therefore reach the second attempt, and quoted strings the third.
			ParsedValue expression = ParseExpression(p, ref k);
			if (expression != null)
				return expression;

			LiteralValue literal = ParseIdentifierValue(p, ref k);
			if (literal != null)
				return literal;

			literal = ParseQuotedString(p, ref k);
			if (literal != null)
				return literal;

			return null;
		}

		/// <summary>
		/// Parses a string enclosed in quotes
		/// </summary>
		private static LiteralValue ParseQuotedString(CssString p, ref int k)
		{
			int i = k;

			// Accepts either quote char as the opening quote.
			if (!p.SkipWhiteSpace(ref k) || p[k] != '"' && p[k] != '\'') {
				k = i;
				return null;
			}
			k++;

			StringBuilder s = new StringBuilder();
			char c;
			// The string ends at the first quote char of either kind, so 'it"s' ends at the double
			// quote. There are no escapes, and a '\0' before any closing quote fails the whole
			// string.
			while ((c = p[k]) != 0) {
				if (c == '"' || c == '\'') {
					k++;
					return new LiteralValue(s.ToString());
				}
				s.Append(c);
				k++;
			}

			k = i;
			return null;
		}

		/// <summary>
		/// Parses a property that is a list of quoted strings
		/// </summary>
		public static ValueList ParseQuotedStrings(CssString p, ref int k)
		{
			ArrayList values = new ArrayList ();
			// Each quoted string is read only after SkipChar(',') succeeds, and the loop stops at
			// the first string that fails, keeping those already read.
			while (p.SkipChar (',', ref k)) {
				LiteralValue value = ParseQuotedString (p, ref k);
				if (value == null) {
					break;
				}
				values.Add (value);
			}

			if (values.Count == 0)
				return null;
			else
				return new ValueList (values);
		}

		private static bool HasParsedValues(ICollection arguments, int count)
		{
			// True only when the argument count matches exactly and every argument is a
			// ParsedValue; rgb(1, 2, "x") fails because "x" is a LiteralValue.
			if (arguments.Count != count)
				return false;

			foreach (CssValue argument in arguments) {
				if (!(argument is ParsedValue))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Creates the function with the given name and arguments
		/// </summary>
		private static CssFunction CreateFunction(StringBuilder name, IList arguments)
		{
			// Codes 1 to 5 from the function registry lead to Min, Max, Abs, Rgb and Gray, each
			// only when the arguments have the arity and type that overload needs. Rgb takes 3 or
			// 4 arguments and Gray takes 1 or 2.
			switch (CssFunction.Registry.Keywords.Lookup(name, 0, name.Length).Code) {
				case 1:
					if (HasParsedValues(arguments, 2))
						return CssFunction.Min(arguments[0] as ParsedValue, arguments[1] as ParsedValue);
					break;
				case 2:
					if (HasParsedValues(arguments, 2))
						return CssFunction.Max(arguments[0] as ParsedValue, arguments[1] as ParsedValue);
					break;
				case 3:
					if (HasParsedValues(arguments, 1))
						return CssFunction.Abs(arguments[0] as ParsedValue);
					break;
				case 4:
					if (HasParsedValues(arguments, 3))
						return CssFunction.Rgb(arguments[0] as ParsedValue, arguments[1] as ParsedValue, arguments[2] as ParsedValue);
					if (HasParsedValues(arguments, 4))
						return CssFunction.Rgb(arguments[0] as ParsedValue, arguments[1] as ParsedValue, arguments[2] as ParsedValue, arguments[3] as ParsedValue);
					break;
				case 5:
					if (HasParsedValues(arguments, 1))
						return CssFunction.Gray(arguments[0] as ParsedValue);
					if (HasParsedValues(arguments, 2))
						return CssFunction.Gray(arguments[0] as ParsedValue, arguments[1] as ParsedValue);
					break;
			}
			// Every other name, and any known name whose arguments did not fit, goes to the
			// generic CssFunction.Create with the looked-up keyword.
			return CssFunction.Create(arguments, CssFunction.Registry.Keywords.Lookup(name, 0, name.Length));
		}

		/// <summary>
		/// Parses a parenthesised, comma separated argument list
		/// </summary>
		private static ArrayList ParseArguments(CssString p, ref int k)
		{
			ArrayList arguments = new ArrayList();
			bool closed = false;
			int i = k;

			// The cursor must start on '('. Each argument is opened by '(' or ',' and the list
			// ends at ')'. For "(1, 2)" the steps are '(' 1 ',' 2 ')'.
			while (k < p.Length) {
				char c = p[k];
				if (c == ')') {
					closed = true;
					k++;
					break;
				}
				// Any other char where a separator is expected fails the whole list and rewinds
				// the cursor to '('.
				if (c != '(' && c != ',') {
					k = i;
					return null;
				}
				k++;

				CssValue argument;
				// Every separator must be followed by an argument, so "()" and "(1,)" both fail.
				// SkipWhiteSpace must succeed before and after each argument.
				if (!p.SkipWhiteSpace(ref k) || (argument = ParseArgument(p, ref k)) == null || !p.SkipWhiteSpace(ref k)) {
					k = i;
					return null;
				}
				arguments.Add(argument);
			}

			// Running off the end of the text before a ')' also fails and rewinds.
			if (!closed) {
				k = i;
				return null;
			}
			return arguments;
		}

		/// <summary>
		/// Parses a colour given as #rgb, #rrggbb, a colour name or a colour function
		/// </summary>
		public static ColorValue ParseColor(CssString p, ref int k)
		{
			int i = k;

			if (!p.SkipWhiteSpace(ref k))
				return null;

			char c = p[k];
			int d1, d2, d3, d4, d5, d6;
			// The hex form needs at least three hex digits after '#'.
			if (c == '#') {
				k++;
				if ((d1 = p.ReadHexDigit(ref k)) == -1 || (d2 = p.ReadHexDigit(ref k)) == -1 || (d3 = p.ReadHexDigit(ref k)) == -1) {
					k = i;
					return null;
				}
				// Saves the position after the third digit so the short form can be used if a full
				// six digits are not present.
				i = k;
				if ((d4 = p.ReadHexDigit(ref k)) == -1 || (d5 = p.ReadHexDigit(ref k)) == -1 || (d6 = p.ReadHexDigit(ref k)) == -1) {
					k = i;
					// Short form: each digit is multiplied by 17, so #f80 gives 15*17=255,
					// 8*17=136 and 0, i.e. (255,136,0). With "#abcd", the cursor goes back to
					// after "abc" and 'd' is left unread.
					return new ColorValue(Color.FromArgb(d1 * 17, d2 * 17, d3 * 17));
				}
				// Long form: two digits per channel, so #ff8800 gives (15<<4)+15=255, 136 and 0.
				return new ColorValue(Color.FromArgb((d1 << 4) + d2, (d3 << 4) + d4, (d5 << 4) + d6));
			}

			StringBuilder name = ParseIdentifier(p, ref k);
			if (name == null) {
				k = i;
				return null;
			}

			// Looks the name up both as a colour keyword and as a function, since a name such as
			// rgb is not a colour keyword but may be a colour function.
			int index = ColorTable.Lookup(name, 0, name.Length).Code;
			int function = CssFunction.Registry.Keywords.Lookup(name, 0, name.Length).Code;
			if (index == 0) {
				// Only the two function codes that CreateFunction routes to Rgb and Gray are
				// tried, and only when '(' follows the name with no space in between.
				if ((function == 4 || function == 5) && p[k] == '(') {
					ArrayList arguments = ParseArguments(p, ref k);
					if (arguments == null) {
						k = i;
						return null;
					}

					CssFunction result = CreateFunction(name, arguments);
					// The function is evaluated at once with a null argument, and the result
					// counts only if it is a ColorValue.
					if (result != null)
						return result.GetValue(null) as ColorValue;
				}

				k = i;
				return null;
			}

			// Reserved codes from the static constructor: 1 stands for black and 2 for
			// transparent.
			if (index == 1)
				return new ColorValue(Color.Black);
			if (index == 2)
				return new ColorValue(Color.Transparent);
			// Color.FromArgb(int) leaves alpha 0 for a table value, so the outer call forces alpha
			// 255. "red" (0xFF0000) becomes opaque red.
			return new ColorValue(Color.FromArgb(255, Color.FromArgb(index)));
		}

		private static void ApplyColor(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int i = 0;
			ColorValue value = ParseColor(token.CurrentValue, ref i);

			if (value != null)
				target.Attributes.Add(token.CurrentName, value);
			else
				AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Parses a name that starts with a letter, '#' or '_'
		/// </summary>
		public static StringBuilder ParseIdentifier(CssString p, ref int k)
		{
			int i = k;

			if (!p.SkipWhiteSpace(ref k))
				return null;

			StringBuilder s = new StringBuilder();
			// The first char is consumed before it is checked; on failure the cursor goes back to
			// where whitespace skipping began.
			char c = p[k++];
			if (!Char.IsLetter(c) && c != '#' && c != '_') {
				k = i;
				return null;
			}
			s.Append(c);

			while (true) {
				c = p[k];
				// Whitespace, brackets, ',', ';' and '\0' end the name and leave the cursor on
				// that char, so callers can look at it, for example for a '(' after a function
				// name.
				switch (c) {
					case '\0':
					case '\t':
					case '\n':
					case ' ':
					case '(':
					case ')':
					case ',':
					case ';':
						return s;
					// '-' is allowed inside a name, so "a-b" is one identifier, not a subtraction.
					case '-':
					case '.':
					case '/':
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
					case ':':
					case '_':
						s.Append(c);
						break;
					default:
						if (Char.IsLetter(c)) {
							s.Append(c);
						} else {
							// Any other char, such as '+', '\r' or a quote, fails the whole
							// identifier rather than ending it, so "width+2" is not an identifier.
							k = i;
							return null;
						}
						break;
				}
				k++;
			}
		}

		private static LiteralValue ParseIdentifierValue(CssString p, ref int k)
		{
			StringBuilder s = ParseIdentifier(p, ref k);
			if (s == null)
				return null;
			return new LiteralValue(s.ToString());
		}

		private static void ApplyIdentifier(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int i = 0;
			LiteralValue value = ParseIdentifierValue(token.CurrentValue, ref i);

			if (value != null)
				target.Attributes.Add(token.CurrentName, value);
			else
				AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Parses an arithmetic expression
		/// </summary>
		public static ParsedValue ParseExpression(CssString p, ref int k)
		{
			int i = k;

			if (!p.SkipWhiteSpace(ref k))
				return null;

			ArrayList terms = ParseTerms(p, ref k);
			// ParseTerms consumed nothing, so there is no expression here.
			if (k == i)
				return null;

			// ParseTerms may return a shortened term list that ends at its last valid operand.
			// BuildExpression decides whether that list forms a single value; if it does not, the
			// cursor is rewound.
			ParsedValue value = terms == null ? null : BuildExpression(terms);
			if (value == null)
				k = i;

			return value;
		}

		private static void ApplyExpression(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int i = 0;
			ParsedValue value = ParseExpression(token.CurrentValue, ref i);

			if (value == null)
				AttributeParser.ReportInvalidValue(token, reporter, target);
			else
				target.Attributes.Add(token.CurrentName, value);
		}

		/// <summary>
		/// Splits an expression into operands, operators and nested term lists
		/// </summary>
		private static ArrayList ParseTerms(CssString p, ref int k)
		{
			// 0 = start, 1 = after an operator, 2 = after an operand, 3 = error
			byte state = 0;
			// Holds ExpressionEvaluator operands, LiteralValue names (including "mod"),
			// CssFunction calls, operator chars and nested ArrayLists for bracketed parts.
			ArrayList terms = new ArrayList();
			// lastGood and goodCount record the cursor and term count just after the last complete
			// operand, for rewinding on error.
			int lastGood = k;
			int goodCount = 0;

			while (k < p.Length) {
				if (!p.SkipWhiteSpace(ref k))
					break;

				char c = p[k];
				switch (c) {
					// Recursion parses the bracketed part up to its ')' and stores it as one
					// nested term list; that list must be non-null and followed by ')'.
					case '(':
						k++;
						terms.Add(ParseTerms(p, ref k));
						state = 2;
						if (terms[terms.Count - 1] == null || p[k] != ')') {
							state = 3;
						} else {
							k++;
							lastGood = k;
							goodCount = terms.Count;
						}
						break;
					// Ends this list without consuming the char, which lets a nested call stop at
					// its ')' and a function argument stop at ',' or ')'. It is allowed only after
					// an operand.
					case ')':
					case ',':
						if (terms.Count == 0 || state != 2)
							state = 3;
						else
							return terms;
						break;
					// Allowed at the start or after an operand, so a leading "-3" becomes a unary
					// term that ReduceAdditive handles. Two operators in a row are an error.
					case '+':
					case '-':
						if (state != 1) {
							terms.Add(c);
							state = 1;
						} else {
							state = 3;
						}
						k++;
						break;
					// Binary only: it must follow an operand.
					case '*':
					case '/':
						if (state == 2) {
							terms.Add(c);
							state = 1;
						} else {
							state = 3;
						}
						k++;
						break;
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
						// A digit starts a length only where an operand is expected; two operands
						// in a row, as in "1 2", are an error.
						if (state != 2) {
							terms.Add(ParseLength(p, ref k));
							state = 2;
						} else {
							state = 3;
						}
						if (terms[terms.Count - 1] == null) {
							state = 3;
						} else {
							lastGood = k;
							goodCount = terms.Count;
						}
						break;
					default:
						// The identifier parser accepts '-' and digits inside the name, so a name
						// absorbs any such chars that follow it.
						if (c == '_' || Char.IsLetter(c)) {
							StringBuilder name = ParseIdentifier(p, ref k);
							if (name == null) {
								state = 3;
							} else if (k < p.Length && p[k] == '(') {
								ArrayList arguments = ParseArguments(p, ref k);
								if (arguments == null || state == 2) {
									state = 3;
								} else {
									state = 2;
									terms.Add(CreateFunction(name, arguments));
									lastGood = k;
									goodCount = terms.Count;
								}
							} else {
								// "mod" is read as a binary operator and must follow an operand;
								// any other name is an operand.
								if (name.ToString() == "mod") {
									if (state != 2) {
										state = 3;
										break;
									}
									state = 1;
								} else {
									if (state == 2) {
										state = 3;
										break;
									}
									state = 2;
								}
								terms.Add(new LiteralValue(name.ToString()));
								lastGood = k;
							}
						} else {
							state = 3;
						}
						break;
				}

				// On error the cursor goes back to the last complete operand, and the terms are
				// cut to match. For "1 + * 2" the result is [1], with k left at "+ * 2".
				if (state == 3) {
					k = lastGood;
					p.SkipWhiteSpace(ref k);
					if (terms.Count != 0) {
						terms.RemoveRange(goodCount, terms.Count - goodCount);
						return terms;
					}
					return null;
				}
			}

			// Reaching the end after an operand is success. Ending after an operator, as in "1 +",
			// returns null with the cursor after the last good operand.
			if (state == 2)
				return terms;

			k = lastGood;
			return null;
		}

		/// <summary>
		/// Builds an expression tree from a term list, applying operator precedence
		/// </summary>
		private static ParsedValue BuildExpression(ArrayList terms)
		{
			if (terms.Count == 0)
				return null;

			// Works on a shallow copy, so the caller's list keeps its terms while operators are
			// folded in place here.
			ArrayList items = (ArrayList) terms.Clone();
			int i = 0;

			// A bracketed first operand is built right away and is also the only spot where a
			// failed nested build ends the whole build.
			if (items[0] is ArrayList) {
				ParsedValue first = BuildExpression(items[0] as ArrayList);
				items[0] = first;
				if (first == null)
					return null;
				i++;
			}

			// Precedence comes from separate passes: '*' and '/' first, then "mod", then '+' and
			// '-'. So "6 mod 4 * 2" is 6 mod 8.
			for (; i < items.Count; i++) {
				if (items[i] is char) {
					char c = (char) items[i];
					if (c == '*' || c == '/') {
						if (!ReduceMultiplicative(items, i))
							return null;
						// The reduction shrinks the list by two and puts the result at i-1.
						// Stepping back makes the next loop pass look at the operator that is now
						// at i, so "a*b*c" folds left to right.
						i--;
					}
				}
			}

			// "mod" is its own pass, so it binds looser than '*' and '/' but tighter than '+' and
			// '-'.
			for (i = 0; i < items.Count; i++) {
				LiteralValue literal = items[i] as LiteralValue;
				if (literal != null && literal.String == "mod") {
					if (!ReduceMultiplicative(items, i))
						return null;
					i--;
				}
			}

			// Also folds a leading unary '+' or '-'. For ['-', 3, '+', 1] the result is Negate(3),
			// then Add(Negate(3), 1).
			for (i = 0; i < items.Count; i++) {
				if (items[i] is char) {
					char c = (char) items[i];
					if (c == '+' || c == '-') {
						if (!ReduceAdditive(items, i))
							return null;
						i--;
					}
				}
			}

			// Success needs exactly one item left; leftover operands or a lone name give null.
			if (items.Count == 1) {
				if (items[0] is BinaryExpression)
					return items[0] as BinaryExpression;

				ExpressionEvaluator number = items[0] as ExpressionEvaluator;
				if (number != null) {
					// A length with unit code 0 is a plain number, so it is returned as a
					// NumberValue instead.
					if (number.Unit == 0)
						return new NumberValue(number.Number);
					return number;
				}

				if (items[0] is CssFunction && items[0] is ParsedValue)
					return items[0] as ParsedValue;
			}
			return null;
		}

		/// <summary>
		/// Combines the operands around a '*', '/' or "mod" operator
		/// </summary>
		private static bool ReduceMultiplicative(ArrayList items, int index)
		{
			// Needs an operand on both sides of the operator.
			if (index <= 0 || index >= items.Count - 1)
				return false;

			// Bracketed operands are built on demand; a failed build leaves null, which the
			// ParsedValue check below rejects.
			if (items[index - 1] is ArrayList)
				items[index - 1] = BuildExpression((ArrayList) items[index - 1]);
			if (items[index + 1] is ArrayList)
				items[index + 1] = BuildExpression((ArrayList) items[index + 1]);

			if (!(items[index - 1] is ParsedValue) || !(items[index + 1] is ParsedValue))
				return false;

			// The operator is a char for '*' or '/' and a LiteralValue for "mod".
			string op = null;
			if (items[index] is char)
				op = items[index].ToString();
			if (items[index] is LiteralValue)
				op = ((LiteralValue) items[index]).String;

			switch (op) {
				case "*":
					items[index - 1] = new BinaryExpression((ParsedValue) items[index - 1], (ParsedValue) items[index + 1], ArithmeticOperator.Multiply);
					break;
				case "/":
					items[index - 1] = new BinaryExpression((ParsedValue) items[index - 1], (ParsedValue) items[index + 1], ArithmeticOperator.Divide);
					break;
				case "mod":
					items[index - 1] = new BinaryExpression((ParsedValue) items[index - 1], (ParsedValue) items[index + 1], ArithmeticOperator.Remainder);
					break;
				default:
					return false;
			}

			// The result has already replaced the left operand; removing index twice drops the
			// operator and then the right operand. [2, '*', 3] becomes [Multiply(2,3)].
			items.RemoveAt(index);
			items.RemoveAt(index);
			return true;
		}

		/// <summary>
		/// Combines the operands around a '+' or '-' operator, which may be unary at the start
		/// </summary>
		private static bool ReduceAdditive(ArrayList items, int index)
		{
			// Needs a right operand; the left operand is needed only when the operator is not at
			// the start.
			if (index >= items.Count - 1)
				return false;

			if (index > 0 && items[index - 1] is ArrayList)
				items[index - 1] = BuildExpression((ArrayList) items[index - 1]);
			if (items[index + 1] is ArrayList)
				items[index + 1] = BuildExpression((ArrayList) items[index + 1]);

			if (!(items[index + 1] is ParsedValue))
				return false;
			if (index > 0 && !(items[index - 1] is ParsedValue))
				return false;

			switch ((char) items[index]) {
				case '+':
					// At index 0 the operator is unary: '+' becomes Add with a null left side, and
					// '-' becomes Negate.
					if (index > 0) {
						items[index - 1] = new BinaryExpression((ParsedValue) items[index - 1], (ParsedValue) items[index + 1], ArithmeticOperator.Add);
					} else {
						// The unary result replaces the operator itself, so only the operand is
						// removed, unlike the binary case.
						items[index] = new BinaryExpression(null, (ParsedValue) items[index + 1], ArithmeticOperator.Add);
						items.RemoveAt(index + 1);
						return true;
					}
					break;
				case '-':
					if (index > 0) {
						items[index - 1] = new BinaryExpression((ParsedValue) items[index - 1], (ParsedValue) items[index + 1], ArithmeticOperator.Subtract);
					} else {
						items[index] = new BinaryExpression(null, (ParsedValue) items[index + 1], ArithmeticOperator.Negate);
						items.RemoveAt(index + 1);
						return true;
					}
					break;
				default:
					return false;
			}

			items.RemoveAt(index);
			items.RemoveAt(index);
			return true;
		}

		private static void ApplyRaw(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			// Stores the whole text as a literal without parsing or checking it.
			target.Attributes.Add(token.CurrentName, new LiteralValue(token.CurrentValue.ToString()));
		}

		/// <summary>
		/// Applies the predefined value that the trimmed text names, if any
		/// </summary>
		public static bool TryApplyNamed(IDictionary values, XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			// Only dictionary entries that are CssValues count; on false the caller can go on to
			// other parsing.
			CssValue value = values[token.CurrentValue.Trim()] as CssValue;
			if (value == null)
				return false;

			target.Attributes.Add(token.CurrentName, value);
			return true;
		}

		public static bool TryApplyKeyedValue(IDictionary values, CssString text, ElementDefinition key, StyleTarget target)
		{
			// Same lookup as TryApplyNamed, but the caller supplies the text and the attribute
			// key.
			CssValue value = values[text] as CssValue;
			if (value == null)
				return false;

			target.Attributes.Add(key, value);
			return true;
		}

		/// <summary>
		/// Applies a predefined value or, failing that, a parsed expression
		/// </summary>
		public static bool TryApplyNamedOrExpression(IDictionary values, XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			// Both the dictionary lookup and the expression parse use the trimmed text.
			CssString text = token.CurrentValue.Trim();
			if (TryApplyKeyedValue(values, text, token.CurrentName, target))
				return true;

			int i = 0;
			// The expression only has to start the text; anything after it is not checked.
			CssValue value = ParseExpression(text, ref i);
			if (value == null)
				return false;

			target.Attributes.Add(token.CurrentName, value);
			return true;
		}

		/// <summary>
		/// Has the same parameters and bool result as TryApplyNamed but always reports that nothing
		/// was applied.
		/// </summary>
		public static bool ApplyNothing(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			return false;
		}

		/// <summary>
		/// Exposes an array of doubles as a CssValue through Values.
		/// </summary>
		public class NumberArray : CssValue
		{
			private double[] values;

			public double[] Values {
				get { return values; }
			}

			public int Type {
				get { return -7; }
			}
		}
	}
}
