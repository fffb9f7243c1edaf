/*
 * Holds the default font (family, style, weight, variant, stretch and size) as a configuration
 * node, along with a font cache path and a PseudoFontSettings object. That settings object is also
 * passed to the FontProviders built around it. Load reads the "font" section's "default" element
 * through FontAttributeCodec and the family converter, then passes the same section to settings
 * and providers. Save writes those values back, plus a "settings" element. Attributed properties
 * expose the values for editing, and their setters enforce ranges. Methods marked ConfigSupport
 * supply string conversions for "font-family", "font" and "options".
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Collections;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Text;
using App.Core;
using App.Drawing.FontSettings;

namespace App.Drawing.Charting
{
internal class FontConfiguration: ConfigNode, IFontDescriptor
{
/// <summary>
/// Relative default path. Load replaces it only when a non-null "fonts-cache" attribute is present.
/// </summary>
string fontsCachePath = "fonts.xml";

FontStyle style;
bool smallCaps;

FilterArgs.FontProviders providers;
/// <summary>
/// The default family is a custom (kind 0) family named "Times", not a generic one.
/// </summary>
FontFamily family = new FontFamily("Times");
/// <summary>
/// Field initializers run before either constructor body, so settings already exists when the
/// constructors pass it to FontProviders.
/// </summary>
PseudoFontSettings settings = new PseudoFontSettings(null);

/// <summary>
/// The defaults are weight 400 (normal), size 10 points and stretch 100 (normal).
/// </summary>
ushort weight = 400;
double size = 10;
float stretch = 100;

public FontConfiguration()
{
// Defaults are loaded first, so Load only overrides what the configuration actually contains.
providers = new FilterArgs.FontProviders(settings);
providers.LoadDefaults();
}

public FontConfiguration(FontConfiguration parent)
{
// Only the parent link is set. No values are copied from the parent here.
ParentNode = parent;
providers = new FilterArgs.FontProviders(settings);
providers.LoadDefaults();
}

public override ConfigNode GetChild(string name)
{
return null;
}

/// <summary>
/// A missing "font" section leaves every value as it is. Each FontAttributeCodec parser writes its
/// ref argument only on a recognized keyword. So weight="bold" sets 700, while weight="450" or a
/// missing attribute keeps the current weight.
/// </summary>
protected override void Load(ConfigNode.ConfigElement element)
{
var fontElement = element.GetSection("font", false);
if (fontElement != null) 
{
var defaultElement = fontElement.GetElement("default", false);
if (defaultElement != null) 
{
var familyAttribute = defaultElement.GetAttribute("family");
object value;
// The family text may hold several tokens, but the converter keeps only the first family read. If
// no family is read, the field is not touched.
if (ConvertFontFamilyFrom(null, null, null, familyAttribute.Value, out value))
{
family = (FontFamily)value;
} 
FontAttributeCodec.ParseStyle(defaultElement["style"], ref style);
FontAttributeCodec.ParseWeight(defaultElement["weight"], ref weight);
FontAttributeCodec.ParseVariant(defaultElement["variant"], ref smallCaps);
FontAttributeCodec.ParseStretch(defaultElement["stretch"], ref stretch);
// Size text may be unitless or carry a "pt" suffix; both are stored as points.
BoolConverter.ParseLength(defaultElement["size"], ref size, "", "pt");
}

var fontsElement = fontElement.GetSection("fonts", false);
if (fontsElement != null) 
{
var cacheAttribute = fontsElement.GetAttribute("fonts-cache", false);
if (cacheAttribute != null && cacheAttribute.Value != null) 
{
fontsCachePath = cacheAttribute.Value;
}
}

// These run after the defaults are read and receive the whole "font" section.
settings.Load(fontElement);
providers.Load(fontElement);
}

}

protected override void Save(ConfigNode.ConfigElement element)
{
var fontElement = element.GetSection("font");
var defaultElement = fontElement.GetElement("default");
// A custom name is quoted, so Load reads a name with spaces back as one family.
defaultElement.GetAttribute("family").Value = family.Kind == FontFamily.Custom ? "'" + family.Name + "'" : family.ToString();
// The Format helpers turn the typed values back into the keywords Load accepts. A stretch outside
// the named list is written as a number.
defaultElement.GetAttribute("style").Value = FontAttributeCodec.FormatStyle(style);
defaultElement.GetAttribute("weight").Value = FontAttributeCodec.FormatWeight(weight);
defaultElement.GetAttribute("stretch").Value = FontAttributeCodec.FormatStretch(stretch);
defaultElement.GetAttribute("variant").Value = FontAttributeCodec.FormatVariant(smallCaps);
defaultElement.GetAttribute("size").Value = size.ToString();

var settingsElement = fontElement.GetElement("settings", true);
// The settings attributes are written explicitly here; then settings.Save also receives the font
// section.
settingsElement.GetAttribute("use-pseudo").Value = BoolConverter.ToString(settings.UsePseudoFonts);
settingsElement.GetAttribute("italic-angle").Value = BoolConverter.ToString(settings.ItalicAngle, 4);
settingsElement.GetAttribute("backslant-angle").Value = BoolConverter.ToString(settings.BackslantAngle, 4);
settingsElement.GetAttribute("bold-thickness").Value = BoolConverter.ToString(settings.BoldThickness, 4);
settingsElement.GetAttribute("bold-shift").Value = BoolConverter.ToString(settings.BoldShift);
settingsElement.GetAttribute("penalty-bolder").Value = BoolConverter.ToString(settings.PenaltyWeightBolder, 4);
settingsElement.GetAttribute("penalty-lighter").Value = BoolConverter.ToString(settings.PenaltyWeightLighter, 4);
settingsElement.GetAttribute("penalty-style-normal").Value = BoolConverter.ToString(settings.PenaltyStyleNormal, 4);
settingsElement.GetAttribute("penalty-style-other").Value = BoolConverter.ToString(settings.PenaltyStyleOther, 4);
settingsElement.GetAttribute("penalty-stretch-normal").Value = BoolConverter.ToString(settings.PenaltyStretchNormal, 4);
settingsElement.GetAttribute("penalty-stretch-other").Value = BoolConverter.ToString(settings.PenaltyStretchOther, 4);

var fontsElement = fontElement.GetSection("fonts");
fontsElement.GetAttribute("fonts-cache").Value = fontsCachePath;

settings.Save(fontElement);
providers.Save(fontElement);

}

/// <summary>
/// Returns the provider set itself, which is hidden from the property grid.
/// </summary>
[Browsable(false)]
public FilterArgs.FontProviders Variants
{
get
{
return providers;
}
}

/// <summary>
/// Read-only: the settings object is edited in place, never replaced.
/// </summary>
[Description("Set of font options used in font selection and font output.")]
[RefreshProperties(RefreshProperties.All)]
[ConfigurableObject.ConfigProperty(Name = "options")]
[ConfigurableObject.DisplayName("Settings")]
public PseudoFontSettings Settings
{
get
{
return settings;
}
}


[ConfigurableObject.DisplayName("Font Family"), Category("Default Font")]
[Editor(typeof(FontFamilyEditor), typeof(UITypeEditor)), Description("Default font family.")]
[ConfigurableObject.ConfigProperty(Name = "font-family", Group = "font")]
public FontFamily FontFamily
{
get
{
return family;
}
set
{
family = value;
}
}


/// <summary>
/// The setter accepts only the four listed values and throws ArgumentException for anything else.
/// The names follow FontAttributeCodec: "oblique" is stored as FontStyle.Bold and "backslant" as
/// FontStyle.BoldItalic.
/// </summary>
[ConfigurableObject.DisplayName("Font Style"), Description("Default font style."), Category("Default Font")]
[ConfigurableObject.StrictValues(true)][ConfigurableObject.ValueName("normal", FontStyle.Normal, 0)]
[ConfigurableObject.ValueName("italic", FontStyle.Italic, 1)]
[ConfigurableObject.ValueName("oblique", FontStyle.Bold, 2)]
[ConfigurableObject.ValueName("backslant", FontStyle.BoldItalic, 3)]
[ConfigurableObject.ConfigProperty(Name = "font-style", Group = "font", Type = ConfigurableObject.ConfigValueKind.Enum)]
public FontStyle FontStyle
{
get
{
return style;
}
set
{
switch (value)
{
case FontStyle.Normal:
case FontStyle.Italic:
case FontStyle.Bold:
case FontStyle.BoldItalic:
style = value;
break;
default:
throw new ArgumentException("Font-style valid values are normal, italic, oblique and backslant.");
}
}
}

/// <summary>
/// The weight must be a multiple of 100 from 100 to 900. For example, 450 fails the remainder check
/// and 1000 fails the upper bound; both throw.
/// </summary>
[ConfigurableObject.DisplayName("Font Weight"), Description("Default font weight.")]
[Category("Default Font")]
[ConfigurableObject.ValueName("normal", (ushort)400, 0)]
[ConfigurableObject.ValueName("bold", (ushort)700, 1)]
[ConfigurableObject.ConfigProperty(Name = "font-weight", Group = "font", Type = ConfigurableObject.ConfigValueKind.Enum)]
public ushort Weight
{
get
{
return weight;
}
set
{
if (value < 100)
{
throw new ArgumentException("Font-weight can not be less than 100.");
}
else if (value > 900)
{
throw new ArgumentException("Font-weight can not be greater than 900.");
}
else if ((value % 100) != 0)
{
throw new ArgumentException("Font-weight valid values are 100,200,300,400,500,600,700,800 and 900");
}
weight = value;
}
}

/// <summary>
/// This property holds the small-caps flag: "small-caps" maps to true and "normal" to false.
/// </summary>
[ConfigurableObject.DisplayName("Font Variant"), Description("Default font variant.")]
[Category("Default Font")][ConfigurableObject.StrictValues(true)]
[ConfigurableObject.ValueName("normal", false, 0)]
[ConfigurableObject.ValueName("small-caps", true, 1)]
[ConfigurableObject.ConfigProperty(Name = "font-variant", Group = "font", Type = ConfigurableObject.ConfigValueKind.Enum)]
public bool IsBoldDescriptor
{
get
{
return smallCaps;
}
set
{
smallCaps = value;
}
}

/// <summary>
/// The setter accepts any value strictly between 0 and 600, not only the listed keywords. For
/// example, 300 is stored, and Save writes it through FormatStretch's numeric fallback.
/// </summary>
[ConfigurableObject.DisplayName("Font Stretch"), Description("Default font stretch.")]
[Category("Default Font")]
[ConfigurableObject.ValueName("ultra-condensed", 50f, 0)]
[ConfigurableObject.ValueName("extra-condensed", 62.5f, 1)]
[ConfigurableObject.ValueName("condensed", 75f, 2)]
[ConfigurableObject.ValueName("semi-condensed", 87.5f, 3)]
[ConfigurableObject.ValueName("normal", 100f, 4)][ConfigurableObject.StrictValues(true)]
[ConfigurableObject.ValueName("semi-expanded", 112.5f, 5)]
[ConfigurableObject.ValueName("expanded", 125f, 6)]
[ConfigurableObject.ValueName("extra-expanded", 150f, 7)]
[ConfigurableObject.ValueName("ultra-expanded", 200f, 8)]
[ConfigurableObject.ConfigProperty(Name = "font-stretch", Group = "font", Type = ConfigurableObject.ConfigValueKind.Enum)]
public float Stretch
{
get
{
return stretch;
}
set
{
if (value > 0 && value < 600)
{
stretch = value;
}
else
{
throw new ArgumentException("Invalid font-stretch.");
}
}
}

/// <summary>
/// The negated comparisons also reject NaN, because every comparison with NaN is false. The
/// accepted range is 1 to 100 inclusive.
/// </summary>
[ConfigurableObject.DisplayName("Font Size"), Description("Default font size.")]
[Category("Default Font")]
[ConfigurableObject.Unit("", 1.0)]
[ConfigurableObject.Unit("pt", 1.0)][ConfigurableObject.UnitsProperty("font-size.units")]
[ConfigurableObject.ConfigProperty(Name = "font-size", Group = "font", Type = ConfigurableObject.ConfigValueKind.Length)]
public double FontSize
{
get
{
return size;
}
set
{
if (!(value >= 1))
{
throw new ArgumentException("Font-size can not be less than 1pt.");
}
else if (!(value <= 100))
{
throw new ArgumentException("Font-size can not be greater than 100pt.");
}
size = value;
}
}

/// <summary>
/// A read-only, hidden view of the same size field as FontSize.
/// </summary>
[Browsable(false)]
public double Size
{
get
{
return size;
}
}

/// <summary>
/// The setter copies the given list into the providers' existing folder list instead of replacing
/// it.
/// </summary>
[ConfigurableObject.DisplayName("Font Folders")]
[Description("Folders with fonts used in font selection.")][RefreshProperties(RefreshProperties.All)]
[ConfigurableObject.ConfigProperty(Name = "folders")]
internal FontFolders.FolderList Folders
{
get
{ 
return providers.Folders;
}
set
{
providers.Folders.Assign(value);
}
}

[ConfigurableObject.DisplayName("Fonts Cache Path"), ConfigurableObject.ConfigProperty(Name = "fonts-cache-path")]
public string FontsCachePath
{
get
{
return fontsCachePath;
}
set
{
fontsCachePath = value;
}
}


FontFamily[] IFontDescriptor.Families
{
get
{
// A new one-element array is built on every read.
return new FontFamily[] { family };
}
}

float IFontDescriptor.Size
{
get
{
return stretch;
}
}

FontStyle IFontDescriptor.Style
{
get
{
return style;
}
}

bool IFontDescriptor.IsBoldDescriptor
{
get
{
return smallCaps;
}
}

ushort IFontDescriptor.Weight
{
get
{
return weight;
}
}

bool IFontDescriptor.IsItalic
{
get
{
return true;
}
}

bool IFontDescriptor.IsFixedPitch
{
get
{
return true;
}
}

bool IFontDescriptor.IsSerif
{
get
{
return true;
}
}

bool IFontDescriptor.IsSymbolic
{
get
{
return true;
}
}

IList IFontDescriptor.Variants
{
get
{
return null;
}
}

/// <summary>
/// The return value says whether this method handled the query, and result says whether conversion
/// is possible. For "font-family" with string, both are true. For "font" with string, the query is
/// handled but conversion is refused. Any other name or type is reported as not handled.
/// </summary>
[ConfigurableObject.ConfigSupport(Name = "font", Kind = ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
[ConfigurableObject.ConfigSupport(Name = "font-family", Kind = ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
[ConfigurableObject.ConfigSupport(Name = "font-family", Kind = ConfigurableObject.ConfigSupportKind.CanConvertTo)]
bool CanConvertFont(PropertyDescriptor property, ITypeDescriptorContext context, Type type, out bool result)
{
var attribute = property.Attributes[typeof(ConfigurableObject.ConfigPropertyAttribute)] as ConfigurableObject.ConfigPropertyAttribute;
if (attribute != null && attribute.Name != null)
{
switch (attribute.Name)
{
case "font-family":
if (type == typeof(string))
{
result = true;
return true;
}
break;

case "font":
if (type == typeof(string))
{
result = false;
return true;
}
break;

}
}

result = false;
return false;
}

/// <summary>
/// Uses FontFamily.ToString, so generic families give their keyword and custom names come out
/// unquoted.
/// </summary>
[ConfigurableObject.ConfigSupport(Name = "font-family", Kind = ConfigurableObject.ConfigSupportKind.ConvertTo)]
bool ConvertFontFamilyTo(PropertyDescriptor property, ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType, out object result)
{
if (destinationType == typeof(string))
{
result = value.ToString();
return true;
}

result = null;
return false;
}

/// <summary>
/// Reads tokens with BoolConverter.ReadToken until the text is used up, skips null tokens and runs
/// each token through FontFamily.Create. Only the first family is returned; the rest are discarded.
/// A non-string value or text with no tokens gives false and null. Load calls this with null
/// descriptor, context and culture.
/// </summary>
[ConfigurableObject.ConfigSupport(Name = "font-family", Kind = ConfigurableObject.ConfigSupportKind.ConvertFrom)]
bool ConvertFontFamilyFrom(PropertyDescriptor property, ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, out object result)
{
if (value is string)
{
var text = value as string;
int position = 0;
var families = new ArrayList();
while (position < text.Length)
{
var token = BoolConverter.ReadToken(text, ref position);
if (token != null)
{
families.Add(FontFamily.Create(token));
}
}

if (families.Count > 0)
{
var array = new FontFamily[families.Count];
families.CopyTo(array);
result = array[0];
return true;
}
}

result = null;
return false;
}

/// <summary>
/// Builds the composite text as: the size, "pt ", then the family, quoted when its text contains a
/// space. The weight and style follow only when they are not 400 and Normal. Example: size 12,
/// custom family "Times New Roman", weight 700 and normal style give the size text followed by "pt
/// 'Times New Roman' bold".
/// </summary>
[Description("Default font definition."), ConfigurableObject.DisplayName("Default Font")]
[ConfigurableObject.ConfigProperty(Name = "font", Composite = true)]
string DefaultFont
{
get
{
var stringBuilder = new StringBuilder();
BoolConverter.Write(size, stringBuilder, 2);
stringBuilder.Append("pt ");
var value = family.ToString();
if ((value).IndexOf(' ') >= 0)
{
stringBuilder.AppendFormat("'{0}'", value);
}
else 
{
stringBuilder.Append(value);
}

if (weight != 400)
{
stringBuilder.Append(" ");
stringBuilder.Append(FontAttributeCodec.FormatWeight(weight));
}

if (style != FontStyle.Normal)
{
stringBuilder.Append(" ");
stringBuilder.Append(FontAttributeCodec.FormatStyle(style));
}

return stringBuilder.ToString();
}
}

/// <summary>
/// The unit is always "pt" and the setter ignores its input. This matches FontSize, which declares
/// only "" and "pt", both with factor 1.0.
/// </summary>
[Browsable(false)][ConfigurableObject.ConfigProperty(Name = "font-size.units")]
string FontSizeUnits
{
get
{
return "pt";
}
set
{
}
}

/// <summary>
/// Converting to string always gives an empty string; other destination types are refused.
/// </summary>
[ConfigurableObject.ConfigSupport(Name = "options", Kind = ConfigurableObject.ConfigSupportKind.ConvertTo)]
bool ConvertOptionsTo(PropertyDescriptor property, ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType, out object result)
{
if (destinationType == typeof(string))
{
result = String.Empty;
return true;
}

result = null;
return false;
}

/// <summary>
/// Fills a picker with the generic families first, then every installed family as a custom
/// FontFamily.
/// </summary>
class FontFamilyEditor: System.ComponentModel.Design.ObjectSelectorEditor
{
System.Drawing.FontStyle[] styles = new System.Drawing.FontStyle[] { System.Drawing.FontStyle.Regular, System.Drawing.FontStyle.Bold, System.Drawing.FontStyle.Italic, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, };

protected override void FillTreeWithData(Selector selector, ITypeDescriptorContext context, IServiceProvider provider)
{

// The tree is filled only once; later calls that find existing nodes add nothing.
if (selector.Nodes.Count == 0)
{
var node = selector.AddNode("Generic : serif", App.Drawing.Charting.FontFamily.SerifFamily, null);
// Serif, sans-serif and monospace get an 8-point preview from the matching GDI+ generic family.
// Cursive and fantasy get no preview font.
node.NodeFont = new Font(System.Drawing.FontFamily.GenericSerif, 8);
node.Text = "Generic : serif";
node = selector.AddNode("Generic : sans-serif", App.Drawing.Charting.FontFamily.SansSerif, null);
node.NodeFont = new Font(System.Drawing.FontFamily.GenericSansSerif, 8);
node.Text = "Generic : sans-serif";
node = selector.AddNode("Generic : monospace", App.Drawing.Charting.FontFamily.MonospaceFamily, null);
node.NodeFont = new Font(System.Drawing.FontFamily.GenericMonospace, 8);
node.Text = "Generic : monospace";
node = selector.AddNode("Generic : cursive", App.Drawing.Charting.FontFamily.CursiveFamily, null);
node = selector.AddNode("Generic : fantasy", App.Drawing.Charting.FontFamily.FantasyFamily, null);

InstalledFontCollection installedFonts = new InstalledFontCollection();
foreach (System.Drawing.FontFamily installed in installedFonts.Families)
{
// GetName(0) asks for the name in the neutral language (identifier 0). The same name is used for
// the node key, the custom family and the displayed text.
node = selector.AddNode(installed.GetName(0), new FontFamily(installed.GetName(0)), null);

// The preview uses the first style the family offers, in the order Regular, Bold, Italic,
// Bold|Italic. If none is available, the node has no preview font.
foreach (System.Drawing.FontStyle fontStyle in styles)
{
if (installed.IsStyleAvailable(fontStyle))
{
node.NodeFont = new Font(installed, 8, fontStyle);
break;
}
}

node.Text = installed.GetName(0);
// Each installed family is disposed after its node is built, and the collection is disposed once
// the loop ends.
installed.Dispose();
}

installedFonts.Dispose();
}

}
}
}

}
