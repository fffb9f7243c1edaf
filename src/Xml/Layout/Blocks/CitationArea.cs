using System;
using System.Collections;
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
			IFontFace face = Font(text[0]);
			if(canvas == null || face == null)
				return;
			ColorValue color = element[FoNames.Color] as ColorValue;
			canvas.SaveState().SetFillColor(color == null ? new RgbColor(0, 0, 0) : new RgbColor(color.R, color.G, color.B, color.A));
			canvas.SetFont(face, FontSize).MoveTo(origin.X, origin.Y - FontSize * 0.9).ShowText(text);
			canvas.RestoreState();
		}

		/// <summary>
		/// The first of the element's font families the document's fonts have, in its weight and
		/// style.
		/// </summary>
		private IFontFace Font(char sample)
		{
			ArrayList families = new ArrayList();
			FontFamilyValue names = element[FoNames.FontFamily] as FontFamilyValue;
			if(names != null)
				foreach(object name in names.Items)
				{
					FontFamily family = FontFamily.Create(name.ToString());
					if(family != null)
						families.Add(family);
				}
			if(families.Count == 0)
				families.Add(FontFamily.Create("serif"));
			IXmlAttribute weight = element[FoNames.FontWeight];
			double number = weight is NumericAttribute ? ((NumericAttribute)weight).Value : weight.Type == 2 ? 700 : 400;
			FontStyle style = element[FoNames.FontStyle].Type >= 2 ? FontStyle.Italic : FontStyle.Normal;
			IFontDescriptor request = new FontInstance((FontFamily[])families.ToArray(typeof(FontFamily)), style, (ushort)number, (float)FontSize);
			bool found = false;
			return state.Document.Resources.ResolveElement(request, sample, false, ref found);
		}
	}
}
