/*
 * Static helpers shared by CSS value parsing: an inherit check, token measuring and keyword
 * matching over a position and length pair (where -1 means not yet measured), digit and url
 * measuring, a keyword-or-expression reader, and the one-to-four value spread over four sides.
 */
namespace Core.Model.Conditions {
	using System;
	using System.Collections;

	using App.Core;

	internal class CssValueHelpers {
		#region Shortcuts
		/// <summary>
		/// Built once, so every inherit declaration stores this same KeywordValue instance.
		/// </summary>
		private static readonly CssString inheritKeyword = (CssString)"inherit";
		private static readonly KeywordValue inheritValue = new KeywordValue(1, "inherit");

    /// <summary>
    /// The whole text is compared with Equals against the cached keyword. Unlike the BorderParsers
    /// version, no trimming is done first.
    /// </summary>
    public static Boolean TryParseInherit(CssString text, ElementDefinition key, StyleTarget target) {
			if (!text.Equals(inheritKeyword)) {
				return false;
			}

      target.Attributes.Add(key, inheritValue);
      return true;

		}

		public static void MeasureToken(CssString text, Int32 position, ref Int32 length) {
			if (length < 0) {
				length = text.GetTokenLength(position);
			}
		}

    /// <summary>
    /// On a hit, position moves past the token and length returns to -1; on a miss both are left as
    /// they were for the next matcher.
    /// </summary>
    public static CssValue TryMatchKeyword(IDictionary keywords, CssString text, ref Int32 position, ref Int32 length) {
			CssValue result = keywords[text.Substring(position, length)] as CssValue;
			if (null == result) {
				return null;
			}

			position = position + length;
			length = -1;

			return result;
		}

    /// <summary>
    /// Returns the measured token length, except when that length is 0: then it counts digits
    /// starting at position. The counting moves a local copy, so the caller's position does not
    /// change. Example: with a measured length of 0 at 12a, it counts 1 and 2, stops at a and
    /// returns 2.
    /// </summary>
    public static Int32 CountDigits(CssString text, Int32 position, ref Int32 length) {
			MeasureToken(text, position, ref length);

			Int32 size = length;
			if (0 == size) {
				while (char.IsDigit(text[position++])) {
					++size;
				}
			}

			return size;
		}

		/// <summary>
		/// Measures a url(...) form when the token at position is the three characters url followed
		/// by an opening parenthesis. The inner token is measured, and a closing parenthesis must
		/// come right after it. position is a local copy, so moving it past url( is not seen by the
		/// caller.
		/// </summary>
		public static Int32 MeasureUrlOrToken(CssString text, Int32 position, ref Int32 length, Boolean optional) {
			Int32 size = MeasureValueToken(text, position, ref length);

      CssString url  = (CssString)"url";

			if (3 == length && text.Substring(position, length).Equals(url)) {	// URI
				if ( '(' == text[position += length]) {
					position++;
					length = -1;
					size = MeasureValueToken(text, position, ref length);
					if (')' == text[position + size]) {
						length = -1;
						// The 5 covers url and the two parentheses: for url(abc), with an inner
						// token measuring 3, the result is 8.
						return size + 5;
					}
				}
			}

			// Without a complete url form, an optional value measures as 0 and a required one as
			// the current length.
			return optional
				? 0
				: length;
		}

    /// <summary>
    /// General form of the single-value readers: the keyword table first, then an expression.
    /// optional picks ParseOptionalExpression instead of ParseExpression, and length is reset only
    /// when something was read.
    /// </summary>
    public static CssValue ParseValueOrKeyword(CssString text, ref Int32 position, ref Int32 length, IDictionary keywords, Boolean optional) {
			MeasureToken(text, position, ref length);

			CssValue result = TryMatchKeyword(keywords, text, ref position, ref length);
			if (null != result) {
				return result;
			}

			result = optional
				? CssParser.ParseOptionalExpression(text, ref position)
				: CssParser.ParseExpression(text, ref position);

			if (null != result) {
				length = -1;
			}

			return result;
		}

    //
    //How large is next argument?
    //  It is encased in quotes
    //  It is length if length is set
    //  It is alphaNumeric --> start incrementing the size until it isn't
    //
		public static Int32 MeasureValueToken(CssString text, Int32 position, ref Int32 length) {

      MeasureToken(text, position, ref length);  // if length >= 0, nothing happens
			
			Int32 size = 0;

			Char current;
			// A quoted value is measured by GetQuotedLength from the opening quote.
			Char first = current = text[position];	// default
			if ('"' == first || '\'' == first) {
        //
        //Beginning characters are quotes
        //
				size = text.GetQuotedLength(current, position);
			} else {
				// A preset positive length is taken as the start of the token, and letters and
				// digits after it are added. Example: length 2 on ab3; gives 3. With length 0 the
				// scan starts at position itself.
				if (0 < length) {
          //
          //Not quotes, and length > 0
          //
					size = length;
					current = text[position + size];
				}
        while (char.IsLetterOrDigit(current)) {
          ++size;
          current = text[position + size];
        }
			}

			return size;
		}

    /// <summary>
    /// The count, not the array length, picks the mapping, so the array may be longer than count.
    /// For counts outside 1 to 4 it adds nothing and returns false. The parameters come in the
    /// order top, right, bottom, left, and four values map in that same order.
    /// </summary>
    public static Boolean TryAddFourSides(StyleTarget target, CssValue[] values, Int32 count, ElementDefinition top, ElementDefinition right, ElementDefinition bottom, ElementDefinition left) {
			Boolean added = true;

			switch (count) {
				case 1:
					target.Attributes.Add(top, values[0]);
					target.Attributes.Add(bottom, values[0]);
					target.Attributes.Add(left, values[0]);
					target.Attributes.Add(right, values[0]);
					break;
				case 2:
					target.Attributes.Add(top, values[0]);
					target.Attributes.Add(bottom, values[0]);
					target.Attributes.Add(left, values[1]);
					target.Attributes.Add(right, values[1]);
					break;
				case 3:
					target.Attributes.Add(top, values[0]);
					target.Attributes.Add(bottom, values[2]);
					target.Attributes.Add(left, values[1]);
					target.Attributes.Add(right, values[1]);
					break;
				case 4:
					target.Attributes.Add(top, values[0]);
					target.Attributes.Add(bottom, values[2]);
					target.Attributes.Add(left, values[3]);
					target.Attributes.Add(right, values[1]);
					break;
				default:
					added = false;
					break;
			}

			return added;
		}
		#endregion
	}
}
