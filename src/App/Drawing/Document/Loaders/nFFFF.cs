/// <summary>
/// Runs one setup step chosen by a one-letter key: "a" loads the license through LicenseManager,
/// and each of the other listed keys adds one format handler to the shared ImageLoaderRegistry
/// instance.
/// </summary>
internal class nFFFF
{
	/// <summary>
	/// Every path returns null, so the caller gets only the side effect of the chosen step.
	/// </summary>
	public static object Invoke(string s)
	{
		// A key that matches no case, null included, reaches the final return and changes nothing.
		switch (s)
		{
			case "a":
				App.Model.LicenseManager.LoadLicense();
				return null;
			case "b":
				// Each call builds a new handler object before handing it to the registry.
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Reader.Xml.Parsing.XmlFormatHandler());
				return null;
			case "c":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Rendering.RenderingFormatHandler());
				return null;
			case "d":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Contracts.Word2003XmlFormat());
				return null;
			case "e":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Markup.MarkupFormatHandler());
				return null;
			case "f":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Drawing.Rendering.MathMlHandler());
				return null;
			case "g":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Drawing.Document.Loaders.ZImageHandler());
				return null;
			case "h":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Drawing.Document.Loaders.Images.EpsLoader());
				return null;
			case "i":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Contracts.WordXmlFormat());
				return null;
			case "k":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Contracts.WordPackageFormat());
				return null;
			case "l":
				App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Drawing.Document.Vml.VmlFormatHandler());
				return null;
		}
		return null;
	}
}
