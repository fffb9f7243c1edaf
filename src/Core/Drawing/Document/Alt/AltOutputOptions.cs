/*
 * Holds the alternative-output settings for fonts, images and color profiles as nine boolean
 * fields. It loads them from, and saves them to, the "alt-output" section of a configuration tree,
 * and shows them in a property grid. Load and Save walk the same three elements, "fonts", "images"
 * and "colors", and read or write one attribute per field through BoolConverter. The public
 * setters and the browsable handlers share these fields: turning off font embedding or image paths
 * clears the dependent flag, and each handler hides the dependent row while its parent flag is
 * off.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Drawing.Design;
using System.ComponentModel;
using System.Resources;
using System.Drawing;
using App.Drawing.Document;
using Core.Drawing.Document.Alt;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// A configuration node with no children. Its whole state is the nine flag fields, and Load and
	/// Save move that state to and from a ConfigElement tree.
	/// </summary>
	internal class AltOutputOptions : App.Core.ConfigNode
	{
		public AltOutputOptions() {}
		/// <summary>
		/// Links the new node to the given options object through ParentNode. This constructor
		/// copies no flag values from source itself.
		/// </summary>
		public AltOutputOptions(Core.Drawing.Document.Alt.AltOutputOptions source):base() {ParentNode = source;}
		#region Overrides of ConfigNode
		/// <summary>
		/// Returns null for every name, so this node has no child nodes.
		/// </summary>
		public override App.Core.ConfigNode GetChild(string name) {return null;}
		/// <summary>
		/// An attribute is applied only when it is present and non-empty, and a value that
		/// BoolConverter rejects is swallowed, so in both cases the field keeps its current value.
		/// Fields are assigned directly, not through the setters, so the dependency rules are not
		/// applied here: fonts embed="false" with subsets="true" loads both as given.
		/// </summary>
		protected override void Load(App.Core.ConfigNode.ConfigElement root) {
			// A missing alt-output section leaves every flag at its current value.
			App.Core.ConfigNode.ConfigElement section = root.GetSection("alt-output");
			if (section != null) {
				// The four font flags come from the attributes embed, embed-always, embed-path and
				// subsets.
				App.Core.ConfigNode.ConfigElement element = section.GetElement("fonts");
				if (element != null) {
					string value = element["embed"];
					if (value != null && value.Length > 0) {
						try {embedSystemFonts = App.Core.BoolConverter.Parse(value);}catch{}
					}
					value = element["embed-always"];
					if (value != null && value.Length > 0) {
						try {embedSystemFontsAlways = App.Core.BoolConverter.Parse(value);}catch{}
					}
					value = element["embed-path"];
					if (value != null && value.Length > 0) {
						try {embedSystemFontPaths = App.Core.BoolConverter.Parse(value);}catch{}
					}
					value = element["subsets"];
					if (value != null && value.Length > 0) {
						try {makeFontSubsets = App.Core.BoolConverter.Parse(value);}catch{}
					}
				}
				// The element variable is reused for the images group, whose attributes embed,
				// embed-path and embed-relative feed the three image flags.
				element = section.GetElement("images");
				if (element != null) {
					string value = element["embed"];
					if (value != null && value.Length > 0) {
						try {embedImages = App.Core.BoolConverter.Parse(value);}catch{}
					}
					value = element["embed-path"];
					if (value != null && value.Length > 0) {
						try {embedImagePaths = App.Core.BoolConverter.Parse(value);}catch{}
					}
					value = element["embed-relative"];
					if (value != null && value.Length > 0) {
						try {embedRelativePaths = App.Core.BoolConverter.Parse(value);}catch{}
					}
				}
				// The colors group carries the two ICC profile flags under embed-icc and
				// embed-icc-path.
				element = section.GetElement("colors");
				if (element != null) {
					string value = element["embed-icc"];
					if (value != null && value.Length > 0) {
						try {embedIccProfiles = App.Core.BoolConverter.Parse(value);}catch{}
					}
					value = element["embed-icc-path"];
					if (value != null && value.Length > 0) {
						try {embedIccProfilePaths = App.Core.BoolConverter.Parse(value);}catch{}
					}
				}
			}
		}
		/// <summary>
		/// Writes all nine flags on every call, resolving the section, element and attribute chain
		/// again for each one. The attribute names are the ones Load reads, so a save followed by a
		/// load restores the same flags.
		/// </summary>
		protected override void Save(App.Core.ConfigNode.ConfigElement root) {
			root.GetSection("alt-output").GetElement("fonts").GetAttribute("embed").Value = App.Core.BoolConverter.ToString(embedSystemFonts);
			root.GetSection("alt-output").GetElement("fonts").GetAttribute("embed-always").Value = App.Core.BoolConverter.ToString(embedSystemFontsAlways);
			root.GetSection("alt-output").GetElement("fonts").GetAttribute("embed-path").Value = App.Core.BoolConverter.ToString(embedSystemFontPaths);
			root.GetSection("alt-output").GetElement("fonts").GetAttribute("subsets").Value = App.Core.BoolConverter.ToString(makeFontSubsets);
			root.GetSection("alt-output").GetElement("images").GetAttribute("embed").Value = App.Core.BoolConverter.ToString(embedImages);
			root.GetSection("alt-output").GetElement("images").GetAttribute("embed-path").Value = App.Core.BoolConverter.ToString(embedImagePaths);
			root.GetSection("alt-output").GetElement("images").GetAttribute("embed-relative").Value = App.Core.BoolConverter.ToString(embedRelativePaths);
			root.GetSection("alt-output").GetElement("colors").GetAttribute("embed-icc").Value = App.Core.BoolConverter.ToString(embedIccProfiles);
			root.GetSection("alt-output").GetElement("colors").GetAttribute("embed-icc-path").Value = App.Core.BoolConverter.ToString(embedIccProfilePaths);
		}
		#endregion
		#region Properties
		/// <summary>
		/// Placeholder for the fonts group row in the property grid. It only carries the group's
		/// attributes: it returns an empty string and ignores writes.
		/// </summary>
		[App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="fonts", IsGroup=true), Category("Alt Output Options"), App.Core.ConfigurableObject.DisplayName("Fonts Options"), Description("Alt font-related options")]
		private string Fonts {get {return string.Empty;} set {}}
		/// <summary>
		/// Off by default. While it is off, the setter also forces makeFontSubsets off.
		/// </summary>
		private bool embedSystemFonts = false;
		[App.Core.ConfigurableObject.DisplayName("Embed System Fonts"), Category("Alt Output Options"), Description("Allows to embed system fonts"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="fonts.embed", Group="fonts", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean), RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		public bool EmbedSystemFonts {get {return embedSystemFonts;} set {if (!(embedSystemFonts = value)) makeFontSubsets = false;}}
		private bool embedSystemFontsAlways = true;
		[App.Core.ConfigurableObject.DisplayName("Embed System Fonts Always"), Category("Alt Output Options"), Description("Allows to use embeddable system fonts only"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="fonts.embed-always", Group="fonts", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean)]
		public bool EmbedSystemFontsAlways {get {return embedSystemFontsAlways;} set {embedSystemFontsAlways = value;}}
		private bool embedSystemFontPaths = true;
		[App.Core.ConfigurableObject.DisplayName("Embed System Fonts Paths"), Category("Alt Output Options"), Description("Allows to embed system font paths"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="fonts.embed-path", Group="fonts", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean)]
		public bool EmbedSystemFontPaths {get {return embedSystemFontPaths;} set {embedSystemFontPaths = value;}}
		/// <summary>
		/// The MakeFontSubsets setter stores any value without checking embedSystemFonts. Only
		/// turning EmbedSystemFonts off resets this flag.
		/// </summary>
		private bool makeFontSubsets = false;
		[App.Core.ConfigurableObject.DisplayName("Make Font Subsets"), Category("Alt Output Options"), Description("Allows to make font subsets"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="fonts.subsets", Group="fonts", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean)]
		public bool MakeFontSubsets {get {return makeFontSubsets;} set {makeFontSubsets = value;}}
		/// <summary>
		/// Group placeholder for the image options, built the same way as Fonts.
		/// </summary>
		[App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="images", IsGroup=true), Category("Alt Output Options"), App.Core.ConfigurableObject.DisplayName("Image Options"), Description("Alt image-related options")]
		private string Images {get {return string.Empty;} set {}}
		private bool embedImages = false;
		[App.Core.ConfigurableObject.DisplayName("Embed Images"), Category("Alt Output Options"), Description("Allows to embed images"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="images.embed", Group="images", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean)]
		public bool EmbedImages {get {return embedImages;} set {embedImages = value;}}
		private bool embedImagePaths = true;
		[App.Core.ConfigurableObject.DisplayName("Embed Images Paths"), Category("Alt Output Options"), Description("Allows to embed image paths"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="images.embed-path", Group="images", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean), RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		public bool EmbedImagePaths {get {return embedImagePaths;} set {if (!(embedImagePaths = value)) embedRelativePaths = false;}}
		private bool embedRelativePaths = true;
		[App.Core.ConfigurableObject.DisplayName("Embed Relative Paths"), Category("Alt Output Options"), Description("Allows to embed relative image paths"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="images.embed-relative", Group="images", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean), RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		public bool EmbedRelativePaths {get {return embedRelativePaths;} set {embedRelativePaths = value;}}
		/// <summary>
		/// Group placeholder for the color-profile options.
		/// </summary>
		[App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="colors", IsGroup=true), Category("Alt Output Options"), App.Core.ConfigurableObject.DisplayName("Colors Options"), Description("Alt color-related options")]
		private string Colors {get {return string.Empty;} set {}}
		private bool embedIccProfiles = true;
		[App.Core.ConfigurableObject.DisplayName("Embed ICC Profiles"), Category("Alt Output Options"), Description("Allows to embed icc profiles"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="colors.embed", Group="colors", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean), RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		public bool EmbedIccProfiles {get {return embedIccProfiles;} set {embedIccProfiles = value;}}
		private bool embedIccProfilePaths = false;
		[App.Core.ConfigurableObject.DisplayName("Embed ICC Profiles Paths"), Category("Alt Output Options"), Description("Allows to embed icc profiles paths"), App.Core.ConfigurableObject.ConfigPropertyAttribute(Path="colors.embed-path", Group="colors", Type=App.Core.ConfigurableObject.ConfigValueKind.Boolean), RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		public bool EmbedIccProfilePaths {get {return embedIccProfilePaths;} set {embedIccProfilePaths = value;}}
		#endregion
		#region Helper members for the property grid
		/// <summary>
		/// Registered for all three group paths. For a string source type it sets result to false
		/// and returns true; for any other type it sets result to true and returns false.
		/// </summary>
		[App.Core.ConfigurableObject.ConfigHandlerAttribute(Path="fonts", Support=App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom), App.Core.ConfigurableObject.ConfigHandlerAttribute(Path="colors", Support=App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom), App.Core.ConfigurableObject.ConfigHandlerAttribute(Path="images", Support=App.Core.ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
		private bool CanConvertGroupFrom(PropertyDescriptor property, ITypeDescriptorContext context, Type sourceType, out bool result) {
			if (sourceType == typeof(string)) {result = false; return true;}
			result = true;
			return false;
		}
		[App.Core.ConfigurableObject.ConfigHandlerAttribute(Path="fonts.subsets", Access=App.Core.ConfigurableObject.AccessMode.IsBrowsable)]
		private bool IsFontSubsetsBrowsable(PropertyDescriptor property, out bool result) {
			result = embedSystemFonts;
			return true;
		}
		[App.Core.ConfigurableObject.ConfigHandlerAttribute(Path="images.embed-relative", Access=App.Core.ConfigurableObject.AccessMode.IsBrowsable)]
		private bool IsRelativePathsBrowsable(PropertyDescriptor property, out bool result) {
			result = embedImagePaths;
			return true;
		}
		#endregion
	}
}
