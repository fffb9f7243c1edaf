/*
 * Turns a MathML math variant plus weight, style and font-family attributes into a font
 * description, and compares descriptions by value. The constructor sets size, style and weight
 * from the variant code and lets the explicit style and weight attributes override them where the
 * variant allows it. It then fills the family list from a fixed family that the variant chooses,
 * from the family attribute, or from a serif fallback. The settings object supplies the family
 * names for the double-struck, fraktur and script variants.
 */
using System;
using System.Collections;
using App.Drawing.Charting;
namespace App.Drawing.Rendering;
internal class MathFontSpec : IFontDescriptor
{
	protected FontFamily[] families;

	public float size;

	public int fontStyle;

	public int variant;

	public ushort weight;

	public bool isBold;

	public bool isItalic;

	public bool hasFallback;

	public bool isOblique;

	public IList Variants => null;

	public FontStyle Style
	{
		get
		{
			return (FontStyle)fontStyle;
		}
		set
		{
			fontStyle = (int)value;
		}
	}

	public ushort Weight
	{
		get
		{
			return weight;
		}
		set
		{
			weight = value;
		}
	}

	public float Size => size;

	public FontFamily[] Families
	{
		get
		{
			return families;
		}
		set
		{
			families = value;
		}
	}

	public bool IsBoldDescriptor => false;

	public bool IsItalic => isBold;

	public bool IsFixedPitch => isItalic;

	public bool IsSerif => hasFallback;

	public bool IsSymbolic => isOblique;

	public MathFontSpec(MathVariant fsize, FontWeight weightAttribute, FontStyle2 styleAttribute, FontFamilyAttr family, MathMlSettings props)
	{
		// With a null fsize the constructor returns at once, leaving every field at its default
		// and Families null.
		if (fsize == null)
		{
			return;
		}
		bool flag = false;
		// A variant value of -1 takes style and weight directly from the attributes. Any other
		// value starts from size 100, style 0 and weight 400, and the switch then adjusts those
		// values.
		if (fsize.Value != -1)
		{
			size = 100f;
			fontStyle = 0;
			variant = 0;
			weight = 400;
			// Codes 1 to 3 change only weight and style. Codes 4 to 13 also pin a single family
			// and set flag so the family attribute is ignored. Code 0 and any value outside 0 to
			// 13 keep the starting values. For example, code 12 gives the sans-serif family,
			// weight 700 and style 1.
			switch (fsize.Value)
			{
			case 1:
				weight = 700;
				break;
			case 2:
				fontStyle = 1;
				break;
			case 3:
				weight = 700;
				fontStyle = 1;
				break;
			case 4:
				flag = true;
				Families = new FontFamily[1]
				{
					new FontFamily(props.DoubleStruck)
				};
				break;
			case 5:
				flag = true;
				Families = new FontFamily[1]
				{
					new FontFamily(props.Fraktur)
				};
				weight = 700;
				break;
			case 6:
				flag = true;
				Families = new FontFamily[1]
				{
					new FontFamily(props.Script)
				};
				break;
			case 7:
				flag = true;
				Families = new FontFamily[1]
				{
					new FontFamily(props.Script)
				};
				weight = 700;
				break;
			case 8:
				flag = true;
				Families = new FontFamily[1]
				{
					new FontFamily(props.Fraktur)
				};
				break;
			case 9:
				flag = true;
				Families = new FontFamily[1]
				{
					FontFamily.SansSerif
				};
				break;
			case 10:
				flag = true;
				Families = new FontFamily[1]
				{
					FontFamily.SansSerif
				};
				weight = 700;
				break;
			case 11:
				flag = true;
				Families = new FontFamily[1]
				{
					FontFamily.SansSerif
				};
				fontStyle = 1;
				break;
			case 12:
				flag = true;
				Families = new FontFamily[1]
				{
					FontFamily.SansSerif
				};
				weight = 700;
				fontStyle = 1;
				break;
			case 13:
				flag = true;
				Families = new FontFamily[1]
				{
					FontFamily.MonospaceFamily
				};
				break;
			case 0:
				break;
			}
			// These run after the switch, so an override replaces whatever the variant code chose.
			if (fsize.OverridesStyle)
			{
				fontStyle = styleAttribute.Value;
			}
			if (fsize.OverridesWeight)
			{
				weight = (ushort)weightAttribute.Value;
			}
		}
		else
		{
			size = 100f;
			fontStyle = styleAttribute.Value;
			variant = 0;
			weight = (ushort)weightAttribute.Value;
		}
		if (flag)
		{
			return;
		}
		// Copies the families in attribute order. When the attribute lists none, the serif family
		// is used.
		if (family.GetFamilyCount() > 0)
		{
			Families = new FontFamily[family.GetFamilyCount()];
			for (int i = 0; i < Families.Length; i++)
			{
				Families[i] = family.GetFamily(i);
			}
		}
		else
		{
			Families = new FontFamily[1] { FontFamily.SerifFamily };
		}
	}

	/// <summary>
	/// Multiplies the font size by the multiplier once per repetition and then floors the result at
	/// the minimum size. With 10 and a multiplier of 0.71, two repetitions give 5.041, while four
	/// give about 2.54, which a minimum of 3 lifts to 3.
	/// </summary>
	public static double ComputeMaxSize(ElementBase element)
	{
		double num = element.FontSize.Value;
		for (int i = 0; i < element.Repetitions.Value; i++)
		{
			num *= element.ScriptSizeMultiplier.Value;
		}
		return Math.Max(num, element.MinimumSize.Value);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is MathFontSpec other))
		{
			return false;
		}
		// Family lists must match in length and in order, so the same families in a different
		// order make two specs unequal.
		if (size != other.size || fontStyle != other.fontStyle || variant != other.variant || weight != other.weight || families.Length != other.Families.Length)
		{
			return false;
		}
		for (int i = 0; i < families.Length; i++)
		{
			if (!families[i].Equals(other.Families[i]))
			{
				return false;
			}
		}
		return true;
	}

	public override int GetHashCode()
	{
		// XOR makes the hash ignore family order, which stays consistent with Equals because equal
		// specs have identical lists.
		int num = families[0].GetHashCode();
		for (int i = 1; i < families.Length; i++)
		{
			num ^= families[i].GetHashCode();
		}
		return num ^ size.GetHashCode() ^ fontStyle.GetHashCode() ^ variant.GetHashCode() ^ weight.GetHashCode();
	}
}
