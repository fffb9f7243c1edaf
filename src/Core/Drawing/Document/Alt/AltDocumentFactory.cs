/*
 * Builds an alternate document for the ".alt" extension. Create makes a drawing context with no
 * host from the recorder and configuration, wraps it in an AltDocument and gives it an AltWriter,
 * so saving that document writes the ALT format.
 */
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.FontSettings;
using Reader.Drawing;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Summary description for AltDocumentFactory.
	/// </summary>
	internal class AltDocumentFactory : ISourceFactory
	{
		public DocumentModel Create (Recorder recorder, ConfigNode config)
		{
			XpsDrawingContext context = new XpsDrawingContext ((DrawingHost) null, recorder, config);
			AltDocument document = new AltDocument (context, new RenderContext ());
			document.SetWriter (new AltWriter (document));
			return document;
		}

		public string[] Extensions
		{
			get {return new string[] { ".alt" };}
		}

		public string Name
		{
			get {return "ALT - Dalronia Xml Document";}
		}

		public void Configure (ConfigNode config, bool option, string value)
		{
		}
	}
}
