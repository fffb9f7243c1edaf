/*
 * Defines the numeric weight and stretch constants and FontAttributeCodec, which converts between
 * configuration keywords and typed font values. FontConfiguration calls these parsers on load and
 * the formatters on save. GlyphBox holds a glyph's size and its extents around a centre.
 * FontAdjustments holds eight plain numeric settings.
 */
using App.Core;

namespace App.Drawing.Charting
{
/// <summary>
/// Weights use a 100 to 900 scale in steps of 100. The named constants are the ones
/// FontAttributeCodec uses for keywords and bounds.
/// </summary>
internal sealed class FontWeightValues
{
public const ushort Thin = 100;
public const ushort Normal = 400;
public const ushort Bold = 700;
public const ushort Black = 900;
public const ushort MinValue = 100;
public const ushort MaxValue = 900;
}


/// <summary>
/// Stretch is a percentage of normal width. Unset and Inherit are negative, so they fall outside
/// the range FontConfiguration.Stretch accepts (above 0 and below 600).
/// </summary>
internal sealed class FontStretchValues
{
public const float UltraCondensed = 50;
public const float ExtraCondensed = 62.5f;
public const float Condensed = 75;
public const float SemiCondensed = 87.5f;
public const float Normal = 100;
public const float SemiExpanded = 112.5f;
public const float Expanded = 125;
public const float ExtraExpanded = 150;
public const float UltraExpanded = 200;
public const float Unset = -1;
public const float Inherit = -2;
}


/// <summary>
/// Each Parse method writes its ref argument and returns true only for an exact, case-sensitive
/// match; otherwise it returns false and leaves the value unchanged. The Format methods return null
/// for unknown values, except FormatStretch and FormatVariant.
/// </summary>
internal sealed class FontAttributeCodec
{

/// <summary>
/// "oblique" maps to Bold and "backslant" to BoldItalic. FormatStyle maps them back, so values
/// round-trip through the configuration.
/// </summary>
public static bool ParseStyle(string value, ref FontStyle style)
{
if (value != null)
{
switch (value)
{
case "normal":
style = FontStyle.Normal;
return true;
case "italic":
style = FontStyle.Italic;
return true;
case "oblique":
style = FontStyle.Bold;
return true;
case "backslant":
style = FontStyle.BoldItalic;
return true;
}
}

return false;
}

public static string FormatStyle(FontStyle style)
{
switch (style)
{
case FontStyle.Normal:
return "normal";
case FontStyle.Italic:
return "italic";
case FontStyle.Bold:
return "oblique";
case FontStyle.BoldItalic:
return "backslant";
}

return null;
}

/// <summary>
/// Accepts only "normal", "bold" or an exact string from "100" to "900". Both "bold" and "700" give
/// 700, while "750" or " 700" return false.
/// </summary>
public static bool ParseWeight(string value, ref ushort weight)
{ 
if (value != null)
{
switch (value)
{
case "normal":
weight = FontWeightValues.Normal;
return true;
case "bold":
weight = FontWeightValues.Bold;
return true;
case "100":
weight = FontWeightValues.Thin;
return true;
case "200":
weight = 200;
return true;
case "300":
weight = 300;
return true;
case "400":
weight = 400;
return true;
case "500":
weight = 500;
return true;
case "600":
weight = 600;
return true;
case "700":
weight = 700;
return true;
case "800":
weight = 800;
return true;
case "900":
weight = FontWeightValues.Black;
return true;
}
}

return false;
}

/// <summary>
/// The values 400 and 700 are written as "normal" and "bold", so parsing "400" and formatting it
/// again gives "normal". Any other weight that is not one of the nine steps returns null.
/// </summary>
public static string FormatWeight(ushort weight)
{ 
switch (weight)
{
case FontWeightValues.Thin:
return "100";
case 200:
return "200";
case 300:
return "300";
case FontWeightValues.Normal:
return "normal";
case 500:
return "500";
case 600:
return "600";
case FontWeightValues.Bold:
return "bold";
case 800:
return "800";
case FontWeightValues.Black:
return "900";
}

return null;
}

public static bool ParseVariant(string value, ref bool smallCaps)
{
if (value != null)
{
switch (value)
{
case "normal":
smallCaps = false;
return true;
case "small-caps":
smallCaps = true;
return true;
}
}

return false;
}

public static string FormatVariant(bool smallCaps)
{
if (smallCaps == false)
{
return "normal";
}
else 
{
return "small-caps";
}
}

public static bool ParseStretch(string value, ref float stretch)
{
if (value != null)
{
switch (value)
{
case "ultra-condensed":
stretch = FontStretchValues.UltraCondensed;
return true;
case "extra-condensed":
stretch = FontStretchValues.ExtraCondensed;
return true;
case "condensed":
stretch = FontStretchValues.Condensed;
return true;
case "semi-condensed":
stretch = FontStretchValues.SemiCondensed;
return true;
case "normal":
stretch = FontStretchValues.Normal;
return true;
case "semi-expanded":
stretch = FontStretchValues.SemiExpanded;
return true;
case "expanded":
stretch = FontStretchValues.Expanded;
return true;
case "extra-expanded":
stretch = FontStretchValues.ExtraExpanded;
return true;
case "ultra-expanded":
stretch = FontStretchValues.UltraExpanded;
return true;
}
}
return false; 
}

/// <summary>
/// Uses exact float equality. The named values are all multiples of 0.5, so they are stored exactly
/// and compare reliably. Any other stretch, such as 300, is written through BoolConverter.ToString
/// with argument 2.
/// </summary>
public static string FormatStretch(float stretch)
{ 
if (stretch == FontStretchValues.UltraCondensed)
{
return "ultra-condensed";
}
else if (stretch == FontStretchValues.ExtraCondensed)
{
return "extra-condensed";
}
else if (stretch == FontStretchValues.Condensed)
{
return "condensed";
}
else if (stretch == FontStretchValues.SemiCondensed)
{
return "semi-condensed";
}
else if (stretch == FontStretchValues.Normal)
{
return "normal";
}
else if (stretch == FontStretchValues.SemiExpanded)
{
return "semi-expanded";
}
else if (stretch == FontStretchValues.Expanded)
{
return "expanded";
}
else if (stretch == FontStretchValues.ExtraExpanded)
{
return "extra-expanded";
}
else if (stretch == FontStretchValues.UltraExpanded)
{
return "ultra-expanded";
}

return BoolConverter.ToString(stretch, 2);
}
}


/// <summary>
/// The constructor sets both Left and Right to half the horizontal extent, Top to yMax and Bottom
/// to -yMin. Example: xMin 0, xMax 10, yMin -2, yMax 8 gives Left = Right = 5, Top = 8 and Bottom =
/// 2.
/// </summary>
internal struct GlyphBox
{
public double Width;
public double Height;
public double Left;
public double Right;
public double Bottom;
public double Top;

public static GlyphBox NaNValue
{
get
{
return nanValue;
}
}

/// <summary>
/// A shared box with every field NaN. IsNaN is true when any one field is NaN.
/// </summary>
static GlyphBox nanValue = new GlyphBox(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);

public bool IsNaN
{
get
{
return double.IsNaN(Width) || double.IsNaN(Height) || double.IsNaN(Left) || double.IsNaN(Right) || double.IsNaN(Top) || double.IsNaN(Bottom);
}
}

public GlyphBox(double width, double height, double xMin, double yMin, double xMax, double yMax)
{
Width = width;
Height = height;
Right = Left = (xMax - xMin) / 2;
Top = yMax;
Bottom = -yMin;
}

public double HalfWidthLeft
{
get
{
// When Left equals Right, as the constructor leaves them, this is Width / 2. For example, Width 12
// gives 6.
return (Width + Left - Right) * 0.5;
}
}

public double HalfWidthRight
{
get
{
return (Width + Right - Left) * 0.5;
}
}

public double HalfHeightTop
{
get
{
// The top and bottom halves always add up to Height. Example: Height 10, Top 8, Bottom 2 gives (10
// + 8 - 2) / 2 = 8 here and (10 + 2 - 8) / 2 = 2 below.
return (Height + Top - Bottom) * 0.5;
}
}

public double HalfHeightBottom
{
get
{
return (Height + Bottom - Top) * 0.5;
}
}

}


/// <summary>
/// Eight independent numbers that start at 0. Their setters store any value without checks.
/// </summary>
internal class FontAdjustments
{

double value1 = 0;
double value2 = 0;
double value3 = 0;
double value4 = 0;
double value5 = 0;
double value6 = 0;
double value7 = 0;
double value8 = 0;

public double Value1
{
get
{
return value1;
}
set
{
value1 = value;
}
}

public double Value2
{
get
{
return value2;
}
set
{
value2 = value;
}
}

public double Value3
{
get
{
return value3;
}
set
{
value3 = value;
}
}

public double Value4
{
get
{
return value4;
}
set
{
value4 = value;
}
}

public double Value5
{
get
{
return value5;
}
set
{
value5 = value;
}
}

public double Value6
{
get
{
return value6;
}
set
{
value6 = value;
}
}

public double Value7
{
get
{
return value7;
}
set
{
value7 = value;
}
}

public double Value8
{
get
{
return value8;
}
set
{
value8 = value;
}
}
}

}
