/*
 * Turns the text of style attributes into typed values and stores them on a StyleTarget. Each
 * handler class fills a static lookup table in its static constructor and exposes a ParseHandler
 * delegate that points at its private Parse method. Parse reads the current token's value, tries
 * the keywords first, and for some properties falls back to another format: quoted strings, a
 * number with a unit, an integer, or a list of decoration words. A value that parses is added to
 * target.Attributes under token.CurrentName. A value that fails goes to
 * AttributeParser.ReportInvalidValue, and nothing is stored for it.
 */
namespace Core.Model.Conditions
{
    using System;
    using System.Collections;
    using System.Text;
    using App.Core;
    using Reader.Collections;
    /// <summary>
    /// Handles five position keywords. The public constants carry the same numbers as the codes
    /// stored in the table, for example Absolute is 4 and "absolute" is stored as KeywordValue(4,
    /// "absolute").
    /// </summary>
    internal class PositionHandler
    {
        public const int Inherit = 1;
        public const int Static = 2;
        public const int Relative = 3;
        public const int Absolute = 4;
        public const int Fixed = 5;
        /// <summary>
        /// Keys are CssString values, so lookups use CssString's equality and hashing, not
        /// string's. The table is filled only in the static constructor and is only read after
        /// that.
        /// </summary>
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        /// <summary>
        /// The static constructor runs once, before Handler is first read. Creating the delegate
        /// does not call Parse, so assigning Handler before the table is filled does no harm.
        /// </summary>
        static PositionHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(5);
            keywords[(CssString) "static"] = new KeywordValue(2, "static");
            keywords[(CssString) "relative"] = new KeywordValue(3, "relative");
            keywords[(CssString) "absolute"] = new KeywordValue(4, "absolute");
            keywords[(CssString) "fixed"] = new KeywordValue(5, "fixed");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        /// <summary>
        /// TryApplyNamed both matches the keyword and stores the result. When it returns false,
        /// this method adds nothing itself and only reports the value as invalid.
        /// </summary>
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Accepts the keywords none and inherit. Any other value must parse as a list of quoted
    /// strings.
    /// </summary>
    internal class FloatHandler
    {
        public const int Inherit = 1;
        public const int None = 2;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static FloatHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(2);
            keywords[(CssString) "none"] = new KeywordValue(2, "none");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            // The value is trimmed once, so the same text is used for the keyword lookup and for
            // the quoted-string fallback.
            CssString value = token.CurrentValue.Trim();
            if (CssParser.TryApplyKeyedValue(keywords, value, token.CurrentName, target))
            {
                return;
            }
            // ParseQuotedStrings moves position forward through ref, starting from the first
            // character of the trimmed value.
            int position = 0;
            ValueList list = CssParser.ParseQuotedStrings(value, ref position);
            // A null list means the text is neither a keyword nor quoted strings, so the value is
            // rejected and nothing is stored.
            if (list == null)
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
                return;
            }
            // The whole ValueList is stored as the value, so a property can hold several strings.
            target.Attributes.Add(token.CurrentName, list);
        }
    }
    /// <summary>
    /// Takes no keywords. The value is read as a number followed by a unit suffix, and the suffix
    /// is looked up in units.
    /// </summary>
    internal class LengthUnitHandler
    {
        /// <summary>
        /// Maps each suffix text to a unit code for ParseLengthWithUnits. The field is not
        /// readonly, but only the static constructor assigns it.
        /// </summary>
        private static KeywordTable units;
        public static readonly ParseTypes.ParseHandler Handler;
        static LengthUnitHandler()
        {
            units = new KeywordTable(15);
            Handler = new ParseTypes.ParseHandler(Parse);
            units.Add("cm", 2);
            units.Add("deg", 9);
            units.Add("grad", 10);
            units.Add("in", 5);
            units.Add("mm", 1);
            units.Add("", 0);
            units.Add("pc", 6);
            units.Add("%", 7);
            units.Add("pt", 3);
            units.Add("px", 4);
            units.Add("rad", 8);
            units.Add("ex", 12);
            units.Add("em", 11);
            units.Add("fd", 14);
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            int position = 0;
            CssString value = token.CurrentValue.Trim();
            // Returns null when the text does not parse as a number with a suffix found in units.
            // Otherwise it returns an expression whose Unit and Value are changed below before it
            // is stored.
            ExpressionEvaluator length = CssParser.ParseLengthWithUnits(units, value, ref position);
            if (length != null)
            {
                // A length with no unit is turned into a plain number, so later code sees Number
                // rather than None.
                if (length.Unit == LengthUnit.None)
                {
                    length.Unit = LengthUnit.Number;
                }
                else
                    if (length.Unit == LengthUnit.FixedPoint)
                {
                    // A fixed-point length becomes a plain number scaled by 1/65536. For example,
                    // 98304 becomes 1.5 and 65536 becomes 1.0.
                    length.Unit = LengthUnit.Number;
                    length.Value = length.Value / 65536.0;
                }
                // The same ExpressionEvaluator object, with its Unit and Value adjusted in place,
                // is what gets stored.
                target.Attributes.Add(token.CurrentName, length);
                return;
            }
            AttributeParser.ReportInvalidValue(token, reporter, target);
        }
    }
    /// <summary>
    /// Parses the speak keywords normal, none, spell-out and inherit into KeywordValue codes 2, 3,
    /// 4 and 1.
    /// </summary>
    internal class SpeakHandler
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int None = 3;
        public const int SpellOut = 4;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static SpeakHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(4);
            keywords[(CssString) "normal"] = new KeywordValue(2, "normal");
            keywords[(CssString) "none"] = new KeywordValue(3, "none");
            keywords[(CssString) "spell-out"] = new KeywordValue(4, "spell-out");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        /// <summary>
        /// Any text that is not exactly one of the four keywords, as TryApplyNamed matches them, is
        /// reported as invalid.
        /// </summary>
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses once, always and inherit into codes 2, 3 and 1. There is no fallback format, so any
    /// other text is rejected.
    /// </summary>
    internal class PageBreakHandler
    {
        public const int Inherit = 1;
        public const int Once = 2;
        public const int Always = 3;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static PageBreakHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(3);
            keywords[(CssString) "once"] = new KeywordValue(2, "once");
            keywords[(CssString) "always"] = new KeywordValue(3, "always");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses digits, continuous and inherit into codes 2, 3 and 1. Any other text is rejected.
    /// </summary>
    internal class HyphenateHandler
    {
        public const int Inherit = 1;
        public const int Digits = 2;
        public const int Continuous = 3;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static HyphenateHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(3);
            keywords[(CssString) "digits"] = new KeywordValue(2, "digits");
            keywords[(CssString) "continuous"] = new KeywordValue(3, "continuous");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses code, none and inherit into codes 2, 3 and 1. Any other text is rejected.
    /// </summary>
    internal class TextRenderHandler
    {
        public const int Inherit = 1;
        public const int Code = 2;
        public const int None = 3;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static TextRenderHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(3);
            keywords[(CssString) "code"] = new KeywordValue(2, "code");
            keywords[(CssString) "none"] = new KeywordValue(3, "none");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses auto, fixed and inherit into codes 2, 3 and 1. The codes belong to each handler
    /// alone: Fixed is 3 here but 5 in PositionHandler, so compare a stored code only with the
    /// constants of the handler that produced it.
    /// </summary>
    internal class TableLayoutHandler
    {
        public const int Inherit = 1;
        public const int Auto = 2;
        public const int Fixed = 3;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static TableLayoutHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(3);
            keywords[(CssString) "auto"] = new KeywordValue(2, "auto");
            keywords[(CssString) "fixed"] = new KeywordValue(3, "fixed");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Serves three properties from one shared numbering, with one delegate each. Each delegate
    /// accepts a different set of the same KeywordValue objects.
    /// </summary>
    internal class TextAlignHandler
    {
        public const int Inherit = 1;
        public const int Left = 2;
        public const int Right = 3;
        public const int Center = 4;
        public const int Justify = 5;
        public const int LetterJustify = 6;
        public const int StretchJustify = 7;
        /// <summary>
        /// Holds left, right, center, justify and inherit, which is five entries.
        /// </summary>
        private static readonly Hashtable alignKeywords;
        /// <summary>
        /// Holds only letter-justify, stretch-justify and inherit.
        /// </summary>
        private static readonly Hashtable justifyModeKeywords;
        /// <summary>
        /// Holds all seven keywords, which is the union of the other two tables.
        /// </summary>
        private static readonly Hashtable justifyKeywords;
        public static readonly ParseTypes.ParseHandler AlignHandler;
        public static readonly ParseTypes.ParseHandler JustifyHandler;
        public static readonly ParseTypes.ParseHandler JustifyModeHandler;
        /// <summary>
        /// Each chained assignment stores one KeywordValue instance in two or three tables. A
        /// keyword found through any of the handlers therefore returns the same object.
        /// </summary>
        static TextAlignHandler()
        {
            AlignHandler = new ParseTypes.ParseHandler(ParseAlign);
            JustifyHandler = new ParseTypes.ParseHandler(ParseJustify);
            JustifyModeHandler = new ParseTypes.ParseHandler(ParseJustifyMode);
            alignKeywords = new Hashtable(5);
            justifyKeywords = new Hashtable(7);
            justifyModeKeywords = new Hashtable(3);
            // key is reused for every keyword, so each pair of assignments has to read it before
            // the next reassignment.
            CssString key = (CssString) "left";
            justifyKeywords[key] = alignKeywords[key] = new KeywordValue(2, "left");
            key = (CssString) "right";
            justifyKeywords[key] = alignKeywords[key] = new KeywordValue(3, "right");
            key = (CssString) "center";
            justifyKeywords[key] = alignKeywords[key] = new KeywordValue(4, "center");
            key = (CssString) "justify";
            justifyKeywords[key] = alignKeywords[key] = new KeywordValue(5, "justify");
            key = (CssString) "letter-justify";
            justifyKeywords[key] = justifyModeKeywords[key] = new KeywordValue(6, "letter-justify");
            key = (CssString) "stretch-justify";
            justifyKeywords[key] = justifyModeKeywords[key] = new KeywordValue(7, "stretch-justify");
            key = (CssString) "inherit";
            // inherit is the only keyword placed in all three tables, so all three properties
            // accept it with code 1.
            alignKeywords[key] = justifyKeywords[key] = justifyModeKeywords[key] = new KeywordValue(1, "inherit");
        }
        /// <summary>
        /// Accepts only the five align keywords. letter-justify is rejected here even though
        /// JustifyHandler accepts it.
        /// </summary>
        private static void ParseAlign(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(alignKeywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
        /// <summary>
        /// Accepts every alignment and justify-mode keyword.
        /// </summary>
        private static void ParseJustify(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(justifyKeywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
        /// <summary>
        /// Accepts only letter-justify, stretch-justify and inherit.
        /// </summary>
        private static void ParseJustifyMode(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(justifyModeKeywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// A CssValue that holds four independent decoration flags and also provides the parser that
    /// builds it.
    /// </summary>
    internal class TextDecoration : CssValue
    {
        public const int Inherit = 1;
        /// <summary>
        /// The flags are readonly and are set only by the constructor, so an instance never changes
        /// after it is created.
        /// </summary>
        public readonly bool Underline;
        public readonly bool Overline;
        public readonly bool LineThrough;
        public readonly bool Blink;
        public TextDecoration(bool Underline, bool Overline, bool LineThrough, bool Blink)
        {
            this.Underline = Underline;
            this.Overline = Overline;
            this.LineThrough = LineThrough;
            this.Blink = Blink;
        }
        /// <summary>
        /// The value is first checked whole against inherit and none. Otherwise it is read word by
        /// word, and each word sets a flag.
        /// </summary>
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            CssString value = token.CurrentValue.Trim();
            string text;
            // The switch compares the whole trimmed text, so "none" is matched only when it stands
            // alone and not as part of a list.
            if ((text = value.ToString()) != null)
            {
                switch (text)
                {
                    case "inherit":
                        // inherit is stored as a new KeywordValue with code 1, the same code that
                        // the table-based handlers use.
                        target.Attributes.Add(token.CurrentName, new KeywordValue(1, "inherit"));
                        return;
                    case "none":
                        // none produces an instance with every flag false, which ToString prints
                        // as "none".
                        target.Attributes.Add(token.CurrentName, new TextDecoration(false, false, false, false));
                        return;
                }
            }
            // The flags only ever change from false to true, so a repeated word such as "underline
            // underline" gives the same result as a single one.
            int position = 0;
            bool underline = false;
            bool overline = false;
            bool lineThrough = false;
            bool blink = false;
            while (position < value.Length)
            {
                // ParseIdentifier moves position forward. A null result stops the loop, and the
                // check after the loop then decides whether the remaining text makes the value
                // invalid.
                StringBuilder word = CssParser.ParseIdentifier(value, ref position);
                if (word == null)
                {
                    break;
                }
                string keyword;
                if ((keyword = word.ToString()) != null)
                {
                    switch (keyword)
                    {
                        // continue applies to the while loop, so a known word goes straight to the
                        // next identifier and skips the error report below.
                        case "underline":
                            underline = true;
                            continue;
                        case "overline":
                            overline = true;
                            continue;
                        case "line-through":
                            lineThrough = true;
                            continue;
                        case "blink":
                            blink = true;
                            continue;
                    }
                }
                // Any unknown identifier rejects the whole value at once. Flags already collected
                // are discarded, and nothing is stored.
                AttributeParser.ReportInvalidValue(token, reporter, target);
                return;
            }
            // The value is stored only if every character was consumed. An empty value never
            // enters the loop, so position 0 equals Length 0 and an all-false instance is stored.
            if (position >= value.Length)
            {
                target.Attributes.Add(token.CurrentName, new TextDecoration(underline, overline, lineThrough, blink));
            }
            else
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
        /// <summary>
        /// Each set flag adds its word with a leading space. For example, Underline plus Blink
        /// gives " underline blink".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            if (Underline)
            {
                builder.Append(" underline");
            }
            if (Overline)
            {
                builder.Append(" overline");
            }
            if (LineThrough)
            {
                builder.Append(" line-through");
            }
            if (Blink)
            {
                builder.Append(" blink");
            }
            // With no flags set nothing has been appended, so the text is "none" with no leading
            // space.
            if (!(Underline || Overline || LineThrough || Blink))
            {
                builder.Append("none");
            }
            return builder.ToString();
        }
        /// <summary>
        /// Returns a fixed negative code for this value type, as the override of Type that CssValue
        /// requires.
        /// </summary>
        public int Type
        {
            get
            {
                return -7;
            }
        }
        /// <summary>
        /// This is a static field initializer, not a static constructor, and it is the only way
        /// Parse can be reached from outside the class.
        /// </summary>
        public static readonly ParseTypes.ParseHandler Handler = new ParseTypes.ParseHandler(Parse);
    }
    /// <summary>
    /// Parses capitalize, uppercase, lowercase, none and inherit into codes 2, 3, 4, 5 and 1.
    /// </summary>
    internal class TextTransformHandler
    {
        public const int Inherit = 1;
        public const int Capitalize = 2;
        public const int Uppercase = 3;
        public const int Lowercase = 4;
        public const int None = 5;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static TextTransformHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            // This is only the starting capacity. Hashtable grows when the fifth keyword is added.
            keywords = new Hashtable(4);
            keywords[(CssString) "capitalize"] = new KeywordValue(2, "capitalize");
            keywords[(CssString) "uppercase"] = new KeywordValue(3, "uppercase");
            keywords[(CssString) "lowercase"] = new KeywordValue(4, "lowercase");
            keywords[(CssString) "none"] = new KeywordValue(5, "none");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses normal, embed, bidi-override and inherit into codes 2, 3, 4 and 1. Any other text is
    /// rejected.
    /// </summary>
    internal class UnicodeBidiHandler
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int Embed = 3;
        public const int BidiOverride = 4;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static UnicodeBidiHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(4);
            keywords[(CssString) "normal"] = new KeywordValue(2, "normal");
            keywords[(CssString) "embed"] = new KeywordValue(3, "embed");
            keywords[(CssString) "bidi-override"] = new KeywordValue(4, "bidi-override");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses eight positional keywords plus inherit, with codes running from 1 for inherit to 9
    /// for text-bottom.
    /// </summary>
    internal class VerticalAlignHandler
    {
        public const int Inherit = 1;
        public const int Baseline = 2;
        public const int Sub = 3;
        public const int Super = 4;
        public const int Top = 5;
        public const int TextTop = 6;
        public const int Middle = 7;
        public const int Bottom = 8;
        public const int TextBottom = 9;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static VerticalAlignHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(9);
            keywords[(CssString) "baseline"] = new KeywordValue(2, "baseline");
            keywords[(CssString) "sub"] = new KeywordValue(3, "sub");
            keywords[(CssString) "super"] = new KeywordValue(4, "super");
            keywords[(CssString) "top"] = new KeywordValue(5, "top");
            keywords[(CssString) "text-top"] = new KeywordValue(6, "text-top");
            keywords[(CssString) "middle"] = new KeywordValue(7, "middle");
            keywords[(CssString) "bottom"] = new KeywordValue(8, "bottom");
            keywords[(CssString) "text-bottom"] = new KeywordValue(9, "text-bottom");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        /// <summary>
        /// Unlike the other keyword handlers, this calls TryApplyNamedOrExpression. The value is
        /// reported invalid only when that helper returns false.
        /// </summary>
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamedOrExpression(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses visible, hidden, collapse and inherit into codes 2, 3, 4 and 1. Any other text is
    /// rejected.
    /// </summary>
    internal class VisibilityHandler
    {
        public const int Inherit = 1;
        public const int Visible = 2;
        public const int Hidden = 3;
        public const int Collapse = 4;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static VisibilityHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(4);
            keywords[(CssString) "visible"] = new KeywordValue(2, "visible");
            keywords[(CssString) "hidden"] = new KeywordValue(3, "hidden");
            keywords[(CssString) "collapse"] = new KeywordValue(4, "collapse");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Parses normal, pre, nowrap, pre-wrap, pre-line and inherit into codes 2 through 6 and 1.
    /// </summary>
    internal class WhiteSpaceHandler
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int Pre = 3;
        public const int Nowrap = 4;
        public const int PreWrap = 5;
        public const int PreLine = 6;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static WhiteSpaceHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(6);
            keywords[(CssString) "normal"] = new KeywordValue(2, "normal");
            keywords[(CssString) "pre"] = new KeywordValue(3, "pre");
            keywords[(CssString) "nowrap"] = new KeywordValue(4, "nowrap");
            keywords[(CssString) "pre-wrap"] = new KeywordValue(5, "pre-wrap");
            keywords[(CssString) "pre-line"] = new KeywordValue(6, "pre-line");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            if (!CssParser.TryApplyNamed(keywords, token, reporter, target))
            {
                AttributeParser.ReportInvalidValue(token, reporter, target);
            }
        }
    }
    /// <summary>
    /// Accepts auto and inherit as keywords. Any other value must start with an integer.
    /// </summary>
    internal class AutoLengthHandler
    {
        public const int Inherit = 1;
        public const int Auto = 2;
        private static readonly Hashtable keywords;
        public static readonly ParseTypes.ParseHandler Handler;
        static AutoLengthHandler()
        {
            Handler = new ParseTypes.ParseHandler(Parse);
            keywords = new Hashtable(2);
            keywords[(CssString) "auto"] = new KeywordValue(2, "auto");
            keywords[(CssString) "inherit"] = new KeywordValue(1, "inherit");
        }
        private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
        {
            // The value is trimmed once, so the keyword lookup and the integer parse both read the
            // same text from position 0.
            CssString value = token.CurrentValue.Trim();
            if (CssParser.TryApplyKeyedValue(keywords, value, token.CurrentName, target))
            {
                return;
            }
            int position = 0;
            int number;
            // On success the integer is wrapped in an IntegerValue; for example, "12" is stored as
            // IntegerValue(12). If no integer can be read, the value falls through to the invalid
            // report.
            if (value.ParseInteger(ref position, out number))
            {
                target.Attributes.Add(token.CurrentName, new IntegerValue(number));
                return;
            }
            AttributeParser.ReportInvalidValue(token, reporter, target);
        }
    }
}
