using App.Core;
using App.Drawing.Document.Loaders;
using Reader.Drawing;

namespace App.Drawing.Document.Xps
{
	/// <summary>
	/// Factory registered for the ".xps" extension. Its documents embed their fonts, as subsets.
	/// </summary>
	internal class RenderStage : ISourceFactory
	{
		public DocumentModel Create(Recorder recorder, ConfigNode config)
		{
			return new XpsRenderer(new XpsDrawingContext(null, false, true, true, true, recorder, config), new RenderContext());
		}

		/// <summary>
		/// No settings are read.
		/// </summary>
		public void Configure(ConfigNode config, bool enabled, string path)
		{
		}

		public string Name
		{
			get { return "XPS - XML Paper Specification"; }
		}

		public string[] Extensions
		{
			get { return new string[] {".xps"}; }
		}
	}
}
