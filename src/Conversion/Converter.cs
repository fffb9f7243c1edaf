using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Xml;
using Core.Xml;
using System.Collections;
using App.Core;
using System.Runtime.InteropServices;
using App.Model;
using Reader.Drawing;
using Core.Legacy;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.Pages;

namespace Conversion
{
	/// <summary>
	/// Xml2PDF Server. This is the main class or server for converting Xml to PDF.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("58ACECDB-D155-495f-94B3-A1B6A4B51BA3")]
	internal sealed class Converter
	{
		/// <summary>
		/// This is private contructor. Class consists Static members only.
		/// </summary>
		private Converter()
		{
		}

		/// <summary>
		/// Returns whatever the security call "c" reports for the parsed key data, cast to string.
		/// </summary>
		private static string GetLicenseInfo(uint[] keyData)
		{
			return (string)Security.Invoke("c", new object[] { keyData });
		}

		/// <summary>
		/// Ruturns key information of server.
		/// </summary>
		public static string GetLicenseStatus()
		{
			// Reports on the key currently loaded, not on any key passed in.
			return GetLicenseInfo(LicenseKeyParser.Parse(Security.CurrentKey));
		}

		/// <summary>
		/// Validate key and all third party assemblies
		/// </summary>
		private static void ValidateLicense(uint[] keyData, Assembly assembly)
		{
			Security.Invoke("a", new object[] { keyData, assembly });
		}

		/// <summary>
		/// Sets server key. Set "void" or empty string for evaluation key.
		/// </summary>
		/// <param name="key"></param>
		public static void LoadLicense(string key)
		{
			// A null or empty key falls back to the default key.
			if (key == null || key.Length == 0)
				key = Security.DefaultKey;

			// Loading and validation run only when the key changes, so calling this again with the
			// current key costs nothing.
			if (!Object.Equals(key, Security.CurrentKey))
			{
				// The instance is discarded; only the side effects of constructing it are wanted.
				new ConversionOptions();

				Security.Load(key);
				// Validation parses the key now held by Security after Load, not the raw argument.
				ValidateLicense(LicenseKeyParser.Parse(Security.CurrentKey), Assembly.GetExecutingAssembly());
			}
		}

		/// <summary>
		/// Maps the numeric source method to a loader mode name. 0 throws; any value outside 0 to 6
		/// gives null, which means load without a named mode. pageCount is not used.
		/// </summary>
		private static string GetAppendMode(int source, int pageCount)
		{
			switch (source)
			{
				case 0:
					throw new ArgumentException("Can't append XSLT source document.");
				case 1:
					return "XSL-FO";
				case 2:
					return "SVG";
				case 4:
					return "Word2003Xml";
				case 5:
					return "Word2007Xml";
				case 6:
					return "Word2007DocX";
				case 3:
					return "XHTML";
				default:
					return null;
			}
		}

		/// <summary>
		/// Appends pdf file to pdf file from specified source document.
		/// </summary>
		/// <param name="source">Specified document source.</param>
		/// <param name="destination">Document destination.</param>
		/// <returns>Rasper execution information.</returns>
		public static ConversionResult Append(Transformer source, DocumentWriter destination)
		{
			// Re-validates the current key before any work, so a key change elsewhere is checked
			// before appending.
			LoadLicense(Security.CurrentKey);

			if (source == null)
				throw new ArgumentNullException("source");
			if (destination == null)
				throw new ArgumentNullException("destination");

			DateTime start = DateTime.Now;
			Exception error = null;
			// Warnings recorded before this call are skipped; the result keeps only messages from
			// this index onward.
			int ind = destination.Renderer.Recorder.Messages.Count;
			// Events stay subscribed for the whole load and are always unsubscribed below, because
			// every exception is caught first.
			destination.SubscribeEvents();
			try
			{
				// GetAppendMode throws for source 0, and that exception is caught below and
				// returned as the result's error.
				string mode = GetAppendMode((int)source.Method, destination.PageCount);
				if (mode == null)
					source.Output = destination.Renderer.Load(source.Source, new PageFactory(destination.Renderer, new BoundingBox(0d, 0d, 600d, 800d)));
				else
					source.Output = destination.Renderer.Load(source.Source, new PageFactory(destination.Renderer, new BoundingBox(0d, 0d, 600d, 800d)), mode);
			}
			catch (TargetInvocationException e)
			{
				// Errors from reflective calls arrive wrapped, so the inner exception is stored.
				error = e.InnerException;
			}
			catch (Exception e)
			{
				error = e;
			}

			destination.UnsubscribeEvents();

			return new ConversionResult(DateTime.Now - start, destination.Renderer.Recorder, ind, error);
		}

		/// <summary>
		/// Same mapping as GetAppendMode: 0 throws and unknown values give null.
		/// </summary>
		private static string GetBackgroundMode(int source)
		{
			switch (source)
			{
				case 0:
					throw new ArgumentException("Can't set XSLT source document as a background.");
				case 1:
					return "XSL-FO";
				case 2:
					return "SVG";
				case 4:
					return "Word2003Xml";
				case 5:
					return "Word2007Xml";
				case 6:
					return "Word2007DocX";
				case 3:
					return "XHTML";
				default:
					return null;
			}
		}

		/// <summary>
		/// Appends pdf files to pdf file from specified range of document's source. Script containing by source could
		/// use seturibackground and setidbackground by specifying backgrounds for document.
		/// </summary>
		/// <param name="destination">Document destination.</param>
		/// <param name="source">Document source and a background.</param>
		/// <param name="fromPage">Index of beginning of specified range of source document.</param>
		/// <param name="toPage">Index of ending of specified range of source document.</param>
		/// <param name="oddEven">True to make an appoint background with respect to the oddness or evenness of page number.</param>
		/// <param name="opacity">Background opacity.</param>
		/// <returns>Rasper execution information.</returns>
		public static ConversionResult AppendPages(Transformer source, DocumentWriter destination, int fromPage, int toPage, bool oddEven, double
						  opacity)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (destination == null)
				throw new ArgumentNullException("destination");
			// Both page indexes are zero-based and must already exist in the destination. fromPage
			// greater than toPage is allowed, and then no page gets a background.
			if (fromPage < 0 || fromPage >= destination.PageCount)
				throw new ArgumentOutOfRangeException("fromPage");
			if (toPage < 0 || toPage >= destination.PageCount)
				throw new ArgumentOutOfRangeException("toPage");

			DateTime start = DateTime.Now;
			Exception error = null;
			int ind = destination.Renderer.Recorder.Messages.Count;
			destination.SubscribeEvents();

			try
			{
				PageRangeRenderer ret = null;
				string mode = GetBackgroundMode((int)source.Method);
				if (mode != null)
					source.Output = destination.Renderer.Load(source.Source, ret = new PageRangeRenderer(destination.Renderer, fromPage, toPage, oddEven, opacity), mode);
				else
					source.Output = destination.Renderer.Load(source.Source, ret = new PageRangeRenderer(destination.Renderer, fromPage, toPage, oddEven, opacity));
				// Runs after Load so that the renderer's pages list is filled; switching on the
				// page count fires its Triggered handlers once.
				ret.EnablePageCount();
				ret.RenderPages();
			}
			catch (TargetInvocationException err)
			{
				error = err.InnerException;
			}
			catch (Exception err)
			{
				error = err;
			}

			destination.UnsubscribeEvents();

			return new ConversionResult(DateTime.Now - start, destination.Renderer.Recorder, ind, error);
		}

		/// <summary>
		/// NOT DOCUMENTED. Uses GDI+ to print pdf document.
		/// </summary>
		/// <param name="gdiPlus">Destination holding the rendered pages.</param>
		/// <param name="printDoc">The name of .NET Framework class that describes printing or
		/// object to print.</param>
		public static void PrintGdiPlus(DocumentWriter gdiPlus, System.Drawing.Printing.PrintDocument printDoc)
		{
			if (gdiPlus == null)
				throw new ArgumentNullException("gdiPlus");
			if (printDoc == null)
				throw new ArgumentNullException("printDoc");
			if(gdiPlus.Format != DestinationFormat.ImagePages)
				throw new InvalidOperationException(string.Format("GDIPlusPrint method can not operate with {0} destinations.", gdiPlus.Format));

			new GdiPlusPrintJob(gdiPlus, printDoc);
		}

		/// <summary>
		/// Collects the pages the source produces and sets them as backgrounds on existing
		/// destination pages instead of appending them.
		/// </summary>
		private class PageRangeRenderer : PageBase
		{
			private ArrayList pages;
			private readonly DocumentModel renderer;
			private readonly int fromPage;
			private readonly int toPage;
			private readonly bool oddEven;
			private readonly double opacity;

			public PageRangeRenderer(DocumentModel renderer, int fromPage, int toPage, bool oddEven, double opacity)
			{
				this.renderer = renderer;
				this.fromPage = fromPage;
				this.toPage = toPage;
				this.oddEven = oddEven;
				this.opacity = opacity;
			}

			/// <summary>
			/// Prints background pages.
			/// </summary>
			public void RenderPages()
			{
				// With oddEven the collected pages repeat in turn: with 2 background pages and
				// range 3..7, pages 3,4,5,6,7 use backgrounds 0,1,0,1,0.
				int pageIndex = 0;
				for (int i = fromPage; i <= toPage; i++)
				{
					renderer.Children[i].SetBackground(pages[pageIndex] as DocumentObject, renderer.Children[i].Bounds, new PageOptions(opacity));

					// Without oddEven, pageIndex stays 0, so every page in the range gets the first
					// collected page.
					if (oddEven)
					{
						pageIndex++;
						if (pageIndex == pages.Count)
							pageIndex = 0;
					}
				}
			}

			public override object BeginPage(BoundingBox pageBounds)
			{
				// The first call creates the list; any later call while oddEven is set clears the
				// previous page state first.
				if (pages == null)
					pages = new ArrayList();
				else
					if (oddEven)
					{
						output = null;
						resourceHolder = null;
						style = new PageOptions(opacity);
						bounds = pageBounds;
						page = null;
					}

				bounds = pageBounds;
				page = renderer.CreatePage(pageBounds);
				style = new PageOptions(opacity);
				transform = new AffineTransform();
				// Every page begun is kept for RenderPages, in the order the loader produces them.
				pages.Add(page);
				return page;
			}

			public override void ResumePage(object state)
			{
				// A null state clears the current page, so page properties report -1 until a page
				// is begun or resumed.
				if (state == null)
				{
					output = null;
					resourceHolder = null;
					style = new PageOptions(opacity);
					page = null;
				}
				else
				{
					page = state as DocumentObject;
					bounds = page.Bounds;
					style = new PageOptions(opacity);
					transform = new AffineTransform();
				}
			}

			public override void FinishPage(object state)
			{

			}
		}

		private class GdiPlusPrintJob
		{
			private DocumentWriter writer;
			private PrintDocument printDocument;
			/// <summary>
			/// Holds the one-based page number to print next; -1 means it is not set until the
			/// first QueryPageSettings.
			/// </summary>
			private int currentPage = -1;

			public GdiPlusPrintJob(DocumentWriter writer, PrintDocument printDocument)
			{
				this.writer = writer;
				this.printDocument = printDocument;

				printDocument.BeginPrint += new PrintEventHandler(OnBeginPrint);
			}

			private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
			{
				// Only the first query sets the start page: FromPage for a SomePages range,
				// otherwise page 1.
				if (currentPage < 0)
				{
					if (e.PageSettings.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages)
						currentPage = e.PageSettings.PrinterSettings.FromPage;
					else
						currentPage = 1;
				}
			}

			private void OnPrintPage(object sender, PrintPageEventArgs e)
			{
				// currentPage is one-based and Children is zero-based.
				App.Drawing.Document.Surface.SurfacePage page = writer.Renderer.Children[currentPage - 1] as App.Drawing.Document.Surface.SurfacePage;
				// Top and bottom are passed swapped so that the page maps onto GDI+ coordinates,
				// where y grows downward.
				AffineTransform pageTransform = AffineTransform.BetweenRects(page.Bounds, new BoundingBox(e.PageBounds.Left, e.PageBounds.Bottom, e.PageBounds.Right, e.PageBounds.Top));

				RenderOptions options = new RenderOptions();
				options.ForPrinting = true;
				page.Draw(e.Graphics, pageTransform, options);

				currentPage++;
				// Printing stops after the last document page or after ToPage for a SomePages
				// range. The handlers are removed so the PrintDocument can be reused.
				if (currentPage > writer.PageCount || e.PageSettings.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.SomePages && currentPage > e.PageSettings.PrinterSettings.ToPage)
				{
					printDocument.BeginPrint -= new PrintEventHandler(OnBeginPrint);
					printDocument.EndPrint -= new PrintEventHandler(OnEndPrint);
					printDocument.PrintPage -= new PrintPageEventHandler(OnPrintPage);

					printDocument.QueryPageSettings -= new QueryPageSettingsEventHandler(OnQueryPageSettings);
				}
				else
					e.HasMorePages = true;
			}

			private void OnEndPrint(object sender, PrintEventArgs e)
			{
				printDocument.BeginPrint -= new PrintEventHandler(OnBeginPrint);
				printDocument.EndPrint -= new PrintEventHandler(OnEndPrint);
				printDocument.PrintPage -= new PrintPageEventHandler(OnPrintPage);

				printDocument.QueryPageSettings -= new QueryPageSettingsEventHandler(OnQueryPageSettings);
			}

			private void OnBeginPrint(object sender, PrintEventArgs e)
			{
				// An empty writer gets no page handlers, but EndPrint is still hooked so that the
				// BeginPrint handler is removed.
				if (writer.PageCount > 0)
				{
					printDocument.PrintPage += new PrintPageEventHandler(OnPrintPage);

					printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(OnQueryPageSettings);
				}
				printDocument.EndPrint += new PrintEventHandler(OnEndPrint);
			}
		}
	}
}
