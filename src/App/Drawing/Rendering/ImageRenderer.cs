/*
 * Renders a parsed MathML resource as a one-page image and answers font-metric queries so the
 * result can be placed like a glyph. The constructor parses the "mathml" child of the context's
 * resources, formats it with a ChartPainter and registers one page. ReadPageGeometry later sizes
 * that page from the painter and paints into it through a RenderSurface. The metric members read
 * the painter's Extent and Offset or return fixed values.
 */
namespace App.Drawing.Rendering
{
	internal class ImageRenderer:App.Drawing.Document.Image, App.Drawing.Charting.IFontMetrics
	{
		/// <summary>
		/// Formatted once in the constructor and shared by page painting and every metric that
		/// reads Extent or Offset.
		/// </summary>
		private ChartPainter painter;
		public ImageRenderer(App.Core.XmlSource source, App.Drawing.Document.DocumentModel model, Reader.Drawing.XpsDrawingContext context):base(model, source)
		{
			MathMlParser parser=new MathMlParser(source, (object)context.Resources.GetChild("mathml"), model.Recorder);
			// A document that could not be read leaves the parser nothing to lay out.
			if(parser.Contents.Count==0)
				throw MathMlError.Create(source);
			painter=new ChartPainter(parser);
			// Formatting runs before the page is added, so no later page or metric call sees an
			// unformatted painter.
			painter.Format(context);
			App.Drawing.Document.Image.Page firstPage=new App.Drawing.Document.Image.Page(this, 0);
			pages.Add((object)firstPage);
		}
		protected override void ReadPageGeometry(out App.Drawing.Document.DocumentObject documentObject, out App.Core.BoundingBox bounds, out App.Drawing.Document.PageAttributes transform, out App.Drawing.Document.PageOptions options, out App.Drawing.Document.Layout.IVisibilityRule visibility, App.Drawing.Document.Image.Page page)
		{
			// The page box runs from the origin to the painter's width and height, so the page is
			// exactly as large as the formatted content.
			documentObject=Document.CreatePage(new App.Core.BoundingBox(0d, 0d, painter.Width, painter.Height));
			bounds=documentObject.Bounds;
			transform=new App.Drawing.Document.PageAttributes();
			visibility=null;
			options=new App.Drawing.Document.PageOptions();
			// Painting sits between PushState and PopState, so the black colour set next only
			// applies to this page's drawing.
			documentObject.PushState(page);
			documentObject.Context.SetColor((Reader.Drawing.Colors.RgbColor)System.Drawing.Color.Black);
			ImageRenderer.RenderSurface surface=new ImageRenderer.RenderSurface(documentObject, bounds);
			surface.BeginPage(bounds);
			painter.Paint(surface);
			documentObject.PopState(page);
		}
		public double GetWidth(bool display)
		{
			// Width is 1.8 times Extent and depth is half of it, so an Extent of 10 gives a width
			// of 18 and a depth of 5.
			return TotalWidth()*1.8;
		}
		public double GetHeight(bool display)
		{
			// A constant that does not depend on the content.
			return -0.1;
		}
		public double GetDepth(bool display)
		{
			return TotalWidth()/2d;
		}
		public double LeftBearing()
		{
			return 0d;
		}
		public double RightBearing()
		{
			return 0d;
		}
		public App.Drawing.Charting.GlyphBox this[int index]
		{
			get
			{
				return App.Drawing.Charting.GlyphBox.NaNValue;
			}
		}
		public App.Drawing.Charting.FontAnchor ResolveAnchor(App.Core.Axis axis, bool display)
		{
			// The axis argument is ignored; only the display flag picks the anchor.
			if (display)
			{
				return App.Drawing.Charting.FontAnchor.CapHeight;
			}
			return App.Drawing.Charting.FontAnchor.Baseline;
		}
		public App.Drawing.Charting.FontAdjustments GetAnchorPoint(App.Drawing.Charting.FontAnchor anchor, bool display)
		{
			App.Drawing.Charting.FontAdjustments adjustments=new App.Drawing.Charting.FontAdjustments();
			// With an Extent of 10, Value8 is -10 and Value1 is zero, while every other value
			// except Value7 is NaN.
			adjustments.Value7=painter.Offset;
			adjustments.Value8=-painter.Extent;
			adjustments.Value4=double.NaN;
			adjustments.Value1=0d;
			adjustments.Value6=double.NaN;
			adjustments.Value2=double.NaN;
			adjustments.Value5=double.NaN;
			adjustments.Value3=double.NaN;
			return adjustments;
		}
		public double MeasureAnchor(App.Drawing.Charting.FontAnchor anchor, App.Core.Axis axis, bool display)
		{
			return 0d;
		}
		public double MeasureSpan(int start, int end)
		{
			return 0d;
		}
		public double TotalWidth()
		{
			return painter.Extent;
		}
		public double TotalHeight()
		{
			return 0d;
		}
		public double TopOffset()
		{
			return 0d;
		}
		public double BottomOffset()
		{
			return 0d;
		}
		public double LeftOffset()
		{
			return 0d;
		}
		public double RightOffset()
		{
			return 0d;
		}
		public App.Core.BoundingBox Bounds
		{
			get
			{
				return new App.Core.BoundingBox();
			}
		}
		/// <summary>
		/// Lets the painter draw straight onto an existing document page instead of creating its
		/// own.
		/// </summary>
		internal class RenderSurface:App.Drawing.Document.Loaders.PageBase
		{
			private App.Core.BoundingBox surfaceBounds;
			private App.Drawing.Document.DocumentObject targetPage;
			public RenderSurface(App.Drawing.Document.DocumentObject documentObject, App.Core.BoundingBox pageBounds)
			{
				targetPage=documentObject;
				surfaceBounds=pageBounds;
			}
			public override object BeginPage(App.Core.BoundingBox pageBounds)
			{
				// The bounds passed in are ignored; the page and bounds stored by the constructor
				// are used instead.
				page=targetPage;
				bounds=surfaceBounds;
				return null;
			}
			public override void ResumePage(object state)
			{
			}
			public override void FinishPage(object state)
			{
			}
		}
	}
}
