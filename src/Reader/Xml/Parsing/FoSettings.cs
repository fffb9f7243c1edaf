/*
 * Holds the FO layout and hyphenation options and moves them between the configuration store and a
 * property grid. Load reads the fo section group by group and passes each non-empty value through
 * the public setters, so their range checks apply; a value that fails to parse or validate is
 * dropped silently and the old one kept. Save writes every value back under the same keys. Each
 * length has a matching units string that Load fills and Save writes with it. Attributed
 * properties expose the options to the configuration UI, together with hidden units properties and
 * two modal editors that pick a debug file or a resources folder.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;

using Reader.Xml.Parsing.Elements;

namespace Reader.Xml.Parsing {
	
	/// <summary>
	/// Each public option pairs a private field with an attributed property; the private group and
	/// units properties exist only to carry configuration attributes.
	/// </summary>
	internal class FoSettings : App.Core.ConfigNode {
		
		/// <summary>
		/// page and fontConfiguration are returned by GetChild and by the read-only properties;
		/// this class never replaces or changes them.
		/// </summary>
		private App.Drawing.Document.PageSettings page;
		private App.Drawing.Charting.FontConfiguration fontConfiguration;
		
		/// <summary>
		/// Default widths are in points; each units string travels with its number through Load and
		/// Save.
		/// </summary>
		private double blockThickBorder = 10;
		private string blockThickUnits = "pt";
		private double blockMediumBorder = 5;
		private string blockMediumUnits = "pt";
		private double blockThinBorder = 1;
		private string blockThinUnits = "pt";

		private double blockMargin = 10;
		private string blockMarginUnits = "pt";
		private double inlineThickBorder = 10;
		private string inlineThickUnits = "pt";
		private double inlineMediumBorder = 5;
		private string inlineMediumUnits = "pt";
		private double inlineThinBorder = 1;
		private string inlineThinUnits = "pt";
		private double inlineMargin = 10;
		private string inlineMarginUnits = "pt";

		/// <summary>
		/// Hyphenation defaults used until Load finds a non-empty value for the matching key.
		/// </summary>
		private string defaultLanguage = "en";
		private string defaultCountry = "US";
		/// <summary>
		/// The default ends with a backslash, the same form FolderEditor returns.
		/// </summary>
		private string resourcesPath = "\\Resources\\";
		private bool hyphenWordsWithDelimiters = true;

		/// <summary>
		/// Stays null until Load or the editor assigns it.
		/// </summary>
		private string debugInfo;
		
		/// <summary>
		/// The default coefficient 1 lies inside the [0.8;1.5] range that NormalLineHeight
		/// enforces.
		/// </summary>
		private double normalLineHeight = 1;

		public FoSettings(App.Drawing.Document.PageSettings page, App.Drawing.Charting.FontConfiguration fontConfiguration) {
			this.page = page;
			this.fontConfiguration = fontConfiguration;
		}

		public FoSettings(App.Drawing.Document.PageSettings page, App.Drawing.Charting.FontConfiguration fontConfiguration, FoSettings parentSettings) {
			this.page = page;
			this.fontConfiguration = fontConfiguration;
			// The parent settings are kept in ConfigNode's ParentNode.
			ParentNode = parentSettings;
		}

		//=====================================================================
		[App.Core.ConfigurableObject.ConfigConverter(Section = "hyphenation", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
		[App.Core.ConfigurableObject.ConfigConverter(Section = "block", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
		[App.Core.ConfigurableObject.ConfigConverter(Section = "common", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
		[App.Core.ConfigurableObject.ConfigConverter(Section = "inline", Support = App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
		private bool CanConvertFrom(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ITypeDescriptorContext context, Type sourceType, out bool useDefault) {
			// Registered for the four groups named in the attributes: a string source is reported
			// as supported with useDefault false, and any other source type returns false with
			// useDefault true, leaving it to default handling.
			if (sourceType == typeof(string)) {
				useDefault = false;
				return true;
			}
			useDefault = true;
			return false;
		}
		
		#region User Configuration

		//=====================================================================
		public override App.Core.ConfigNode GetChild(string name) {
			// Maps child names onto nodes: page and font to the injected objects, fo to this
			// instance; any other name yields null.
			switch(name) {
				case "page": return page;
				case "font": return fontConfiguration;
				case "fo": return this;
			}
			return null;
		}

		//=====================================================================
		protected override void Load(App.Core.ConfigNode.ConfigElement element) {
			// With false, a missing section comes back as null, and the checks below then keep
			// every default unchanged.
			App.Core.ConfigNode.ConfigElement foSection = element.GetSection("fo", false);
			if (foSection != null) {
				App.Core.ConfigNode.ConfigElement group = foSection.GetGroup("common", false);
				if (group != null) {
					string value = group["normal-line-height"];
					// Missing or empty keys are ignored. A number outside [0.8;1.5] makes the
					// setter throw, and the catch keeps the previous value, e.g. "2" leaves the
					// line height at 1.
					if (value != null && value.Length > 0) {
						try {
							NormalLineHeight = App.Core.BoolConverter.ToDouble(value);
						}
						catch { }
					}
				}
				// Each block key follows the same pattern: skip empty values, parse, assign
				// through the validating setter, and ignore failures.
				group = foSection.GetGroup("block", false);
				if (group != null) {
					string value = group["thick"];
					if (value != null && value.Length > 0) {
						try {
							// ToLength returns the number and writes the unit text straight into
							// blockThickUnits through the out parameter; the setter then rejects a
							// negative number, so "-3pt" keeps the old width.
							BlockThickBorder = App.Core.BoolConverter.ToLength(value, out blockThickUnits);
						}
						catch { }
					}
					value = group["medium"];
					if (value != null && value.Length > 0) {
						try {
							BlockMediumBorder = App.Core.BoolConverter.ToLength(value, out blockMediumUnits);
						}
						catch { }
					}
					value = group["thin"];
					if (value != null && value.Length > 0) {
						try {
							BlockThinBorder = App.Core.BoolConverter.ToLength(value, out blockThinUnits);
						}
						catch { }
					}
					value = group["margin"];
					if (value != null && value.Length > 0) {
						try {
							// The margin key feeds BlockMarginAuto, whose backing field is
							// blockMargin.
							BlockMarginAuto = App.Core.BoolConverter.ToLength(value, out blockMarginUnits);
						}
						catch { }
					}
				}

				// The inline group mirrors the block group but writes into the inline fields and
				// units.
				group = foSection.GetGroup("inline", false);
				if (group != null) {
					string value = group["thick"];
					if (value != null && value.Length > 0) {
						try {
							InlineThickBorder = App.Core.BoolConverter.ToLength(group["thick"], out inlineThickUnits);
						}
						catch { }
					}
					value = group["medium"];
					if (value != null && value.Length > 0) {
						try {
							InlineMediumBorder = App.Core.BoolConverter.ToLength(value, out inlineMediumUnits);
						}
						catch { }
					}
					value = group["thin"];
					if (value != null && value.Length > 0) {
						try {
							InlineThinBorder = App.Core.BoolConverter.ToLength(value, out inlineThinUnits);
						}
						catch { }
					}
					value = group["margin"];
					if (value != null && value.Length > 0) {
						try {
							InlineMarginAuto = App.Core.BoolConverter.ToLength(value, out inlineMarginUnits);
						}
						catch { }
					}
				}

				// Country, language and path are plain strings whose setters do not validate, so
				// only conversion of the delimeters flag can fail here.
				group = foSection.GetGroup("hyphenation", false);
				if (group != null) {
					string value = group["country"];
					if (value != null && value.Length > 0) {
						try {
							DefaultCountry = value;
						}
						catch { }
					}
					value = group["language"];
					if (value != null && value.Length > 0) {
						try {
							DefaultLanguage = value;
						}
						catch { }
					}
					value = group["path"];
					if (value != null && value.Length > 0) {
						try {
							ResourcesPath = value;
						}
						catch { }
					}
					// The key is spelled delimeters here, in Save and in the ConfigProperty path,
					// so all three must change together.
					value = group["delimeters"];
					if (value != null && value.Length > 0) {
						try {
							// A conversion failure is caught and keeps the current flag.
							HyphenWordsWithDelimiters = App.Core.BoolConverter.ToBoolean(value);
						}
						catch { }
					}
				}

				group = foSection.GetGroup("debug");
				if (group != null) {
					try {
						// Assigned with no emptiness check, so whatever the group holds, null
						// included, replaces debugInfo.
						DebugInfo = group["path"];
					}
					catch { }
				}

			}
		}

		//=====================================================================
		protected override void Save(App.Core.ConfigNode.ConfigElement element) {
			// Every option is written on each save, including those Load never found; each length
			// is written together with its units string, so ToLength can read both back.
			element.GetSection("fo").GetGroup("common").GetItem("normal-line-height").Value = App.Core.BoolConverter.ToString(normalLineHeight, 2);
			element.GetSection("fo").GetGroup("block").GetItem("thick").Value = App.Core.BoolConverter.ToString(blockThickBorder, blockThickUnits);
			element.GetSection("fo").GetGroup("block").GetItem("medium").Value = App.Core.BoolConverter.ToString(blockMediumBorder, blockMediumUnits);
			element.GetSection("fo").GetGroup("block").GetItem("thin").Value = App.Core.BoolConverter.ToString(blockThinBorder, blockThinUnits);
			element.GetSection("fo").GetGroup("block").GetItem("margin").Value = App.Core.BoolConverter.ToString(blockMargin, blockMarginUnits);
			element.GetSection("fo").GetGroup("inline").GetItem("thick").Value = App.Core.BoolConverter.ToString(inlineThickBorder, inlineThickUnits);
			element.GetSection("fo").GetGroup("inline").GetItem("medium").Value = App.Core.BoolConverter.ToString(inlineMediumBorder, inlineMediumUnits);
			element.GetSection("fo").GetGroup("inline").GetItem("thin").Value = App.Core.BoolConverter.ToString(inlineThinBorder, inlineThinUnits);
			element.GetSection("fo").GetGroup("inline").GetItem("margin").Value = App.Core.BoolConverter.ToString(inlineMargin, inlineMarginUnits);

			// Hyphenation strings are written exactly as stored, without conversion.
			element.GetSection("fo").GetGroup("hyphenation").GetItem("country").Value = defaultCountry;
			element.GetSection("fo").GetGroup("hyphenation").GetItem("language").Value = defaultLanguage;
			element.GetSection("fo").GetGroup("hyphenation").GetItem("path").Value = resourcesPath;
			element.GetSection("fo").GetGroup("hyphenation").GetItem("delimeters").Value = App.Core.BoolConverter.ToString(hyphenWordsWithDelimiters);

			// debugInfo may still be null here if nothing assigned it.
			element.GetSection("fo").GetGroup("debug").GetItem("path").Value = debugInfo;

		}
		#endregion

		#region Simple properties

		//=====================================================================
		[Browsable(false)]
		public App.Drawing.Document.PageSettings Page {
			get { return page; }
		}

		//=====================================================================
		[Browsable(false)]
		public App.Drawing.Charting.FontConfiguration Font {
			get { return fontConfiguration; }
		}

		#endregion
		
		#region Configuration

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Common Options")]
		[Description("Set of general fo options.")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "common", IsGroup = true)]
		string CommonOptions { get { return string.Empty; } set {} }

		//=====================================================================
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "common.line-height", Group = "common", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.DisplayName("Normal Line Height")]
		[Description("Normal line-height coefficient.")]
		public double NormalLineHeight
		{
			get { return normalLineHeight; }
			set { 
				// The negated range test also rejects NaN, which fails both comparisons; the
				// bounds 0.8 and 1.5 themselves are accepted.
				if (!(value >= 0.8 && value <= 1.5)) {
					throw new ArgumentException("Valid range of values is [0.8;1.5]");
				}
				normalLineHeight = value;
			}
		}

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Inline Options")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline", IsGroup = true)]
		[Description("Set of inline fo options.")]
		string InlineOptions { get { return string.Empty; } set {} }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Inline Border (Thin)")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.thin", Group = "inline", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("inline.thin.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Inline thin border width.")]
		public double InlineThinBorder
		{
			// The Unit factors are sizes in points: in = 72, cm = 10*72/25.4 ≈ 28.35, mm = 72/25.4
			// ≈ 2.835, pc = 12, pt = 1; the same table repeats on every length below.
			get { return inlineThinBorder; }
			set { 
				// Rejects negatives and NaN while accepting zero, e.g. 0 is stored and -1 throws.
				if (!(value >= 0)) {
					throw new Exception("Inline Border (Thin) must be non-negative");
				}
				inlineThinBorder = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.thin.units")]
		string InlineThinUnits { get { return inlineThinUnits; } set { inlineThinUnits = value; } }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Inline Border (Medium)")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.medium", Group = "inline", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("inline.medium.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Inline medium border width.")]
		public double InlineMediumBorder
		{
			// Backed by inlineMediumBorder, written by Save under inline.medium with
			// inlineMediumUnits.
			get { return inlineMediumBorder; }
			set { 
				// Load relies on this throw to keep the previous width when a configured value is
				// negative.
				if (!(value >= 0)) {
					throw new Exception("Inline Border (Medium) must be non-negative");
				}
				inlineMediumBorder = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.medium.units")]
		string InlineMediumUnits { get { return inlineMediumUnits; } set { inlineMediumUnits = value; } }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Inline Border (Thick)")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.thick", Group = "inline", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("inline.thick.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Inline thick border width.")]
		public double InlineThickBorder
		{
			// Backed by inlineThickBorder, default 10 pt.
			get { return inlineThickBorder; }
			set { 
				// Outside Load the exception reaches the caller, so a property grid edit with a
				// negative value is refused.
				if (!(value >= 0)) {
					throw new Exception("Inline Border (Thick) must be non-negative");
				}
				inlineThickBorder = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.thick.units")]
		string InlineThickUnits { get { return inlineThickUnits; } set { inlineThickUnits = value; } }
		
		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Inline Margin Auto")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.margin", Group = "inline", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("inline.margin.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Inline auto margin width.")]
		public double InlineMarginAuto
		{
			// Although named MarginAuto, it reads and writes inlineMargin, the field Save writes
			// under inline.margin.
			get { return inlineMargin; }
			set { 
				// Same non-negative rule as the border widths.
				if (!(value >= 0)) {
					throw new Exception("Inline Auto Margin must be non-negative");
				}
				inlineMargin = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "inline.margin.units")]
		string InlineMarginUnits { get { return inlineMarginUnits; } set { inlineMarginUnits = value; } }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Block Options")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block", IsGroup = true)]
		[Description("Set of block fo options.")]
		string BlockOptions { get { return string.Empty; } set {} }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Block Border (Thin)")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.thin", Group = "block", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("block.thin.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Block thin border width.")]
		public double BlockThinBorder
		{
			// Block widths mirror the inline ones with separate fields and units, so changing one
			// group leaves the other untouched.
			get { return blockThinBorder; }
			set { 
				// Rejects negatives and NaN; zero is accepted.
				if (!(value >= 0)) {
					throw new Exception("Block Border (Thin) must be non-negative");
				}
				blockThinBorder = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.thin.units")]
		string BlockThinUnits { get { return blockThinUnits; } set { blockThinUnits = value; } }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Block Border (Medium)")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.medium", Group = "block", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("block.medium.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Block medium border width.")]
		public double BlockMediumBorder
		{
			// Backed by blockMediumBorder, default 5 pt.
			get { return blockMediumBorder; }
			set { 
				if (!(value >= 0)) {
					// Same validation as the other widths; Load swallows this exception, direct
					// callers do not.
					throw new Exception("Block Border (Medium) must be non-negative");
				}
				blockMediumBorder = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.medium.units")]
		string BlockMediumUnits { get { return blockMediumUnits; } set { blockMediumUnits = value; } }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Block Border (Thick)")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.thick", Group = "block", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("block.thick.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Block thick border width.")]
		public double BlockThickBorder
		{
			// Backed by blockThickBorder, default 10 pt.
			get { return blockThickBorder; }
			set { 
				if (!(value >= 0)) {
					// A value of exactly 0 passes this check.
					throw new Exception("Block Border (Thick) must be non-negative");
				}
				blockThickBorder = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.thick.units")]
		string BlockThickUnits { get { return blockThickUnits; } set { blockThickUnits = value; } }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Block Margin Auto")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.margin", Group = "block", Type = App.Core.ConfigurableObject.ConfigValueKind.Length)]
		[App.Core.ConfigurableObject.UnitsProperty("block.margin.units")]
		[App.Core.ConfigurableObject.Unit("pt", 1)]
		[App.Core.ConfigurableObject.Unit("in", 1*72)]
		[App.Core.ConfigurableObject.Unit("cm", 10*72/25.4)]
		[App.Core.ConfigurableObject.Unit("mm", 1*72/25.4)]
		[App.Core.ConfigurableObject.Unit("pc", 1*12)]
		[App.Core.ConfigurableObject.Unit("px", 0.7443)]
		[Description("Block auto margin width.")]
		public double BlockMarginAuto
		{
			// Backed by blockMargin, written by Save under block.margin with blockMarginUnits.
			get { return blockMargin; }
			set { 
				if (!(value >= 0)) {
					// Negative margins and NaN are refused here as for the borders.
					throw new Exception("Block Auto Margin must be non-negative");
				}
				blockMargin = value;
			}
		}

		//=====================================================================
		[Browsable(false)]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "block.margin.units")]
		string BlockMarginUnits { get { return blockMarginUnits; } set { blockMarginUnits = value; } }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Hyphenation")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "hyphenation", IsGroup = true)]
		string HyphenationOptions { get { return string.Empty; } set {} }

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Default Country")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "hyphenation.country", Group = "hyphenation")]
		[Description("Default country")]
		public string DefaultCountry
		{
			get { return defaultCountry; }
			// No validation: any string, null included, is stored and later saved as it is.
			set { defaultCountry = value; }
		}

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Default Language")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "hyphenation.language", Group = "hyphenation")]
		[Description("Default language")]
		public string DefaultLanguage
		{
			get { return defaultLanguage; }
			// Stored as given, like DefaultCountry; Load only sets it from a non-empty value.
			set { defaultLanguage = value; }
		}

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Path To Resources")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "hyphenation.path", Group = "hyphenation")]
		[Description("Path to resources")]
		[Editor(typeof(FolderEditor), typeof(UITypeEditor))]
		public string ResourcesPath
		{
			// FolderEditor sets it with a trailing backslash; direct assignment keeps whatever
			// text is given.
			get { return resourcesPath; }
			set { resourcesPath = value; }
		}

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Hyphen Words With Delimeters")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "hyphenation.delimeters", Group = "hyphenation", Type = App.Core.ConfigurableObject.ConfigValueKind.Boolean)]
		[Description("Specifies, if the words with delimeters will be hyphenated")]
		public bool HyphenWordsWithDelimiters
		{
			get { return hyphenWordsWithDelimiters; }
			// Saved through BoolConverter.ToString and read back with ToBoolean under the
			// delimeters key.
			set { hyphenWordsWithDelimiters = value; }
		}

		//=====================================================================
		[App.Core.ConfigurableObject.DisplayName("Debug Info")]
		[Category("FO Options")]
		[App.Core.ConfigurableObject.ConfigProperty(Path = "debug")]
		[Description("Path to the debug info file")]
		[Editor(typeof(DebugFileEditor), typeof(UITypeEditor))]
		public string DebugInfo
		{
			get { return debugInfo; }
			// Holds the relative path returned by DebugFileEditor, or whatever Load read from the
			// debug group.
			set { debugInfo = value; }
		}
		
		#endregion

		#region UI Editors
		
		//=====================================================================
		private class DebugFileEditor : UITypeEditor {
			
			//=====================================================================
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
				// Modal style makes the property grid show a button that opens EditValue.
				return UITypeEditorEditStyle.Modal;
			}
			
			/// <summary>
			/// A new dialog is created on every edit. Cancelling keeps the current value.
			/// </summary>
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
				System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
				dialog.Title = "Select file with debug information";
				dialog.Multiselect = false;
				dialog.Filter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";
				// The dialog opens in the startup folder, the same base the result is made
				// relative to.
				dialog.InitialDirectory = System.Windows.Forms.Application.StartupPath;
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					// The trailing backslash makes the URI treat the startup folder as a
					// directory; without it, the folder name would count as a file and show up in
					// the relative path. A file debug\info.xml under the startup folder yields
					// debug\info.xml.
					Uri baseUri = new Uri(System.Windows.Forms.Application.StartupPath + "\\");
					// URI separators are forward slashes, so they are turned back into
					// backslashes.
					return baseUri.MakeRelative(new Uri(dialog.FileName)).Replace("/", "\\");
				}
				else {
					return value;
				}
			}
		}
		
		//=====================================================================
		private class FolderEditor : UITypeEditor {
			
			//=====================================================================
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
				// Modal style, as in DebugFileEditor, so the grid offers a button that opens the
				// folder dialog.
				return UITypeEditorEditStyle.Modal;
			}
			
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
				// A new folder dialog is created on every edit.
				System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
				dialog.Description = "Select file with debug information";
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
					// The trailing backslash keeps the startup folder's own name out of the
					// relative result.
					Uri baseUri = new Uri(System.Windows.Forms.Application.StartupPath + "\\");
					Uri relativeUri = baseUri.MakeRelativeUri(new Uri(dialog.SelectedPath));
					// When the selected folder has no relative form, MakeRelativeUri gives back an
					// absolute URI, and the full path is used directly with a trailing backslash.
					if (relativeUri.IsAbsoluteUri) {
						return dialog.SelectedPath + "\\";
					}
					// The relative URI text escapes characters such as spaces as %20, so it is
					// unescaped before slashes become backslashes; a subfolder Hyph Data under the
					// startup folder yields Hyph Data\.
					return Uri.UnescapeDataString(relativeUri.ToString()).Replace("/", "\\") + "\\";
				}
				else {
					// Cancelling leaves the stored path unchanged.
					return value;
				}
			}
		}

		#endregion
	}
}
