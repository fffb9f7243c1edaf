using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.Pages.Preview;
using App.Drawing.Document.Surface;
using App.Drawing.FontSettings;
using App.RecentFiles;
using Reader.Drawing;
using Reader.Drawing.Colors;
using Xunit;
using Point = System.Drawing.Point;

namespace App.Tests
{
	/// <summary>
	/// Pages drawn the way loaders draw them, through PageFactory and the page's DrawingContext,
	/// into a DocumentFormatter: shown in the preview, printed, and written as images.
	/// </summary>
	public class PreviewTests
	{
		/// <summary>
		/// An A4 page with a red box at the top left (a link to "target"), a blue stroked line, a
		/// text line and a yellow image; a second page, half as big, with a black disc (a clip
		/// filled), a green square placed from a form, and the named position "target".
		/// </summary>
		internal static DocumentFormatter DrawTwoPages()
		{
			DocumentFormatter document = new DocumentFormatter(new XpsDrawingContext((DrawingHost)null, new Recorder(), new FontTests.FontOptions()), new RenderContext());
			PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));

			object first = pages.BeginPage(null);
			DrawingContext c = pages.ContentElement;
			c.Save().SetFillColor(new RgbColor(1, 0, 0)).AddRectangle(50, 700, 200, 100).PaintPath(PageOptions2.Selectable);
			c.SetStrokeColor(new RgbColor(0, 0, 1)).SetLineWidth(3).MoveTo(50, 650).LineTo(300, 650).CurveTo(350, 600, 400, 700, 450, 650).PaintPath(PageOptions2.Printable).Restore();
			bool found = false;
			IFontFace dejaVu = FontTests.Resolve(document.Resources, "DejaVu Sans", 400, ref found);
			dejaVu.DrawText(50, 500, c, "Preview", 40);
			using (Bitmap bitmap = new Bitmap(4, 4))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(Color.Yellow);
				c.DrawImage(bitmap, new BoundingBox(50, 50, 150, 150));
			}
			pages.Output.Pages.Add(pages.CreateIdElement(new BoundingBox(50, 700, 250, 800), "target"));
			pages.FinishPage(first);

			object second = pages.BeginPage(new BoundingBox(0, 0, 300, 400));
			pages.ContentElement.Save().Circle(150, 200, 50).PaintPath(PageOptions2.Hidden).SetFillColor(new RgbColor(0, 0, 0)).AddRectangle(0, 0, 300, 400).PaintPath(PageOptions2.Selectable).Restore();
			DocumentObject form = document.CreatePage(new BoundingBox(0, 0, 10, 10));
			form.Context.SetFillColor(new RgbColor(0, 0.5, 0)).AddRectangle(0, 0, 10, 10).PaintPath(PageOptions2.Selectable);
			pages.Page.Place(form, new BoundingBox(200, 300, 280, 380), null);
			pages.RegisterPosition("target", new BoundingBox(10, 300, 100, 350));
			pages.FinishPage(second);
			document.Complete();
			return document;
		}

		/// <summary>
		/// The colour the screen shows at a point of the control.
		/// </summary>
		internal static Color ScreenAt(Control control, int x, int y)
		{
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			using (Bitmap pixel = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(pixel))
					g.CopyFromScreen(control.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
				return pixel.GetPixel(0, 0);
			}
		}

		internal static bool IsRed(Color c) { return c.R > 200 && c.G < 60 && c.B < 60; }
		internal static bool IsBlack(Color c) { return c.R < 60 && c.G < 60 && c.B < 60; }

		/// <summary>
		/// Pages drawn into a formatter show in the viewer on screen: at 100 % a page point maps to
		/// a pixel 1:1 from the page's top left; zoom steps, fitting, paging and thumbnails work.
		/// </summary>
		[Fact]
		public void FormattedPagesShowInThePreview()
		{
			using (DocumentFormatter document = DrawTwoPages())
			using (Form form = new Form())
			{
				form.ClientSize = new Size(700, 600);
				PageViewer viewer = new PageViewer();
				viewer.Dock = DockStyle.Fill;
				form.Controls.Add(viewer);
				ArrayList pages = new ArrayList();
				foreach (SurfacePage page in document.Elements)
					pages.Add(page);
				viewer.SetPages(pages);
				form.Show();
				Control first = null;
				foreach (Control view in viewer.Controls)
					if (view is PageViewer.PageView && view.Height == 842)
						first = view;
				Assert.True(IsRed(ScreenAt(first, 150, 842 - 750)));
				Assert.Equal(Color.FromArgb(0, 0, 255), ScreenAt(first, 70, 842 - 650));

				viewer.ZoomIn();
				Assert.Equal(125, viewer.Rotation);
				Assert.Equal(new Size(743, 1052), first.Size);
				viewer.ZoomOut();
				Assert.Equal(100, viewer.Rotation);
				viewer.FitHeight();
				Assert.Equal((viewer.Width - 20) * 100 / 595, viewer.Rotation);
				viewer.FitWidth();
				Assert.Equal(viewer.Height * 100 / 842, viewer.Rotation);
				viewer.Refresh();
				Assert.Equal(1, viewer.CurrentPage);
				viewer.Clear();
				Assert.Equal(0, viewer.CurrentPage);

				Bitmap thumbnail = viewer.GetThumbnail((SurfacePage)pages[0]);
				Assert.Equal(new Size(84, 119), thumbnail.Size);
				Assert.True(IsRed(thumbnail.GetPixel(150 * 14 / 100, 92 * 14 / 100)));
				Assert.True(IsBlack(viewer.GetThumbnail((SurfacePage)pages[1]).GetPixel(150 * 31 / 100, 200 * 31 / 100)));
			}
		}

		/// <summary>
		/// A page clipped to rectangles draws inside them only, also when it is drawn larger than
		/// libgdiplus makes path clips, into a window's clip (the preview zoomed in).
		/// </summary>
		[Fact]
		public void ClippedPageDrawsZoomedIn()
		{
			using (DocumentFormatter document = new DocumentFormatter(new XpsDrawingContext((DrawingHost)null, new Recorder(), new FontTests.FontOptions()), new RenderContext()))
			{
				PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));
				object first = pages.BeginPage(null);
				pages.ContentElement.Save().AddRectangle(0, 0, 595, 842).PaintPath(PageOptions2.Hidden).AddRectangle(100, 100, 200, 200).PaintPath(PageOptions2.Hidden)
					.SetFillColor(new RgbColor(1, 0, 0)).AddRectangle(0, 0, 595, 842).PaintPath(PageOptions2.Selectable).Restore();
				pages.FinishPage(first);
				document.Complete();
				using (Bitmap bitmap = new Bitmap(1800, 2600))
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.SetClip(new Rectangle(0, 0, 1800, 2600));
					((SurfacePage)document.Elements[0]).Draw(g, new AffineTransform(3, 0, 0, -3, 0, 2526), new RenderOptions());
					Assert.True(IsRed(bitmap.GetPixel(450, 2526 - 450)));
					Assert.Equal(0, bitmap.GetPixel(200, 2526 - 200).A);
				}
			}
		}

		/// <summary>
		/// Save writes the pages as one TIFF, a page per document page, at the set resolution.
		/// </summary>
		[Fact]
		public void SavedDocumentIsAMultiPageTiffAtTheResolution()
		{
			string path = Path.GetTempFileName();
			using (DocumentFormatter document = DrawTwoPages())
			{
				document.Resolution = 150;
				document.Save(path);
			}
			string info = PdfOutputTests.Run("tiffinfo", path);
			Assert.True(info.StartsWith("exit 0"), info);
			Assert.Matches("TIFF Directory at offset .*\n(.*\n)*  Image Width: 1239 Image Length: 1754\n(.*\n)*TIFF Directory at offset .*\n(.*\n)*  Image Width: 625 Image Length: 833\n", info);
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(info, "Resolution: 150, 150 pixels/inch").Count);
			Assert.Contains("Page Number: 1-2", info);
		}

		/// <summary>
		/// A page rendered at a resolution and saved as PNG shows the page's drawing where the page
		/// has it, scaled from points to pixels.
		/// </summary>
		[Fact]
		public void PageSavedAsPngShowsThePage()
		{
			string path = Path.GetTempFileName();
			using (DocumentFormatter document = DrawTwoPages())
			using (Bitmap image = ((SurfacePage)document.Elements[1]).RenderBitmap(144))
				image.Save(path, ImageFormat.Png);
			using (Bitmap png = new Bitmap(path))
			{
				Assert.Equal(new Size(600, 800), png.Size);
				Assert.True(IsBlack(png.GetPixel(300, 400)));
				Assert.Equal(Color.FromArgb(255, 255, 255), png.GetPixel(300, 250));
				Assert.Equal(Color.FromArgb(0, 127, 0), png.GetPixel(480, 120));
			}
		}

		/// <summary>
		/// Page images are made above 10 and up to 600 dpi: the dpi is checked before the page.
		/// </summary>
		[Fact]
		public void PageImagesRefuseAResolutionOutsideTheRange()
		{
			string path = Path.GetTempFileName();
			using (global::Conversion.DocumentWriter writer = global::Conversion.DocumentWriter.CreateImagePages())
			{
				Assert.Equal("dpi", Assert.Throws<ArgumentOutOfRangeException>(() => writer.SavePageAsImage(0, path, ImageFormat.Png, 10)).ParamName);
				Assert.Equal("dpi", Assert.Throws<ArgumentOutOfRangeException>(() => writer.SavePageAsImage(0, path, ImageFormat.Png, 601)).ParamName);
				Assert.Equal("pageNr", Assert.Throws<ArgumentOutOfRangeException>(() => writer.SavePageAsImage(0, path, ImageFormat.Png, 600)).ParamName);
			}
		}

		static void Mouse(Control control, string name, int x, int y)
		{
			typeof(Control).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(MouseEventArgs) }, null)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		/// <summary>
		/// The main window shows a formatted document in its preview pane, a thumbnail for each
		/// page; over a link the pointer is the hand, and a click on a link to an ID scrolls the
		/// preview to the top of its named position. The next document takes the pane over.
		/// </summary>
		[Fact]
		public void MainWindowPreviewsADocumentAndFollowsItsLinks()
		{
			MainForm form = new MainForm();
			try
			{
				form.Show();
				Assert.False(form.previewContent.Visible);
				Assert.False(form.printItem.Enabled);
				form.ShowPreview(DrawTwoPages());
				Assert.True(form.previewContent.Visible);
				Assert.True(form.previewItem.Checked);
				Assert.True(form.printItem.Enabled);
				Assert.Equal(2, form.thumbnails.Items.Count);
				PageViewer viewer = form.preview;
				// The pages laid out take no docked scroll bar off its edge
				Assert.Equal(viewer.ClientSize.Width, viewer.VerticalScroll.Right);
				form.thumbnails.Items[1].Selected = true;
				Assert.Equal(1, viewer.CurrentPage);
				form.thumbnails.Items[0].Selected = true;
				Assert.Equal(0, viewer.CurrentPage);

				Control first = null;
				foreach (Control view in viewer.Controls)
					if (view is PageViewer.PageView && view.Height == 842)
						first = view;
				Assert.True(IsRed(ScreenAt(first, 150, 92)));
				Mouse(first, "OnMouseMove", 150, 92);
				Assert.Same(PageViewer.ViewerCursors.Hand, viewer.Cursor);
				Mouse(first, "OnMouseDown", 150, 92);
				Mouse(first, "OnMouseUp", 150, 92);
				Assert.Equal(842 + viewer.Spacing + (400 - 350), viewer.ScrollPosition.Y);
				Assert.Equal(1, viewer.CurrentPage);
				Assert.True(form.thumbnails.Items[1].Selected);
				viewer.Clear();
				Assert.True(form.thumbnails.Items[0].Selected);

				// A second document replaces the first one's pages, laid out in the pane at once
				viewer.ZoomOut();
				viewer.ZoomOut();
				form.ShowPreview(DrawTwoPages());
				ArrayList views = new ArrayList();
				foreach (Control view in viewer.Controls)
					if (view is PageViewer.PageView)
						views.Add(view);
				Assert.Equal(2, views.Count);
				Control shown = (Control)views[0];
				Assert.Equal(new Size(297, 421), shown.Size);
				Assert.Equal((viewer.Width - shown.Width) / 2, shown.Left);

				// A drag ends when the button is released outside the pane
				viewer.Selection = App.Drawing.Document.Pages.Preview.SelectionMode.Dragging;
				Cursor.Position = viewer.PointToScreen(new Point(20, 20));
				Message down = Message.Create(viewer.Handle, 0x0201, IntPtr.Zero, (IntPtr)((20 << 16) | 20));
				viewer.PreFilterMessage(ref down);
				Assert.Same(PageViewer.ViewerCursors.GrabCursor, viewer.Cursor);
				Cursor.Position = viewer.PointToScreen(new Point(-20, -20));
				Message up = Message.Create(viewer.Handle, 0x0202, IntPtr.Zero, IntPtr.Zero);
				viewer.PreFilterMessage(ref up);
				Assert.Same(PageViewer.ViewerCursors.Hand, viewer.Cursor);
			}
			finally
			{
				form.Dispose();
			}
		}

		/// <summary>
		/// File › Print Preview leaves the print document with the controller it had, so that the
		/// next print goes to the printer, and no "Printing" window behind.
		/// </summary>
		[Fact]
		public void PrintPreviewLeavesThePrintDocumentAsItWas()
		{
			MainForm form = new MainForm();
			try
			{
				form.ShowPreview(DrawTwoPages());
				PrintController controller = form.printDocument.PrintController;
				int printed = 0;
				form.printDocument.PrintPage += delegate { printed++; };
				// The dialog is closed once its preview has printed the pages
				form.printDocument.EndPrint += delegate
				{
					foreach (Form open in Application.OpenForms)
						if (open is PrintPreviewDialog)
							open.BeginInvoke(new MethodInvoker(open.Close));
				};
				form.OnPrintPreview(null, EventArgs.Empty);
				Assert.Equal(2, printed);
				Assert.Same(controller, form.printDocument.PrintController);
				foreach (Form open in Application.OpenForms)
					Assert.NotEqual("Printing", open.Text);
			}
			finally
			{
				form.Dispose();
			}
		}

		/// <summary>
		/// File › Print and Print Preview print each preview page on a sheet of its own, scaled to
		/// the paper and centred; the print preview controller keeps the sheets as images.
		/// </summary>
		[Fact]
		public void PrintPreviewShowsTheSamePages()
		{
			MainForm form = new MainForm();
			try
			{
				form.ShowPreview(DrawTwoPages());
				PreviewPrintController controller = new PreviewPrintController();
				form.printDocument.PrintController = controller;
				form.printDocument.Print();
				PreviewPageInfo[] sheets = controller.GetPreviewPageInfo();
				Assert.Equal(2, sheets.Length);
				// An A4 sheet in hundredths of an inch: the A4 page fills it, the smaller page is
				// scaled to the sheet's width and centred
				Assert.Equal(new Size(827, 1169), sheets[0].Image.Size);
				Assert.True(IsRed(((Bitmap)sheets[0].Image).GetPixel(150 * 1169 / 842, 92 * 1169 / 842)));
				Assert.True(IsBlack(((Bitmap)sheets[1].Image).GetPixel(150 * 827 / 300, 200 * 827 / 300 + (1169 - 400 * 827 / 300) / 2)));
				Assert.Equal(Color.FromArgb(255, 255, 255), ((Bitmap)sheets[1].Image).GetPixel(150 * 827 / 300, 50));
			}
			finally
			{
				form.Dispose();
			}
		}
	}
}
