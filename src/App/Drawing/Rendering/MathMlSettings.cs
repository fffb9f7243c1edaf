/*
 * Holds the configurable family names for the double-struck, script and fraktur math variants, and
 * loads and saves them under the fonts node of a mathml section. Attributes on the properties
 * place them in a "fonts" group for the configuration system. The field initializers supply the
 * defaults, which stay in place until a load or an assignment replaces them.
 */
using System;
using System.ComponentModel;
using App.Core;
namespace App.Drawing.Rendering;
internal class MathMlSettings : ConfigNode
{
	private string doubleStruckFamily = "Euclid Math Two";

	private string scriptFamily = "Euclid Math One";

	private string frakturFamily = "Euclid Fraktur";

	/// <summary>
	/// Exists only to define the fonts group: reading it returns an empty string and assignments
	/// are discarded.
	/// </summary>
	[Category("MathML Options")]
	[ConfigurableObject.ConfigProperty(Path = "fonts", IsGroup = true)]
	[ConfigurableObject.DisplayName("Font Options")]
	[Description("Set of font-related MathML options.")]
	private string Fonts
	{
		get
		{
			return string.Empty;
		}
		set
		{
		}
	}

	[ConfigurableObject.DisplayName("Double-Struck")]
	[ConfigurableObject.ConfigProperty(Path = "fonts.double-struck", Group = "fonts")]
	[Category("MathML Options")]
	[Description("Font family for double-struck variant")]
	public string DoubleStruck
	{
		get
		{
			return doubleStruckFamily;
		}
		set
		{
			doubleStruckFamily = value;
		}
	}

	[Category("MathML Options")]
	[ConfigurableObject.ConfigProperty(Path = "fonts.script", Group = "fonts")]
	[ConfigurableObject.DisplayName("Script")]
	[Description("Font family for script variant")]
	public string Script
	{
		get
		{
			return scriptFamily;
		}
		set
		{
			scriptFamily = value;
		}
	}

	[ConfigurableObject.DisplayName("Fraktur")]
	[ConfigurableObject.ConfigProperty(Path = "fonts.fraktur", Group = "fonts")]
	[Description("Font family for fraktur variant")]
	[Category("MathML Options")]
	public string Fraktur
	{
		get
		{
			return frakturFamily;
		}
		set
		{
			frakturFamily = value;
		}
	}

	public MathMlSettings()
	{
	}

	/// <summary>
	/// Sets the given settings as ParentNode rather than copying its three family names, so the new
	/// instance starts with the field defaults.
	/// </summary>
	public MathMlSettings(MathMlSettings other)
	{
		ParentNode = other;
	}

	/// <summary>
	/// This node has no children, so every name resolves to null.
	/// </summary>
	public override ConfigNode GetChild(string name)
	{
		return null;
	}

	protected override void Load(ConfigElement element)
	{
		// A missing mathml section or fonts node leaves the current values untouched. Each key is
		// read in its own try block, so an exception while reading or assigning one value does not
		// stop the others from loading.
		ConfigElement mathml = element.GetSection("mathml", false);
		if (mathml != null)
		{
			ConfigElement fonts = mathml.GetNode("fonts");
			if (fonts != null)
			{
				try
				{
					DoubleStruck = fonts["double-struck"];
				}
				catch
				{
				}
				try
				{
					Script = fonts["script"];
				}
				catch
				{
				}
				try
				{
					Fraktur = fonts["fraktur"];
				}
				catch
				{
				}
			}
		}
	}

	protected override void Save(ConfigElement element)
	{
		// Writes the backing fields, not the properties, into the double-struck, script and
		// fraktur attributes, walking from the section down to the fonts node again on each line.
		element.GetSection("mathml").GetNode("fonts").GetAttribute("double-struck")
			.Value = doubleStruckFamily;
		element.GetSection("mathml").GetNode("fonts").GetAttribute("script")
			.Value = scriptFamily;
		element.GetSection("mathml").GetNode("fonts").GetAttribute("fraktur")
			.Value = frakturFamily;
	}

	/// <summary>
	/// Tells the configuration system that the fonts group can be converted from a string, with
	/// useDefault set to false. Any other source type returns false and hands the decision to
	/// default handling.
	/// </summary>
	[ConfigurableObject.ConfigSupport(Property = "fonts", Kind = ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
	private bool CanConvertFontsFrom(PropertyDescriptor property, ITypeDescriptorContext context, Type sourceType, out bool useDefault)
	{
		if (sourceType == typeof(string))
		{
			useDefault = false;
			return true;
		}
		useDefault = true;
		return false;
	}
}
