using System;

namespace App.Contracts
{
	/// <summary>
	/// One-time set-up of the WordML module: registers its input loaders with the loader
	/// registry. Later calls do nothing, so every WordML open may call it.
	/// </summary>
	internal class Bootstrap
	{
		private static bool initialized;

		public static void Initialize()
		{
			if (initialized)
				return;
			initialized = true;
			// The loaders nFFFF.Invoke("d"), ("i") and ("k") register, until nFFFF itself is in
			// the build.
			App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Contracts.Word2003XmlFormat());
			App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Contracts.WordXmlFormat());
			App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Contracts.WordPackageFormat());
		}
	}
}
