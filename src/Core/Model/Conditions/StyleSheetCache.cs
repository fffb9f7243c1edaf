/*
 * Holds the parsing setup for style sheets: a table from property id to parse handler, a keyword
 * table of property names, default values, and a cache of parsed sheets keyed by path. The
 * constructor fills these in order: property names first, then the handlers through Load, then the
 * defaults from MessageIds. Sheet text, whether given directly or read from a path, goes through
 * one StyleSheetParser that was handed this instance. A style attribute is parsed as declarations
 * straight into a target.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Reader.Collections;
using App.Core;

namespace Core.Model.Conditions
{
	internal class StyleSheetCache : CssComponent {
		/// <summary>
		/// handlers has to exist before Load runs, because Load writes into it. StyleSheetParser
		/// receives this before the rules, handlers and defaults are filled in.
		/// </summary>
		public StyleSheetCache()
		{
			sheets = new Hashtable();
			sheetParser = new StyleSheetParser(this);
			rules = new Reader.Collections.KeywordTable();
			handlers = new Hashtable();

			// Property names go into rules before anything is parsed.
			MessageIds.AddPropertyNames(rules);

			Load();

			// Takes whatever table MessageIds.InitialValues gives, by reference.
			defaultValues = MessageIds.InitialValues;
		}

		/// <summary>
		/// Has nothing to release.
		/// </summary>
		public override void Dispose()
		{
		}

		public override CssComponent.NodeKind Type
		{
			get
			{
				return CssComponent.NodeKind.Sheet;
			}
		}

		public override CssComponent GetChild(CssComponent.NodeKind kind)
		{
			return parts[kind] as CssComponent;
		}

		/// <summary>
		/// Parses with scope All and does not use the path cache, so each call parses the text
		/// again.
		/// </summary>
		public RuleList ParseSheet(CssString text, AttributeParser parser) {
			return sheetParser.Parse(text, parser, StyleSheetCache.ParseScope.All);
		}

		/// <summary>
		/// Parses the declarations of a style attribute into the target's attributes.
		/// </summary>
		public void ParseStyle(CssString text, AttributeParser parser, StyleTarget target) {
			sheetParser.ParseDeclarations(text, parser, target);
		}

		/// <summary>
		/// Caches by path alone: a later call for the same path returns the first parsed list,
		/// whatever scope it asks for. On a miss, the whole source is read as UTF-8 and parsed with
		/// the given scope. Only a non-null result is cached, so a failed parse is tried again on
		/// the next call.
		/// </summary>
		public RuleList LoadSheet(string path, AttributeParser parser, ParseScope scope)
		{
			RuleList result = sheets[path] as RuleList;
			if (null == result) {
				XmlSource source = XmlSource.Create(path);
				// ReadToEnd loads the whole sheet into memory before parsing.
				StreamReader reader = new StreamReader(source.OpenStream(new Recorder()), Encoding.UTF8);
				result = sheetParser.Parse ((CssString)reader.ReadToEnd (), parser, scope);
				if(! object.ReferenceEquals(result,null))
				{
					sheets.Add(path, result);
					return result;
				}
				return null;
			}

			return result;
		}

		public Hashtable DefaultValues
		{
			get
			{
				return defaultValues;
			}
		}

		/// <summary>
		/// The live table is returned, so a change made through it affects every later lookup of a
		/// handler.
		/// </summary>
		public Hashtable Handlers
		{
			get
			{
				return handlers;
			}
		}

		public Reader.Collections.KeywordTable Rules
		{
			get
			{
				return rules;
			}
		}

		/// <summary>
		/// Registers one handler per property id. Every call uses offset 0, so the key is the id
		/// itself, and some keys are bare numbers rather than MessageIds entries. A key registered
		/// twice keeps the last handler, as with 515, which is registered twice with the same
		/// handler. Calling Load again rewrites the same keys.
		/// </summary>
		public void Load() {
			RegisterHandler(677, 0, CssParser.LengthHandler);
			RegisterHandler(291, 0, CssParser.LengthHandler);
			RegisterHandler(338, 0, CssParser.LengthHandler);
			RegisterHandler(621, 0, CssParser.LengthHandler);
			RegisterHandler(515, 0, LengthUnitHandler.Handler);
			RegisterHandler(337, 0, CssParser.RawHandler);
			RegisterHandler(702, 0, CssParser.RawHandler);
			RegisterHandler(247, 0, CssFontParser.FamilyListParser);
			RegisterHandler(515, 0, LengthUnitHandler.Handler);

			RegisterHandler(MessageIds.Color.Id, 0, CssParser.ColorHandler);
			RegisterHandler(MessageIds.Font.Id, 0, CssFontParser.ShorthandParser);
			RegisterHandler(MessageIds.FontSize.Id, 0, CssFontParser.SizeParser);
			RegisterHandler(MessageIds.FontStretch.Id, 0, CssFontParser.StretchParser);
			RegisterHandler(MessageIds.FontStyle.Id, 0, CssFontParser.StyleParser);
			RegisterHandler(MessageIds.FontVariant.Id, 0, CssFontParser.VariantParser);
			RegisterHandler(MessageIds.FontWeight.Id, 0, CssFontParser.WeightParser);
			RegisterHandler(MessageIds.LineHeight.Id, 0, CssFontParser.LineHeightParser);
			// Margin and padding use AutoLengthParser and QuadValueParser here, not the
			// BorderParsers margin and padding box handlers.
			RegisterHandler(MessageIds.Margin.Id, 0, AutoLengthParser.AutoListParser);
			RegisterHandler(MessageIds.MarginTop.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.MarginRight.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.MarginBottom.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.MarginLeft.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.Padding.Id, 0, QuadValueParser.FourValueParser);
			RegisterHandler(MessageIds.PaddingTop.Id, 0, QuadValueParser.SingleValueParser);
			RegisterHandler(MessageIds.PaddingRight.Id, 0, QuadValueParser.SingleValueParser);
			RegisterHandler(MessageIds.PaddingBottom.Id, 0, QuadValueParser.SingleValueParser);
			RegisterHandler(MessageIds.PaddingLeft.Id, 0, QuadValueParser.SingleValueParser);
			// All five border shorthands share one handler, which finds the sides to set from the
			// declared property name.
			RegisterHandler(MessageIds.Border.Id, 0, BorderParsers.BorderShorthandHandler);
			RegisterHandler(MessageIds.BorderTop.Id, 0, BorderParsers.BorderShorthandHandler);
			RegisterHandler(MessageIds.BorderRight.Id, 0, BorderParsers.BorderShorthandHandler);
			RegisterHandler(MessageIds.BorderBottom.Id, 0, BorderParsers.BorderShorthandHandler);
			RegisterHandler(MessageIds.BorderLeft.Id, 0, BorderParsers.BorderShorthandHandler);
			// Each four-side property gets its box handler, and each single side gets the
			// one-value handler of the same kind.
			RegisterHandler(MessageIds.BorderWidth.Id, 0, BorderParsers.LineWidthBoxHandler);
			RegisterHandler(MessageIds.BorderTopWidth.Id, 0, BorderParsers.LineWidthHandler);
			RegisterHandler(MessageIds.BorderRightWidth.Id, 0, BorderParsers.LineWidthHandler);
			RegisterHandler(MessageIds.BorderBottomWidth.Id, 0, BorderParsers.LineWidthHandler);
			RegisterHandler(MessageIds.BorderLeftWidth.Id, 0, BorderParsers.LineWidthHandler);
			RegisterHandler(MessageIds.BorderStyle.Id, 0, BorderParsers.BorderStyleBoxHandler);
			RegisterHandler(MessageIds.BorderTopStyle.Id, 0, BorderParsers.BorderStyleHandler);
			RegisterHandler(MessageIds.BorderRightStyle.Id, 0, BorderParsers.BorderStyleHandler);
			RegisterHandler(MessageIds.BorderBottomStyle.Id, 0, BorderParsers.BorderStyleHandler);
			RegisterHandler(MessageIds.BorderLeftStyle.Id, 0, BorderParsers.BorderStyleHandler);
			RegisterHandler(MessageIds.BorderColor.Id, 0, BorderParsers.ColorBoxHandler);
			RegisterHandler(MessageIds.BorderTopColor.Id, 0, BorderParsers.ColorHandler);
			RegisterHandler(MessageIds.BorderRightColor.Id, 0, BorderParsers.ColorHandler);
			RegisterHandler(MessageIds.BorderBottomColor.Id, 0, BorderParsers.ColorHandler);
			RegisterHandler(MessageIds.BorderLeftColor.Id, 0, BorderParsers.ColorHandler);
			RegisterHandler(MessageIds.BorderCollapse.Id, 0, BorderParser.CollapseParser);
			RegisterHandler(MessageIds.BorderSpacing.Id, 0, CssParser.ApplyLengthPair);
			RegisterHandler(MessageIds.Background.Id, 0, BackgroundParser.ShorthandParser);
			RegisterHandler(MessageIds.BackgroundAttachment.Id, 0, BackgroundParser.AttachmentParserDelegate);
			RegisterHandler(MessageIds.BackgroundColor.Id, 0, BackgroundParser.ImageReader);
			RegisterHandler(MessageIds.BackgroundImage.Id, 0, BackgroundParser.ImageUrlReader);
			RegisterHandler(MessageIds.BackgroundPosition.Id, 0, BackgroundParser.PositionReader);
			RegisterHandler(MessageIds.BackgroundRepeat.Id, 0, BackgroundParser.RepeatParserDelegate);
			RegisterHandler(MessageIds.Width.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.Height.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.Top.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.Right.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.Bottom.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.Left.Id, 0, AutoLengthParser.AutoParser);
			RegisterHandler(MessageIds.Position.Id, 0, PositionHandler.Handler);
			RegisterHandler(MessageIds.Float.Id, 0, FloatHandler.Handler);
			RegisterHandler(MessageIds.Clear.Id, 0, ClearParser.Parser);
			RegisterHandler(MessageIds.Clip.Id, 0, RectValue.Handler);
			RegisterHandler(MessageIds.Overflow.Id, 0, OverflowParser.Parser);
			RegisterHandler(MessageIds.ZIndex.Id, 0, AutoLengthHandler.Handler);
			RegisterHandler(MessageIds.Visibility.Id, 0, VisibilityHandler.Handler);
			RegisterHandler(MessageIds.Display.Id, 0, CssParser.IdentifierHandler);
			RegisterHandler(MessageIds.TextAlign.Id, 0, TextAlignHandler.AlignHandler);
			RegisterHandler(MessageIds.TextDecoration.Id, 0, TextDecoration.Handler);
			RegisterHandler(MessageIds.TextTransform.Id, 0, TextTransformHandler.Handler);
			RegisterHandler(MessageIds.VerticalAlign.Id, 0, VerticalAlignHandler.Handler);
			RegisterHandler(MessageIds.WhiteSpace.Id, 0, WhiteSpaceHandler.Handler);
			RegisterHandler(MessageIds.UnicodeBidi.Id, 0, UnicodeBidiHandler.Handler);
			RegisterHandler(MessageIds.CounterReset.Id, 0, ListParser.Handler);
			RegisterHandler(MessageIds.CounterIncrement.Id, 0, ListParser.Handler);
			RegisterHandler(MessageIds.ListStyle.Id, 0, CssParser.RawHandler);
			RegisterHandler(MessageIds.ListStyleType.Id, 0, CssParser.IdentifierHandler);
			RegisterHandler(MessageIds.ListStylePosition.Id, 0, CssParser.IdentifierHandler);
			RegisterHandler(MessageIds.PageBreakBefore.Id, 0, PageBreakParser.BreakParser);
			RegisterHandler(MessageIds.PageBreakAfter.Id, 0, PageBreakParser.BreakParser);
			RegisterHandler(MessageIds.PageBreakInside.Id, 0, PageBreakParser.InsideParser);
			RegisterHandler(MessageIds.Orphans.Id, 0, IntegerParser.Parser);
			RegisterHandler(MessageIds.Widows.Id, 0, IntegerParser.Parser);
			RegisterHandler(MessageIds.CaptionSide.Id, 0, CaptionSideParser.Parser);
			RegisterHandler(MessageIds.TableLayout.Id, 0, TableLayoutHandler.Handler);
		} // Load

		/// <summary>
		/// Indexer assignment, unlike Hashtable.Add, replaces an existing entry instead of
		/// throwing, so repeated registrations are allowed. Keys are boxed Int32 values, so a
		/// lookup has to use an Int32 key to find them.
		/// </summary>
		private void RegisterHandler(Int32 property, Int32 offset, ParserBase.ParseHandler handler) {
			handlers[property + offset] = handler;
		}

		/// <summary>
		/// The parsed RuleList for each path, filled only by LoadSheet.
		/// </summary>
		private System.Collections.Hashtable sheets;
		private StyleSheetParser sheetParser;
		private Hashtable defaultValues;
		private Hashtable handlers;
		private Reader.Collections.KeywordTable rules;
   
		/// <summary>
		/// Each member is its own bit, from 1 for All up to 1024 for Hovered, so scopes combine
		/// with |. All is only bit 0, not the union of the others, so scope &amp; Embedded is zero
		/// for a scope of All.
		/// </summary>
		[FlagsAttribute]
		public enum ParseScope : int
		{
			All       = 1 << 0,
			Embedded  = 1 << 1,
			External  = 1 << 2,
			Inline    = 1 << 3,
			Computed  = 1 << 4,
			Cascaded  = 1 << 5,
			Specified = 1 << 6,
			Screen    = 1 << 7,
			Parsed    = 1 << 8,
			Printed   = 1 << 9,
			Hovered   = 1 << 10,
		}
	}
}
