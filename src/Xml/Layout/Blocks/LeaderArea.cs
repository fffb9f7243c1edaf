using System;
using App.Core;
using App.Drawing.Document;
using App.Xml.Formatting.PageLayout;
using Reader.Drawing.Colors;
using Reader.Xml.Parsing;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:leader: a line's height (line-height, or 1.2 times the font size) along which a
	/// rule of rule-thickness stands on the baseline, dots stand leader-pattern-width apart
	/// (a third of the font size by the font's metrics), or nothing (space), as long as its
	/// leader-length allows and the line's room.
	/// </summary>
	internal class LeaderArea : AreaNode
	{
		private double length;
		private double height;

		public LeaderArea(FlowNode parent, FoElement element, FormattingState state) : base(parent, element, state)
		{
		}

		/// <summary>
		/// The assemble handler of fo:leader.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new LeaderArea(parent, element, context.State);
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			Open(context, true);
			length = FoFunctions.Length(element, FoObjectNames.LeaderLength, contentWidth);
			if(double.IsNaN(length) || length > contentWidth)
				length = contentWidth;
			height = FoFunctions.Length(element, FoNames.LineHeight, FontSize);
			if(double.IsNaN(height))
				height = FontSize * 1.2;
			else if(element[FoNames.LineHeight] is Core.Xml.NumericAttribute && ((Core.Xml.NumericAttribute)element[FoNames.LineHeight]).Unit == Core.Xml.NumericAttribute.LengthKind.None)
				height *= FontSize;
			if(element[FoObjectNames.LeaderPattern].Type == 4)
				state.Warn("A leader-pattern of use-content is drawn as space.", element);
			return Close(context, height, FormatStatus.Complete, true);
		}

		public override void ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
		{
			base.ProcessAttributes(painter, origin);
			DrawingContext canvas = painter.Area == null ? null : painter.Area.ContentElement;
			int pattern = element[FoObjectNames.LeaderPattern].Type;
			if(canvas == null || pattern != 2 && pattern != 3)
				return;
			DoublePoint start = ContentOrigin(origin);
			// The baseline stands a tenth of the font size of half-leading and its ascent of
			// eight tenths below the top of a line of normal height.
			double baseline = start.Y - (height - FontSize * 1.2) / 2 - FontSize * 0.9;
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
						canvas.Rectangle(new BoundingBox(start.X + x, baseline, start.X + x + dash, baseline + thickness));
				}
				else if(style != 1 && thickness > 0)
					canvas.Rectangle(new BoundingBox(start.X, baseline, start.X + length, baseline + thickness));
			}
			else
			{
				double width = FoFunctions.Length(element, FoObjectNames.LeaderPatternWidth, double.NaN);
				if(double.IsNaN(width) || width <= 0)
					width = FontSize / 3;
				double radius = FontSize / 20;
				for(double x = width / 2; x + radius <= length; x += width)
					canvas.Circle(start.X + x, baseline + radius, radius);
			}
			canvas.PaintPath(PageOptions2.Selectable).Restore();
		}
	}
}
