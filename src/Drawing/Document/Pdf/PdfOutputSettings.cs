/*
 * Holds the PDF export options (fonts, images, document info, security rights, output, and a
 * conformance level with its output condition and ICC profile), reads them from and writes them to
 * a "pdf-output" configuration section, and exposes them as attributed properties for a property
 * grid. Load and Save map each configuration attribute to a backing field. The property setters
 * keep related flags consistent and check conformance choices against this instance's own
 * conformance catalog. The ConfigMethodAttribute methods answer grid queries about which rows are
 * shown and which output conditions are offered, reading the same fields, so changing one flag
 * changes what the grid shows. ClampResolution, IsJpegImage and the bitmap policy methods serve
 * image output, using the supplied ImageOptions.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using App.Core;
using static App.Core.ConfigurableObject;
using Toolkit.Drawing.Images;
using DisplayNameAttribute = App.Core.ConfigurableObject.DisplayNameAttribute;

namespace Drawing.Document.Pdf {
  internal class  PdfOutputSettings : ConfigNode {

    /// <summary>
    /// Output-condition names are looked up in this catalog's Conditions table, and its Groups
    /// supply the list of conditions the grid offers.
    /// </summary>
    ConformanceCatalog catalog;

    /// <summary>
    /// Supplies the downsampling switch and the maximum resolution that ClampResolution reads.
    /// </summary>
    ImageOptions imageOptions;

    public PdfOutputSettings(ImageOptions  imageOptions) {
      this.imageOptions = imageOptions;
      // Cloning gives each instance its own catalog object instead of sharing
      // ConformanceCatalog.Default.
      this.catalog = ConformanceCatalog.Default.Clone();
    }

    /// <summary>
    /// Same as the first constructor, but also links this node to a parent settings node.
    /// </summary>
    public PdfOutputSettings(ImageOptions  imageOptions, PdfOutputSettings  parent) {
      this.imageOptions = imageOptions;
      this.ParentNode = parent;
      this.catalog = ConformanceCatalog.Default.Clone();
    }

    /// <summary>
    /// These settings have no named child nodes, so every name yields null.
    /// </summary>
    public override ConfigNode  GetChild(string name) {
      return null;
    }

    /// <summary>
    /// A value is read only when its section exists and its attribute is non-empty. A value that
    /// fails to parse is swallowed, and the field keeps what it had. Fields are assigned directly,
    /// so the setter rules do not run here. The two embed flags are not tied together. The level,
    /// output condition and profile are stored without CheckConformance, without a catalog lookup
    /// and without the ICC check.
    /// </summary>
    protected override void Load(ConfigElement element) {

      ConfigElement  pdfOutput = element.GetSection("pdf-output", false);

      if (pdfOutput != null) {

        ConfigElement  section = pdfOutput.GetElement("fonts", false);

        if (section != null) {

          string text = section["type1"];

          if (text != null && text.Length > 0) {
            try {
              useType1Fonts = BoolConverter.Parse(text);
            } catch {
            }
          }

          text = section["type1-only"];

          if (text != null && text.Length > 0) {
            try {
              useOnlyType1Fonts = BoolConverter.Parse(text);
            } catch {
            }
          }

          text = section["subsets"];

          if (text != null && text.Length > 0) {
            try {
              makeSubsets = BoolConverter.Parse(text);
            } catch {
            }
          }

          text = section["embed"];

          if (text != null && text.Length > 0) {
            try {
              embedSystemFonts = BoolConverter.Parse(text);
            } catch {
            }
          }

          text = section["embed-always"];

          if (text != null && text.Length > 0) {
            try {
              embedSystemFontsAlways = BoolConverter.Parse(text);
            } catch {
            }
          }
        }

        section = pdfOutput.GetElement("conformance", false);

        if (section != null) {

          string  text = section["level"];

          if (text != null && text.Length > 0) {
            try {
              // The level text becomes the PageLayout2 value that PdfConformance also holds.
              conformance = ConformanceLevelConverter.Parse(text);
            } catch {
            }
          }

          text = section["output-condition"];

          if (text != null && text.Length > 0) {
            try {
              // Stored as given, even a name that is not a catalog key; Description, RegistryName,
              // Identifier and ColorSpace then return an empty string for it.
              outputCondition = text;
            } catch {
            }
          }

          text = section["output-profile"];

          if (text != null && text.Length > 0) {
            try {
              outputProfile = text;
            } catch {
            }
          }
        }

        section = pdfOutput.GetElement("images", false);

        if (section != null) {

          string  text = section["ignore-opacity"];

          if (text != null && text.Length > 0) {
            try {
              ignoreImageOpacity = BoolConverter.Parse(text);
            } catch {
            }
          }

        }

        section = pdfOutput.GetElement("info", false);

        if (section != null) {

          string  text = section["title"];

          if (text != null && text.Length > 0) {
            // Title and author are not parsed, so any non-empty text is taken as is.
            title = text;
          }

          text = section["author"];

          if (text != null && text.Length > 0) {
            author = text;
          }
        }

        section = pdfOutput.GetElement("security", false);

        if (section != null) {

          string  text = section["print"];

          if (text != null && text.Length > 0) {
            try {
              printEnabled = BoolConverter.Parse(text);
            } catch {
            }
          }

          text = section["copy"];

          if (text != null && text.Length > 0) {
            try {
              copyEnabled = BoolConverter.Parse(text);
            } catch {
            }
          }

          text = section["edit"];

          if (text != null && text.Length > 0) {
            try {
              editEnabled = BoolConverter.Parse(text);
            } catch {
            }
          }
        }

        section = pdfOutput.GetElement("output", false);

        if (section != null) {

          string  text = section["compress"];

          if (text != null && text.Length > 0) {
            try {
              compressStreams = BoolConverter.Parse(text);
            } catch {
            }
          }

          text = section["open-after-save"];

          if (text != null && text.Length > 0) {
            try {
              openAfterSave = BoolConverter.Parse(text);
            } catch {
            }
          }
        }
      }
    }

    /// <summary>
    /// Every boolean option is written each time, while title, author and the conformance block are
    /// written only when they hold a value. On reload, Load's empty-text checks leave those fields
    /// at their previous values.
    /// </summary>
    protected override void Save(ConfigElement element) {

      element.GetSection("pdf-output").GetElement("fonts").GetAttribute("type1").Value = BoolConverter.ToString(useType1Fonts);
      element.GetSection("pdf-output").GetElement("fonts").GetAttribute("type1-only").Value = BoolConverter.ToString(useOnlyType1Fonts);
      element.GetSection("pdf-output").GetElement("fonts").GetAttribute("subsets").Value = BoolConverter.ToString(makeSubsets);
      element.GetSection("pdf-output").GetElement("fonts").GetAttribute("embed").Value = BoolConverter.ToString(embedSystemFonts);
      element.GetSection("pdf-output").GetElement("fonts").GetAttribute("embed-always").Value = BoolConverter.ToString(embedSystemFontsAlways);

      element.GetSection("pdf-output").GetElement("images").GetAttribute("ignore-opacity").Value = BoolConverter.ToString(ignoreImageOpacity);

      element.GetSection("pdf-output").GetElement("security").GetAttribute("print").Value = BoolConverter.ToString(printEnabled);
      element.GetSection("pdf-output").GetElement("security").GetAttribute("copy").Value = BoolConverter.ToString(copyEnabled);
      element.GetSection("pdf-output").GetElement("security").GetAttribute("edit").Value = BoolConverter.ToString(editEnabled);

      element.GetSection("pdf-output").GetElement("output").GetAttribute("compress").Value = BoolConverter.ToString(compressStreams);
      element.GetSection("pdf-output").GetElement("output").GetAttribute("open-after-save").Value = BoolConverter.ToString(openAfterSave);

      // An empty title or author is not written, as with the conformance strings below.
      if (title != null && title.Length > 0) {

        element.GetSection("pdf-output").GetElement("info").GetAttribute("title").Value = title;
      }

      if (author != null && author.Length > 0) {

        element.GetSection("pdf-output").GetElement("info").GetAttribute("author").Value = author;
      }

      // At the default level nothing under conformance is written, so any output condition or
      // profile held in memory is not saved either.
      if (conformance != PageLayout2.Default) {

        element.GetSection("pdf-output").GetElement("conformance").GetAttribute("level").Value = ConformanceLevelConverter.ToString(conformance);

        // "(custom)" marks "no catalog condition" in memory and is never saved; on reload the
        // field keeps its initial "(custom)".
        if (outputCondition != null && outputCondition.Length > 0 && outputCondition != "(custom)") {

          element.GetSection("pdf-output").GetElement("conformance").GetAttribute("output-condition").Value =  outputCondition;
        }

        if (outputProfile != null && outputProfile.Length > 0) {

          element.GetSection("pdf-output").GetElement("conformance").GetAttribute("output-profile").Value = outputProfile;
        }
      }
    }

    /// <summary>
    /// A string source gets true with result false; every other source type gets false with result
    /// true.
    /// </summary>
    [ConfigMethodAttribute(Property="fonts", Support=ConfigSupportKind.CanConvertFrom)]
    bool CanConvertFonts(PropertyDescriptor descriptor, ITypeDescriptorContext context, Type sourceType, out bool result) {

      if (sourceType == typeof(string)) {
        result = false;
        return true;
      }

      result = true;
      return false;
    }

    /// <summary>
    /// Group header for the font rows in the grid; it carries no value, so the getter yields an
    /// empty string and the setter discards its input.
    /// </summary>
    [ConfigPropertyAttribute(Path="fonts", IsGroup=true)]
    [Description("PDF font-related options")]
    [Category("PDF Output Options")]
    [DisplayNameAttribute("Fonts Options")]
    string Fonts {
      get {
        return string.Empty;
      }
      set {
      }
    }

    /// <summary>
    /// Group header for the image rows, with the same empty getter and ignoring setter as Fonts.
    /// </summary>
    [ConfigPropertyAttribute(Path="images", IsGroup=true)]
    [Category("PDF Output Options")]
    [DisplayNameAttribute("Images Options")]
    [Description ("PDF image-related options")]
    string Images {
      get {
        return string.Empty;
      }
      set {
      }
    }

    bool useType1Fonts = true;

    [Category("PDF Output Options")]
    [Description("Allows to use PDF Type1 fonts")]
    [RefreshProperties(RefreshProperties.All)]
    [ConfigPropertyAttribute(Path="fonts.type1", ParentPath="fonts", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Use Type1 Fonts")]
    public bool UseType1Fonts {
      get {
        return useType1Fonts;
      }

      set {
        useType1Fonts = value;
      }
    }

    bool  useOnlyType1Fonts;

    [Category("PDF Output Options")]
    [RefreshProperties(RefreshProperties.All)]
    [ConfigPropertyAttribute(Path="fonts.type1-only", ParentPath="fonts", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Use Only Type1 Fonts")]
    [Description("Allows to use only PDF Type1 fonts")]
    public bool UseOnlyType1Fonts {
      get {
        // Reads true only while Type1 fonts are also enabled. With useType1Fonts false and
        // useOnlyType1Fonts true, this returns false, yet the stored flag is kept and shows again
        // once Type1 is re-enabled.
        return useOnlyType1Fonts&&useType1Fonts;
      }

      set {
        useOnlyType1Fonts = value;
      }
    }

    bool makeSubsets = true;

    [Description("Make subsets for system fonts")]
    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="fonts.subsets", ParentPath="fonts", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Make Subsets")]
    public bool MakeSubsets {
      get {
        return makeSubsets;
      }

      set {
        makeSubsets = value;
      }
    }

    bool embedSystemFonts = true;

    [RefreshProperties(RefreshProperties.All)]
    [Description("All used system fonts should be embedded")]
    [ConfigPropertyAttribute(Path="fonts.embed", ParentPath="fonts", Type=ConfigValueKind.Boolean)]
    [Category("PDF Output Options")]
    [DisplayNameAttribute("Embed System Fonts")]
    public bool EmbedSystemFonts {
      get {
        return embedSystemFonts;
      }

      set {
        // The assignment sits inside the test, so turning embedding off also clears embed-always;
        // through the setters, embed-always never stays on while embedding is off.
        if (!(embedSystemFonts = value)) {
          embedSystemFontsAlways = false;
        }
      }
    }

    bool embedSystemFontsAlways = true;

    [Description("All used system fonts must be embedded")]
    [DisplayNameAttribute("Embed System Fonts Always")]
    [ConfigPropertyAttribute(Path="fonts.embed-always", ParentPath="fonts", Type=ConfigValueKind.Boolean)]
    [Category("PDF Output Options")]
    [RefreshProperties(RefreshProperties.All)]
    public bool EmbedSystemFontsAlways {
      get {
        return embedSystemFontsAlways;
      }

      set {
        // Mirror of EmbedSystemFonts: turning embed-always on also turns embedding on, while
        // turning it off leaves embedding unchanged.
        if (embedSystemFontsAlways = value) {
          embedSystemFonts = true;
        }
      }
    }

    [ConfigPropertyAttribute(Path="image.ignore-opacity", ParentPath="images", Type=ConfigValueKind.Boolean)]
    [Category("PDF Output Options")]
    [DisplayNameAttribute("Ignore Image Opacity")]
    [Description("Ignores opacity in images.")]
    public bool IgnoreImageOpacity {
      get {
        return ignoreImageOpacity;
      }

      set {
        ignoreImageOpacity = value;
      }
    }

    bool ignoreImageOpacity;

    string  title;

    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="info.title", Type=ConfigValueKind.String)]
    [DisplayNameAttribute("Title")]
    [Description("The title in the PDF document information; when empty, the document's own title.")]
    public string Title {
      get {
        return title;
      }

      set {
        title = value;
      }
    }

    string  author;

    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="info.author", Type=ConfigValueKind.String)]
    [DisplayNameAttribute("Author")]
    [Description("The author in the PDF document information.")]
    public string Author {
      get {
        return author;
      }

      set {
        author = value;
      }
    }

    bool compressStreams = true;

    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="output.compress", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Compress Streams")]
    [Description("Flate-compresses the streams of the PDF output.")]
    public bool CompressStreams {
      get {
        return compressStreams;
      }

      set {
        compressStreams = value;
      }
    }

    bool printEnabled = true;

    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="security.print", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Allow Printing")]
    [Description("Allows to print the PDF output; when off, the file is encrypted without that right.")]
    public bool PrintEnabled {
      get {
        return printEnabled;
      }

      set {
        printEnabled = value;
      }
    }

    bool copyEnabled = true;

    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="security.copy", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Allow Copying")]
    [Description("Allows to copy text and graphics from the PDF output; when off, the file is encrypted without that right.")]
    public bool CopyEnabled {
      get {
        return copyEnabled;
      }

      set {
        copyEnabled = value;
      }
    }

    bool editEnabled = true;

    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="security.edit", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Allow Editing")]
    [Description("Allows to change, annotate, fill in and assemble the PDF output; when off, the file is encrypted without these rights.")]
    public bool EditEnabled {
      get {
        return editEnabled;
      }

      set {
        editEnabled = value;
      }
    }

    bool openAfterSave;

    [Category("PDF Output Options")]
    [ConfigPropertyAttribute(Path="output.open-after-save", Type=ConfigValueKind.Boolean)]
    [DisplayNameAttribute("Open After Save")]
    [Description("Opens the saved file with the system's handler for it.")]
    public bool OpenAfterSave {
      get {
        return openAfterSave;
      }

      set {
        openAfterSave = value;
      }
    }

    /// <summary>
    /// PageLayout2.Default stands for no conformance level; at that value the condition and profile
    /// rows are hidden and not saved.
    /// </summary>
    PageLayout2 conformance;

    [EnumValueAttribute("(default)", PageLayout2.Default, 0)]
    [EnumEditorAttribute(true)]
    [RefreshProperties(RefreshProperties.All)]
    [Description("The conformance level of the PDF output.")]
    [EnumValueAttribute("PDF/X-1a:2003", PageLayout2.Continuous, 1)]
    [EnumValueAttribute("PDF/X-3:2003", PageLayout2.Facing, 2)]
    [EnumValueAttribute("PDF/A-1a", PageLayout2.Spread, 3)]
    [EnumValueAttribute("PDF/A-1b", PageLayout2.Thumbnails, 4)]
    [Category("Conformance")]
    [ConfigPropertyAttribute(Path="conformance", IsGroup=true, Type=ConfigValueKind.Enum)]
    [DisplayNameAttribute("PDF Conformance Level")]
    public PageLayout2  PdfConformance {
      get {
        return conformance;
      }
      set {
        // CheckConformance runs before the assignment, so if it throws, the level stays as it was.
        // After a change the output condition returns to "(custom)", because the conditions
        // offered by GetStandardValues depend on the level. The profile path is left untouched.
        CheckConformance();
        this.conformance = value;
        outputCondition = "(custom)";
      }
    }

    static void CheckConformance() {
      // Hands the check to Security.Invoke by name with an empty argument array; the outcome is
      // decided there.
      Security.Invoke("CheckConformance", new object[0]);
    }

    static void ConformanceAvailable() { }

    static void ConformanceUnavailable() {
      throw new Exception("PDF Conformance is not available in light version.");
    }

    /// <summary>
    /// Null, empty and this marker all count as no catalog condition in the getters and grid checks
    /// below.
    /// </summary>
    string outputCondition = "(custom)";

    [Category("Conformance")]
    [ConfigPropertyAttribute(Path="conformance.output-condition", ParentPath="conformance", IsGroup=true, Type=ConfigValueKind.Enum)]
    [Description("Output condition which should be used for a given PDF conformance level.")]
    [DisplayNameAttribute("Output Condition")]
    public string  OutputCondition {
      get {

        return outputCondition;
      }

      set {

        // Null, empty and the bare word "custom" are normalised to the marker, so setting "custom"
        // stores "(custom)".
        if (value == null || value.Length == 0 || value == "custom") {
          value = "(custom)";
        }

        // Any other name must be a key of the catalog's Conditions. Otherwise an ArgumentException
        // is thrown, and both the condition and the profile keep their values.
        if (value != "(custom)" && ! catalog.Conditions.ContainsKey(value)) {
          throw new ArgumentException("Unknown output condition.");
        }

        outputCondition = value;
        // A new condition clears the profile, since the profile was checked against the previous
        // condition's color space.
        outputProfile = "";
      }
    }
    
    string  outputProfile;

    [Category("Conformance")]
    [DisplayNameAttribute("Output Profile")]
    [Description("Full path to ICC profile for the given PDF conformance.")]
    [ConfigPropertyAttribute(Path="conformance.output-profile", ParentPath="conformance", Type=ConfigValueKind.String)]
    public string OutputProfile {
      get {

        return outputProfile;
      }

      set {

        // Null or empty skips all checks and is stored as given.
        if (value != null && value.Length > 0) {
          
          // The path is opened through XmlSource, and its stream is read by IccProfileReader. A
          // failure to open or read propagates, leaving the old profile in place.
          using (XmlSource source = XmlSource.Create(value)) {
            
            using (System.IO.Stream s = source.OpenStream(new Recorder())) {

              IccProfileReader icc = new IccProfileReader(s);

              // With a catalog condition set, the profile's ColorSpace must equal that entry's
              // ColorSpace string exactly, or an ArgumentException is thrown. With no condition
              // set, it only has to pass IsColorSpaceAllowed for the current level.
              if (outputCondition != null && outputCondition.Length > 0 && outputCondition != "(custom)") {

                if (icc.ColorSpace != ((ConformanceCatalog.ConformanceEntry) catalog.Conditions[outputCondition]).ColorSpace) {
                  throw new ArgumentException("ColorSpace of specified profile doesn't correspond current output condition.");
                }

              } else if (! IsColorSpaceAllowed(icc.ColorSpace)) {
                
                throw new ArgumentException("ColorSpace of specified profile doesn't correspond current conformance level.");
              }
            }
          }
        }

        // Reached only when validation passed or was skipped, so a rejected profile never replaces
        // the stored one.
        outputProfile = value;
      }
    }

    /// <summary>
    /// Returns the catalog description of the current condition, or "" when there is none or the
    /// name is not a catalog key, as can happen after Load.
    /// </summary>
    internal string Description {
      get {

        if (outputCondition == null || outputCondition.Length == 0 || outputCondition == "(custom)" || !catalog.Conditions.ContainsKey(outputCondition)) {
          return "";
        }

        else return ((ConformanceCatalog.ConformanceEntry) catalog.Conditions[outputCondition]).Description;
      }
    }

    /// <summary>
    /// RegistryName, Identifier and ColorSpace follow the same empty-string rule as Description;
    /// their grid rows appear only while a condition is set.
    /// </summary>
    [DisplayNameAttribute("Registry Name")]
    [ConfigPropertyAttribute(Path="conformance.registry-name", ParentPath="conformance.output-condition", Type=ConfigValueKind.String)]
    internal string RegistryName {
      get {
        if (outputCondition == null || outputCondition.Length == 0 || outputCondition == "(custom)" || !catalog.Conditions.ContainsKey(outputCondition)) {
          return "";
        }

        else return ((ConformanceCatalog.ConformanceEntry) catalog.Conditions[outputCondition]).Registry.Name;
      }
    }

    [ConfigPropertyAttribute(Path="conformance.identifier", ParentPath="conformance.output-condition", Type=ConfigValueKind.String)]
    [DisplayNameAttribute("Identifier")]
    internal string Identifier {
      get {
        if (outputCondition == null || outputCondition.Length == 0 || outputCondition == "(custom)" || !catalog.Conditions.ContainsKey(outputCondition)) {
          return "";
        }

        else return ((ConformanceCatalog.ConformanceEntry) catalog.Conditions[outputCondition]).Identifier;
      }
    }

    [ConfigPropertyAttribute(Path="conformance.color-space", ParentPath="conformance.output-condition", Type=ConfigValueKind.String)]
    [DisplayNameAttribute("Color Space")]
    string  ColorSpace {
      get {
        if (outputCondition == null || outputCondition.Length == 0 || outputCondition == "(custom)" || !catalog.Conditions.ContainsKey(outputCondition)) {
          return "";
        }

        else return ((ConformanceCatalog.ConformanceEntry) catalog.Conditions[outputCondition]).ColorSpace;
      }
    }

    /// <summary>
    /// Caps each resolution at imageOptions.MaxResolution, but only when downsampling is on, and
    /// reports whether either axis changed. Example: with MaxResolution 300, x 600 and y 200 become
    /// 300 and 200, and true is returned; with both at or below 300, nothing changes and false is
    /// returned. Values below the limit are never raised.
    /// </summary>
    public bool ClampResolution(Image image, ref double xResolution, ref double yResolution) {

      if (imageOptions.DownsampleImages) {

        double  d = Math.Min(imageOptions.MaxResolution, xResolution);
        double  e = Math.Min(imageOptions.MaxResolution, yResolution);
        bool b = d != xResolution || !(e == yResolution);
        xResolution = d;
        yResolution = e;

        return b;
      }

      return false;
    }

    public bool IsBitmapExempt(Bitmap bitmap) { return false; }

    /// <summary>
    /// Returns ViewOptions.Tagged for any bitmap, as GetDefaultBitmapPolicy does.
    /// </summary>
    public ViewOptions GetBitmapPolicy(Bitmap bitmap) {
      _ = bitmap.PixelFormat;
      return ViewOptions.Tagged;
    }

    public ViewOptions GetDefaultBitmapPolicy(Bitmap bitmap) {
      return ViewOptions.Tagged;
    }

    /// <summary>
    /// True only for an image stored as JPEG whose pixel format lacks the Indexed flag. An indexed
    /// JPEG gives false, as does any image whose raw format is not JPEG.
    /// </summary>
    public bool IsJpegImage(Image image, Bitmap bitmap) {

      return image.RawFormat.Equals(ImageFormat.Jpeg)
        && (image.PixelFormat&PixelFormat.Indexed) == 0;
    }

    /// <summary>
    /// Matches the color space case-insensitively against the current level. "cmyk" is allowed at
    /// every level, "rgb" at every level except PageLayout2.Continuous, and any other name never.
    /// For example, "RGB" gives false under Continuous and true under Default.
    /// </summary>
    bool IsColorSpaceAllowed(string colorSpace) {
      switch (colorSpace.ToLower()) {
      case "rgb":

        switch (conformance) {
        case PageLayout2.Continuous: return false;
        }

        return true;

      case "cmyk": return true;
      }

      return false;
    }

    /// <summary>
    /// Shows "Custom output condition" for the marker or an unknown name, and the catalog entry's
    /// description otherwise.
    /// </summary>
    [ConfigMethodAttribute(Property="conformance.output-condition", Access=AccessMode.Description)]
    bool GetOutputConditionDescription(PropertyDescriptor descriptor, out string result) {

      if (outputCondition == null || outputCondition.Length == 0 || outputCondition == "(custom)" || !catalog.Conditions.ContainsKey(outputCondition)) {
        result = "Custom output condition";
      }

      else {

        result = ((ConformanceCatalog.ConformanceEntry) catalog.Conditions[outputCondition]).Description;
      }

      return true;
    }

    /// <summary>
    /// The subsets row shows only while embedding is on and only-Type1 is off. It reads the raw
    /// useOnlyType1Fonts field rather than the UseOnlyType1Fonts getter, so a stored only-Type1
    /// flag hides the row even while Type1 fonts are off.
    /// </summary>
    [ConfigMethodAttribute(Property="fonts.subsets", Access=AccessMode.IsBrowsable)]
    bool IsMakeSubsetsBrowsable(PropertyDescriptor descriptor, out bool result) {
      result = embedSystemFonts && !useOnlyType1Fonts;
      return true;
    }

    [ConfigMethodAttribute(Property="fonts.embed", Access=AccessMode.IsBrowsable)]
    bool IsEmbedBrowsable(PropertyDescriptor descriptor, out bool result) {
      // The embed row is hidden while the raw only-Type1 flag is set.
      result = !useOnlyType1Fonts;
      return true;
    }

    [ConfigMethodAttribute(Property="conformance.identifier", Access=AccessMode.IsBrowsable)]
    [ConfigMethodAttribute(Property="conformance.color-space", Access=AccessMode.IsBrowsable)]
    [ConfigMethodAttribute(Property="conformance.registry-name", Access=AccessMode.IsBrowsable)]
    bool IsConditionDetailBrowsable(PropertyDescriptor descriptor, out bool result) {
      // Registry name, identifier and color space are shown only when a real catalog condition is
      // selected, not the marker.
      result = outputCondition != null && outputCondition.Length > 0 && outputCondition != "(custom)";
      return true;
    }

    /// <summary>
    /// The condition row offers a fixed list and accepts only values from it, so both answers are
    /// true.
    /// </summary>
    [ConfigMethodAttribute(Property="conformance.output-condition", Support=ConfigSupportKind.GetStandardValuesSupported)]
    bool IsStandardValuesSupported(PropertyDescriptor descriptor, ITypeDescriptorContext context, out bool result) {
      result = true;
      return true;
    }

    [ConfigMethodAttribute(Property="conformance.output-condition", Support=ConfigSupportKind.GetStandardValuesExclusive)]
    bool IsStandardValuesExclusive(PropertyDescriptor descriptor, ITypeDescriptorContext context, out bool result) {
      result = true;
      return true;
    }

    [ConfigMethodAttribute(Property="conformance.output-condition", Support=ConfigSupportKind.GetStandardValues)]
    public bool GetStandardValues(PropertyDescriptor descriptor, ITypeDescriptorContext context, out ICollection result) {
      // "(custom)" is always the first entry, so the marker can be chosen at every level.
      ArrayList list = new ArrayList();

      list.Add("(custom)");

      foreach (ConformanceCatalog.ConformanceGroup group in catalog.Groups) {

        foreach (ConformanceCatalog.ConformanceEntry entry in group.Entries) {

          // Only entries whose color space IsColorSpaceAllowed accepts at the current level are
          // listed, group by group in catalog order. Under Continuous, RGB entries are left out.
          if (IsColorSpaceAllowed(entry.ColorSpace)) {

            list.Add(entry.Name);
          }
        }
      }

      result = list;

      return true;
    }

    [ConfigMethodAttribute(Property="conformance.output-condition", Access=AccessMode.IsBrowsable)]
    [ConfigMethodAttribute(Property="conformance.output-profile", Access=AccessMode.IsBrowsable)]
    bool IsConditionBrowsable(PropertyDescriptor descriptor, out bool result) {
      // The condition and profile rows appear only at a level other than Default, the same test
      // Save uses before writing them.
      result = conformance != PageLayout2.Default;
      return true;
    }

    [ConfigMethodAttribute(Property="fonts.type1-only", Access=AccessMode.IsBrowsable)]
    bool IsType1OnlyBrowsable(PropertyDescriptor descriptor, out bool result) {
      // The only-Type1 row appears only while Type1 fonts are enabled.
      result = useType1Fonts;
      return true;
    }

    [ConfigMethodAttribute(Property="fonts.embed-always", Access=AccessMode.IsBrowsable)]
    bool IsEmbedAlwaysBrowsable(PropertyDescriptor descriptor, out bool result) {
      // Same test as the subsets row; the non-short-circuit & gives the same result as && on these
      // two bools.
      result = embedSystemFonts & !useOnlyType1Fonts;
      return true;
    }
  }
}
