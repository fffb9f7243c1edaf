using System;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Drawing.Colors;
using Reader.Unicode;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks.Inlines;
using Xml.Layout.Formatting;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The fo:leader and fo:page-number-citation in the lines of text. A leader is a
	/// no-break space that takes the room its line leaves (up to its leader-length) and draws
	/// its dots or rule along it; a citation is the number of its ref-id's page when that page
	/// is laid out already, else no-break spaces as wide as two figures, over which CitationTable
	/// draws the number once the document is laid out. A footnote's body puts nothing into the
	/// line.
	/// </summary>
	internal class LineObjects
	{
		private const string Space = "\u00a0";

		/// <summary>
		/// The characters the element puts into its line; null for other elements.
		/// </summary>
		public static string Text(FoElement element, FormattingState state)
		{
			// A footnote's body goes to the foot of the page (FootnoteLayout).
			if(element.Name.Name == "footnote-body")
				return "";
			if(element.Name == FoNames.Leader)
			{
				if(element[FoObjectNames.LeaderPattern].Type == 4)
					state.Warn("A leader-pattern of use-content is drawn as space.", element);
				return Space;
			}
			if(element.Name != FoNames.Elements["page-number-citation"])
				return null;
			MasterReference id = element[FoNames.RefId] as MasterReference;
			bool known = id != null && state.Ids.ContainsKey(id.Key);
			CitationTable.For(state).SetPending(element, !known);
			if(known)
				return state.Ids[id.Key].ToString();
			IFontFace font = element.Style;
			double figures = 2 * Width(font, '0');
			double space = Width(font, Space[0]);
			string text = Space;
			for(double width = space; space > 0 && width < figures; width += space)
				text += Space;
			return text;
		}

		/// <summary>
		/// The advance of the character in the font at size 1; spaces take the font's space, as
		/// in the lines.
		/// </summary>
		public static double Width(IFontFace font, char c)
		{
			return font == null ? 0 : new CharacterBuffer.Glyph(c, font.GetGlyphIndex(char.IsWhiteSpace(c) ? ' ' : c), 0, font, 1).Width(false);
		}

		/// <summary>
		/// Gives a line's leaders the room it leaves: the runs stand one after another from the
		/// indent with their spaces at the optimum, and the leaders grow by the rest of the width
		/// (shared among them), each up to its leader-length.
		/// </summary>
		public static void Fill(ArrayList texts, double width, double indent)
		{
			ArrayList leaders = new ArrayList();
			foreach(Text text in texts)
				if(text.SourceElement.Name == FoNames.Leader)
					leaders.Add(text);
			if(leaders.Count == 0)
				return;
			double x = indent;
			for(int i = 0; i < texts.Count; i++)
			{
				Text text = (Text)texts[i];
				text.AdjustLength(0, null, 0);
				if(i > 0)
					x += ExtentRange.Combine(((Text)texts[i - 1]).Edges.End.Space, text.Edges.Start.Space, false).ToDouble(0);
				x += text.Box.InlineProgressionDimension;
			}
			double left = width - (x - indent);
			foreach(Text leader in leaders)
			{
				double longest = FoFunctions.Length(leader.SourceElement, FoObjectNames.LeaderLength, width);
				double grow = Math.Min(left / leaders.Count, double.IsNaN(longest) ? double.PositiveInfinity : longest - leader.Box.InlineProgressionDimension);
				if(grow > 0)
					leader.Box.End += grow;
			}
			x = indent;
			for(int i = 0; i < texts.Count; i++)
			{
				Text text = (Text)texts[i];
				if(i > 0)
					x += ExtentRange.Combine(((Text)texts[i - 1]).Edges.End.Space, text.Edges.Start.Space, false).ToDouble(0);
				text.Offset = x;
				x += text.Box.InlineProgressionDimension;
			}
		}

		/// <summary>
		/// Draws a leader's dots or rule along its run from the baseline at origin, and hands a
		/// citation's run to CitationTable.
		/// </summary>
		public static void Paint(BackgroundPainter painter, FlowNode node, DoublePoint origin, FormattingState state)
		{
			FoElement element = node.SourceElement;
			if(!(node is Text) || element == null || painter.Area == null || painter.Area.ContentElement == null)
				return;
			if(element.Name == FoNames.Elements["page-number-citation"])
			{
				MasterReference id = element[FoNames.RefId] as MasterReference;
				CitationTable.For(state).Cite(element, id == null ? null : id.Key, painter.Area.Page, origin, node.Box.InlineProgressionDimension);
				return;
			}
			int pattern = element[FoObjectNames.LeaderPattern].Type;
			if(element.Name != FoNames.Leader || pattern != 2 && pattern != 3)
				return;
			DrawingContext canvas = painter.Area.ContentElement;
			double length = node.Box.InlineProgressionDimension;
			double size = element.GetFontSize(12);
			ColorValue color = element[FoNames.Color] as ColorValue;
			canvas.Save().SetFillColor(color == null ? new RgbColor(0, 0, 0) : new RgbColor(color.R, color.G, color.B, color.A));
			if(pattern == 2)
			{
				double thickness = FoFunctions.Length(element, FoObjectNames.RuleThickness, double.NaN);
				int style = element[FoObjectNames.RuleStyle].Type;
				if(style > 4)
					state.Warn("A rule-style other than solid, dotted or dashed is drawn solid.", element);
				if(style == 2 || style == 3)
				{
					// Dots of the rule's thickness, dashes of three times it, as far apart.
					double dash = style == 2 ? thickness : thickness * 3;
					for(double x = 0; x + dash <= length; x += dash * 2)
						canvas.Rectangle(new BoundingBox(origin.X + x, origin.Y, origin.X + x + dash, origin.Y + thickness));
				}
				else if(style != 1 && thickness > 0)
					canvas.Rectangle(new BoundingBox(origin.X, origin.Y, origin.X + length, origin.Y + thickness));
			}
			else
			{
				// The dots stand leader-pattern-width apart, by the font's metrics the width of a
				// full stop and a space.
				double width = FoFunctions.Length(element, FoObjectNames.LeaderPatternWidth, double.NaN);
				if(double.IsNaN(width) || width <= 0)
					width = size * (Width(element.Style, '.') + Width(element.Style, ' '));
				if(width <= 0)
					width = size / 2;
				double radius = size / 20;
				// The dots stand at multiples of their width from the page's edge, so those of
				// lines above each other stand in columns.
				for(double x = Math.Ceiling(origin.X / width) * width - origin.X + width / 2; x + radius <= length; x += width)
					canvas.Circle(origin.X + x, origin.Y + radius, radius);
			}
			canvas.PaintPath(PageOptions2.Selectable).Restore();
		}
	}
}
