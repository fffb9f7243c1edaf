using System;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Drawing.Colors;
using Reader.Xml.Parsing;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:page-number-citation: a line's height in which the number of the page its ref-id's
	/// element stands on is drawn from the start, in the element's font and colour, once the
	/// document is laid out (CitationTable).
	/// </summary>
	internal class CitationArea : AreaNode
	{
		public CitationArea(FlowNode parent, FoElement element, FormattingState state) : base(parent, element, state)
		{
		}

		/// <summary>
		/// The assemble handler of fo:page-number-citation.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new CitationArea(parent, element, context.State);
		}

		public QualifiedName ReferenceId
		{
			get { return FoFunctions.Text(element[FoNames.RefId]) == null ? null : ((MasterReference)element[FoNames.RefId]).Key; }
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			Open(context, true);
			return Close(context, FontSize * 1.2, FormatStatus.Complete, true);
		}

		public override void ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
		{
			base.ProcessAttributes(painter, origin);
			if(painter.Area != null && painter.Area.Page != null)
				CitationTable.For(state).Cite(this, painter.Area.Page, ContentOrigin(origin));
		}

		/// <summary>
		/// Draws the number on its baseline, nine tenths of the font size below the top.
		/// </summary>
		public void Draw(DrawingContext canvas, DoublePoint origin, string text)
		{
			IFontFace face = element.Style;
			if(canvas == null || face == null)
				return;
			ColorValue color = element[FoNames.Color] as ColorValue;
			canvas.SaveState().SetFillColor(color == null ? new RgbColor(0, 0, 0) : new RgbColor(color.R, color.G, color.B, color.A));
			canvas.SetFont(face, FontSize).MoveTo(origin.X, origin.Y - FontSize * 0.9).ShowText(text);
			canvas.RestoreState();
		}
	}
}
