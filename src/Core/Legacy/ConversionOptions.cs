/*
 * Holds ten option groups for page, fonts, input formats, images and outputs, and builds them in a
 * fixed order because several take others in their constructors. All groups are loaded and saved
 * through one shared configuration root. The public constructors create default groups and, for a
 * file or stream, then load them from XML. The copy constructor builds each group from the
 * matching group of another instance. Each group property carries a config tag that matches the
 * key GetChild switches on, and three handler methods answer string conversion and read-only
 * queries for those tags.
 */
namespace Core.Legacy
{
	internal partial class ConversionOptions : App.Core.ConfigNode
	{
		/// <summary>
		/// The ten groups are assigned only in the constructors. Page's setter copies into the
		/// existing object, so groups that were handed page keep seeing its current values.
		/// </summary>
		private App.Drawing.Document.PageSettings page;
		private App.Drawing.Charting.FontConfiguration fonts;
		private App.Rendering.SvgOptions svg;
		private Conversion.Html.XhtmlOptions xhtml;
		private App.Contracts.WordMlOptions word;
		private App.Drawing.Rendering.MathMlSettings mathml;
		private Reader.Xml.Parsing.FoSettings fo;
		private Toolkit.Drawing.Images.ImageOptions image;
		private global::Drawing.Document.Pdf.PdfOutputSettings pdf;
		private Core.Drawing.Document.Alt.AltOutputOptions alt;

		/// <summary>
		/// The license check runs before any group exists. Order matters: fonts must exist before
		/// svg and fo receive it, page before xhtml and fo, and image before pdf. word receives
		/// this object itself while mathml, fo, image, pdf and alt are still null.
		/// </summary>
		public ConversionOptions()
		{
            App.Model.LicenseManager.VerifyLicense();
			page = new App.Drawing.Document.PageSettings();
			fonts = new App.Drawing.Charting.FontConfiguration();
            svg = new App.Rendering.SvgOptions( fonts );
			// this.Page returns the page field just assigned, so xhtml holds the same object that
			// the Page property exposes.
			xhtml = new Conversion.Html.XhtmlOptions( this.Page );
			word = new App.Contracts.WordMlOptions( this );
			mathml = new App.Drawing.Rendering.MathMlSettings();
			fo = new Reader.Xml.Parsing.FoSettings( Page, FontOptions );
			image = new Toolkit.Drawing.Images.ImageOptions();
			pdf = new global::Drawing.Document.Pdf.PdfOutputSettings( image );
			alt = new Core.Drawing.Document.Alt.AltOutputOptions();
		}

		/// <summary>
		/// Builds the same default groups as the parameterless constructor, then overwrites them
		/// from the XML file.
		/// </summary>
		public ConversionOptions( string fileName )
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
			pdf = new global::Drawing.Document.Pdf.PdfOutputSettings( image );
			alt = new Core.Drawing.Document.Alt.AltOutputOptions();

			// The path is resolved to a full path against the current directory, and the using
			// block disposes the source once loading ends.
			using( App.Core.XmlSource configSource = new App.Core.XmlSource.FileConfigSource(new System.IO.FileInfo(fileName).FullName, null ) )
				Load( configSource );
		}

		/// <summary>
		/// Works like the file constructor but reads the XML from an already open stream.
		/// </summary>
		public ConversionOptions( System.IO.Stream stream )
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
			pdf = new global::Drawing.Document.Pdf.PdfOutputSettings( image );
			alt = new Core.Drawing.Document.Alt.AltOutputOptions();
			using( App.Core.XmlSource configSource = new App.Core.XmlSource.DocumentStream( stream, false, null, null ) )
				Load( configSource );
		}

		/// <summary>
		/// Builds every group from the matching group in source, in the same dependency order as
		/// the other constructors, and keeps source in ParentNode.
		/// </summary>
		public ConversionOptions( ConversionOptions source )
		{
			// ParentNode is set to source before any group is built. Each group is copied from
			// source's group rather than shared. The dependent groups take fonts and page from
			// this new object, so the copy's svg and fo use the copy's fonts, not the source's.
			ParentNode = source;
			page = new App.Drawing.Document.PageSettings( source.Page );
			fonts = new App.Drawing.Charting.FontConfiguration( source.FontOptions );
			svg = new App.Rendering.SvgOptions( fonts, source.SvgOptions );
			xhtml = new Conversion.Html.XhtmlOptions( this.Page, source.XhtmlOptions );
			word = new App.Contracts.WordMlOptions( this, source.WordOptions );
			mathml = new App.Drawing.Rendering.MathMlSettings( source.MathmlOptions );
			fo = new Reader.Xml.Parsing.FoSettings( Page, FontOptions, source.FoOptions );
			image = new Toolkit.Drawing.Images.ImageOptions( source.Image );
			pdf = new global::Drawing.Document.Pdf.PdfOutputSettings( image, source.PdfOptions );
			alt = new Core.Drawing.Document.Alt.AltOutputOptions( source.Alt );
		}

		/// <summary>
		/// Each group's ConfigTag name is the same key GetChild returns that group for, and the
		/// same Property named in the handler attributes below. Keep these identical when renaming.
		/// </summary>
		[System.ComponentModel.Category("General Options")]
		[App.Core.ConfigurableObject.DisplayNameAttribute("Page Options")]
		[System.ComponentModel.Description("Default page options")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "page" )]
		[System.ComponentModel.RefreshPropertiesAttribute( System.ComponentModel.RefreshProperties.All )]
		public App.Drawing.Document.PageSettings Page
		{
			get { return page; }
			// Copies value's settings into the existing page object instead of replacing the
			// reference, so xhtml and fo still hold the live object. Page is the only group with a
			// setter.
			set { page.CopyFrom( value ); }
		}
		/// <summary>
		/// svg and fo were built with this same object, so font settings changed through it reach
		/// them as well.
		/// </summary>
		[System.ComponentModel.Category("General Options")]
		[App.Core.ConfigurableObject.DisplayNameAttribute("Fonts Options")]
		[System.ComponentModel.Description("Fonts options")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "font" )]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public App.Drawing.Charting.FontConfiguration FontOptions
		{
			get { return fonts; }
		}

		/// <summary>
		/// The input-format groups are get-only, like the others, and expand in a property grid
		/// through ExpandableObjectConverter.
		/// </summary>
		[System.ComponentModel.Category("Input Formats")]
		[System.ComponentModel.Description("SVG options")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "svg" )]
		[App.Core.ConfigurableObject.DisplayNameAttribute("SVG Options")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public App.Rendering.SvgOptions SvgOptions
		{
			get { return svg; }
		}

		[System.ComponentModel.Category("Input Formats")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "xhtml" )]
		[System.ComponentModel.Description("XHTML options")]
		[App.Core.ConfigurableObject.DisplayNameAttribute("XHTML Options")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public Conversion.Html.XhtmlOptions XhtmlOptions
		{
			get { return xhtml; }
		}

		[System.ComponentModel.Category("Input Formats")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "word" )]
		[System.ComponentModel.Description("WordML options")]
		[App.Core.ConfigurableObject.DisplayNameAttribute("WordML Options")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public App.Contracts.WordMlOptions WordOptions
		{
			get { return word; }
		}

		[System.ComponentModel.Category("Input Formats")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "mathml" )]
		[System.ComponentModel.Description("MathML options")]
		[App.Core.ConfigurableObject.DisplayNameAttribute("MathML Options")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public App.Drawing.Rendering.MathMlSettings MathmlOptions
		{
			get { return mathml; }
		}
		[System.ComponentModel.Category("Input Formats")]
		[System.ComponentModel.Description("XSL-FO options")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "fo" )]
		[App.Core.ConfigurableObject.DisplayNameAttribute("XSL-FO Options")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public Reader.Xml.Parsing.FoSettings FoOptions
		{
			get { return fo; }
		}

		/// <summary>
		/// pdf was built around this object, so image settings changed here are the ones pdf holds.
		/// </summary>
		[System.ComponentModel.Category("General Options")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "image" )]
		[System.ComponentModel.Description("Image processing options")]
		[App.Core.ConfigurableObject.DisplayNameAttribute("Image Processing")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public Toolkit.Drawing.Images.ImageOptions Image
		{
			get { return image; }
		}

		[System.ComponentModel.Category("Optput Formats")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "pdf-output" )]
		[System.ComponentModel.Description("PDF output options")]
		[App.Core.ConfigurableObject.DisplayNameAttribute("PDF Options")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public global::Drawing.Document.Pdf.PdfOutputSettings PdfOptions
		{
			get { return pdf; }
		}

		/// <summary>
		/// Browsable(false) hides this group from property grids. It is still loaded, saved and
		/// returned by GetChild like the others.
		/// </summary>
		[System.ComponentModel.Category("Optput Formats")]
		[App.Core.ConfigurableObject.ConfigTagAttribute( Name = "alt-output" )]
		[System.ComponentModel.Description("Alt output options")]
		[System.ComponentModel.Browsable(false)]
		[App.Core.ConfigurableObject.DisplayNameAttribute("Alt Options")]
		[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public Core.Drawing.Document.Alt.AltOutputOptions Alt
		{
			get { return alt; }
		}

		/// <summary>
		/// Returns the group for a config tag name. The default case comes first but only breaks,
		/// so any other name, null included, falls through to return null.
		/// </summary>
		public override App.Core.ConfigNode GetChild( string name )
		{
			switch( name )
			{
				default: break;
				case "page": return page;
				case "font": return fonts;
				case "image": return image;
				case "svg": return svg;
				case "fo": return fo;
				case "pdf-output": return pdf;
				case "alt-output": return alt;
				case "word": return word;
				case "xhtml": return xhtml;
				case "mathml": return mathml;
			}
			return null;
		}

		/// <summary>
		/// Hands the same root element to each group in turn, in an order that differs from
		/// construction order. What each group reads from that element is up to its own Load.
		/// </summary>
		protected override void Load( App.Core.ConfigNode.ConfigElement element )
		{
			App.Core.ConfigNode.Load( page, element );
			App.Core.ConfigNode.Load( fonts, element );
			App.Core.ConfigNode.Load( image, element );
			App.Core.ConfigNode.Load( svg, element );
			App.Core.ConfigNode.Load( fo, element );
			App.Core.ConfigNode.Load( pdf, element );
			App.Core.ConfigNode.Load( alt, element );
			App.Core.ConfigNode.Load( word, element );
			App.Core.ConfigNode.Load( xhtml, element );
			App.Core.ConfigNode.Load( mathml, element );
		}

		/// <summary>
		/// Every group writes into the same root element, which ConfigNode.Save then writes out as
		/// a single config element.
		/// </summary>
		protected override void Save( App.Core.ConfigNode.ConfigElement element )
		{
			App.Core.ConfigNode.Save( page, element );
			App.Core.ConfigNode.Save( fonts, element );
			App.Core.ConfigNode.Save( image, element );
			App.Core.ConfigNode.Save( svg, element );
			App.Core.ConfigNode.Save( fo, element );
			App.Core.ConfigNode.Save( pdf, element );
			App.Core.ConfigNode.Save( alt, element );
			App.Core.ConfigNode.Save( word, element );
			App.Core.ConfigNode.Save( xhtml, element );
			App.Core.ConfigNode.Save( mathml, element );
		}

		/// <summary>
		/// Bound to nine groups, all except page. For a string source type it sets result to true
		/// and returns true. For any other type both the result and the return value are false.
		/// </summary>
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "pdf-output", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "svg", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "fo", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "word", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "xhtml", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "mathml", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "image", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "font", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "alt-output", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom )]

		private bool CanConvertFrom( System.ComponentModel.PropertyDescriptor descriptor, System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType, out bool result )
		{
			if( sourceType == typeof(string) )
			{
				result = true;
				return true;
			}
			result = false;
			return false;
		}

		/// <summary>
		/// Bound to the same nine groups. Converting to string gives an empty string and returns
		/// true. Any other destination type gives null and false. The value and culture arguments
		/// are not read.
		/// </summary>
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "pdf-output", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "svg", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "fo", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "word", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "xhtml", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "mathml", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "image", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "font", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "alt-output", Support = App.Core.ConfigurableObject.ConfigSupportKind.ConvertTo )]

		private bool ConvertTo( System.ComponentModel.PropertyDescriptor descriptor, System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType, out object result )
		{
			if( destinationType == typeof(string) )
			{
				result = string.Empty;
				return true;
			}
			result = null;
			return false;
		}

		/// <summary>
		/// Bound to all ten groups, page included. Every call sets result to false and returns
		/// true, so each group is answered as not read-only.
		/// </summary>
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "page", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "svg", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "fo", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "word", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "xhtml", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "mathml", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "image", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "font", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "alt-output", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]
		[App.Core.ConfigurableObject.ConfigHandlerAttribute( Property = "pdf-output", Access = App.Core.ConfigurableObject.AccessMode.IsReadOnly )]

		private bool IsReadOnly( System.ComponentModel.PropertyDescriptor descriptor, out bool result )
		{
			result = false;
			return true;
		}
	}
}
