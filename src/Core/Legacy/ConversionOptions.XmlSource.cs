/*
 * Builds conversion options from an XML source: it checks the licence, creates each group of
 * output settings, then calls Load with the source.
 */
namespace Core.Legacy
{
	/// <summary>
	/// The constructor that loads from an XML source, which runs the legacy converter's licence
	/// check.
	/// </summary>
	internal partial class ConversionOptions
	{
		public ConversionOptions( App.Core.XmlSource source )
		{
            App.Model.LicenseManager.VerifyLicense();
			page = new App.Drawing.Document.PageSettings();
			fonts = new App.Drawing.Charting.FontConfiguration();
            svg = new App.Rendering.SvgOptions( fonts );
			xhtml = new Conversion.Html.XhtmlOptions( this.Page );
			word = new App.Contracts.WordMlOptions( this );
			mathml = new App.Drawing.Rendering.MathMlSettings();
			fo = new Reader.Xml.Parsing.FoSettings( Page, FontOptions );
			image = new Toolkit.Drawing.Images.ImageOptions();
			// The image options are created first because the PDF settings are built from them.
			pdf = new global::Drawing.Document.Pdf.PdfOutputSettings( image );
			alt = new Core.Drawing.Document.Alt.AltOutputOptions();
            Converter.VerifyLicense();
			// Load runs only after every settings object exists.
			Load( source );
		}
	}
}
