using System;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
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
	/// The inline objects in the lines of text. A graphic is no-break spaces as wide as its area
	/// (GraphicArea), the line as high above its baseline as it, and it is drawn standing on the
	/// baseline; each run of text or graphic in a basic-link links its area. A leader is a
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
			if(IsGraphic(element))
				return Room(element, Graphic(element, state).Box.InlineProgressionDimension);
			if(element.Name != FoNames.Elements["page-number-citation"])
				return null;
			MasterReference id = element[FoNames.RefId] as MasterReference;
			bool known = id != null && state.Ids.ContainsKey(id.Key);
			CitationTable.For(state).SetPending(element, !known);
			if(known)
				return state.Ids[id.Key].ToString();
			return Room(element, 2 * element.FontSize * Width(element.Style, '0'));
		}

		/// <summary>
		/// No-break spaces of the element's font at least as wide as width.
		/// </summary>
		private static string Room(FoElement element, double width)
		{
			double space = element.FontSize * Width(element.Style, Space[0]);
			string text = Space;
			for(double room = space; space > 0 && room < width; room += space)
				text += Space;
			return text;
		}

		/// <summary>
		/// The graphic's area, laid out once for the document.
		/// </summary>
		private static GraphicArea Graphic(FoElement element, FormattingState state)
		{
			Hashtable graphics = state.Cache[typeof(LineObjects)] as Hashtable;
			if(graphics == null)
				state.Cache[typeof(LineObjects)] = graphics = new Hashtable();
			GraphicArea area = graphics[element] as GraphicArea;
			if(area == null)
			{
				graphics[element] = area = new GraphicArea(null, element, state);
				ContentContext context = new ContentContext(state);
				context.Available = double.PositiveInfinity;
				area.Format(context, null);
			}
			return area;
		}

		private static bool IsGraphic(FoElement element)
		{
			return element.Name == FoNames.ExternalGraphic || element.Name == FoNames.InstreamForeignObject;
		}

		/// <summary>
		/// Makes the line as high above its baseline as its graphics, which stand on it.
		/// </summary>
		public static void Raise(ArrayList texts, ref double ascent, FormattingState state)
		{
			foreach(Text text in texts)
				if(IsGraphic(text.SourceElement))
					ascent = Math.Max(ascent, Graphic(text.SourceElement, state).Box.BlockProgressionDimension);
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
		/// Links the area of a run inside a basic-link to the position its internal-destination
		/// names (an element's id) or to the URI of its external-destination.
		/// </summary>
		private static void Link(PageBase page, FoElement element, BoundingBox bounds, FormattingState state)
		{
			FoElement link = element;
			while(link != null && link.Name != FoNames.BasicLink)
				link = link.Parent as FoElement;
			if(link == null || page.Output == null)
				return;
			string id = FoFunctions.Text(link[FoObjectNames.InternalDestination]);
			string uri = FoFunctions.Text(link[FoObjectNames.ExternalDestination]);
			if(id == null && uri == null)
			{
				state.Warn("A basic-link without a destination leads nowhere.", link);
				return;
			}
			if(id != null)
				CitationTable.For(state).Link(((MasterReference)link[FoObjectNames.InternalDestination]).Key, link);
			page.Output.Pages.Add(id != null ? page.CreateIdElement(bounds, id) : page.CreateUriElement(bounds, uri));
		}

		/// <summary>
		/// Draws a graphic on the baseline at origin, links the runs of a basic-link, draws a
		/// leader's dots or rule along its run from the baseline at origin, and hands a
		/// citation's run to CitationTable.
		/// </summary>
		public static void Paint(BackgroundPainter painter, FlowNode node, DoublePoint origin, FormattingState state)
		{
			FoElement element = node.SourceElement;
			if(!(node is Text) || element == null || painter.Area == null || painter.Area.ContentElement == null)
				return;
			BoundingBox bounds = node.Box.GetBounds(origin);
			bounds = new BoundingBox(bounds.X1, origin.Y - node.FontSize * 0.25, bounds.X2, origin.Y + node.FontSize * 0.9);
			if(IsGraphic(element))
			{
				GraphicArea graphic = Graphic(element, state);
				bounds = new BoundingBox(origin.X, origin.Y, origin.X + graphic.Box.InlineProgressionDimension, origin.Y + graphic.Box.BlockProgressionDimension);
				graphic.ProcessAttributes(painter, new DoublePoint(bounds.X1, bounds.Y2));
			}
			Link(painter.Area, element, bounds, state);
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
			double size = element.FontSize;
			ColorValue color = element[FoNames.Color] as ColorValue;
			canvas.Save().SetFillColor(color == null ? new RgbColor(0, 0, 0) : color.Create(state.Resources));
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
