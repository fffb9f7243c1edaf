using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using App.Core;
namespace App.Drawing.FontSettings{
#pragma warning disable 169
#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 1692
	[TypeConverter(typeof(PseudoFontSettings.PseudoFontSettingsConverter))]
	internal class PseudoFontSettings:ConfigurableObject {
		//============================================================================
		private bool useParent;
		private PseudoFontSettings parent;
		/// <summary>
		/// Values come from the parent only while both the flag is set and a parent exists.
		/// Otherwise the local fields are used even when useParent is true.
		/// </summary>
		private bool inheritsParent { get { return useParent && parent != null; } }
		//----------------------------------------------------------------------------
		private class SettingsSource : PseudoFontSettings{
			/// <summary>
			/// Carries a choice from the grid's drop-down ("Parent Settings" or "Custom Settings").
			/// It is never used as real settings.
			/// </summary>
			internal string sourceName;
			/// <summary>
			/// Passing null gives it no parent, so it never inherits.
			/// </summary>
			public SettingsSource(string name):base(null){ sourceName = name; }
		}
		//============================================================================
		public PseudoFontSettings(PseudoFontSettings parentSettings) { useParent = (parent = parentSettings) != null; }
		//============================================================================
		private bool boldShift = false;
		[RefreshProperties(RefreshProperties.All)][Property(Name="use-pseudo",Type=ConfigValueKind.Enum,AsRoot=true)]
		[EnumValue("Enable", true, 0)]
		[EnumValue("Disable", false, 1)]
		[ListReadOnly(true)]
		[DisplayName("Pseudo-Fonts")]
		[Description("Allows using font style and metrics emulation via modification of the closest font match.")] 
		public bool UsePseudoFonts { get { return inheritsParent ? parent.UsePseudoFonts : usePseudo; } set { usePseudo = value; } }
		private bool usePseudo = true;
		/// <summary>
		/// Reports that the use-pseudo node supports child properties only while pseudo-fonts are
		/// on.
		/// </summary>
		[PropertyCallback(PropertyName="use-pseudo",Support=ConfigSupportKind.GetPropertiesSupported)]
		private bool SupportsUsePseudoProperties(PropertyDescriptor descriptor, ITypeDescriptorContext context, out bool result) { result = UsePseudoFonts; return true; }
		//----------------------------------------------------------------------------
		#region Italic
		private double italicAngle = 0.12;
		[Property(Name="italic-angle",Type=ConfigValueKind.Length,Dependency="use-pseudo")]
		[Unit("", 1.0)]
		[Unit("rad", 1.0)]
		[Unit("deg", Math.PI/180.0)]
		[UnitsKey("italic-angle.units")]
		[DisplayName("Italic Angle")]
		[Description("Specifies angle for italic style emulation.")]
		public double ItalicAngle {
			get { return inheritsParent ? parent.ItalicAngle : italicAngle; }
			// The range is [0, π/4), so 45° itself is rejected. The default of 0.12 rad is about
			// 6.9°.
			set { if(value>=0 && value<Math.PI*0.25) italicAngle = value; else throw new ArgumentException("Italic angle must be between 0 and PI*0.25.");}
		}
		[Browsable(false)][Property(Name="italic-angle.units")]
		private string ItalicAngleUnits{ get { return inheritsParent ? parent.ItalicAngleUnits : italicAngleUnits; } set{ italicAngleUnits = value; } }
		private string italicAngleUnits = "";
		#endregion
		#region Backslant
		private double backslantAngle = 0.12;
		[Property(Name="backslant-angle",Type=ConfigValueKind.Length,Dependency="use-pseudo")]
		[Unit("", 1.0)]
		[Unit("rad", 1.0)]
		[Unit("deg", Math.PI/180.0)]
		[UnitsKey("backslant-angle.units")]
		[DisplayName("Backslant Angle")]
		[Description("Specifies angle for backslant style emulation.")]
		public double BackslantAngle {
			get { return inheritsParent ? parent.BackslantAngle : backslantAngle; }
			set { if(value>=0 && value<Math.PI*0.25) backslantAngle = value; else throw new ArgumentException("Backslant angle must be between 0 and PI*0.25.");}
		}
		[Browsable(false)][Property(Name="backslant-angle.units")]
		private string BackslantAngleUnits{ get { return inheritsParent ? parent.BackslantAngleUnits : backslantAngleUnits; } set{ backslantAngleUnits = value; } }
		private string backslantAngleUnits = "";
		#endregion
		#region Bold
		private double boldThickness = 0.02;
		[Property(Name="bold-thickness",Type=ConfigValueKind.Length,Dependency="use-pseudo")]
		[Unit("", 1.0)]
		[UnitsKey("bold-thickness.units")]
		[DisplayName("Bold Thickness")]
		[Description("Specifies pseudo-bold thickness as the ratio of font size.")]
		public double BoldThickness {
			get { return inheritsParent ? parent.BoldThickness : boldThickness; }
			// This is a ratio of font size. For example, 0.02 at size 12 gives a stroke of 0.24.
			set { if(value>=0 && value<=0.1) boldThickness = value; else throw new ArgumentException("Pseudo-bold thickness must be between 0 and 0.1.");}
		}
		[Browsable(false)][Property(Name="bold-thickness.units")]
		private string BoldThicknessUnits{ get { return inheritsParent ? parent.BoldThicknessUnits : boldThicknessUnits; } set{ boldThicknessUnits = value; } }
		private string boldThicknessUnits = "";
		#endregion
		#region Bold shift
		[Property(Name="bold-shift",Type=ConfigValueKind.Boolean,Dependency="use-pseudo")]
		[DisplayName("Bold Shift")]
		[Description("Increases pseudo-bold symbol width by the value of bold thickness.")]
		public bool BoldShift { get { return inheritsParent ? parent.BoldShift : boldShift; } set { boldShift = value; } }
		#endregion
		//----------------------------------------------------------------------------
		private int penaltyStretchNormal=40, penaltyStretchOther=80, penaltyStyleNormal=80, penaltyStyleOther=1400, penaltyWeightBolder=1400, penaltyWeightLighter=120;
		#region Preset penalties
		[RefreshProperties(RefreshProperties.All)][Property(Name="selection",AsRoot=true,Type=ConfigValueKind.Enum)]
		[EnumValue("Use Pseudo", 2)]
		[EnumValue("(Custom)", 3)]
		[EnumValue("CSS Defaults", 1)]
		[DisplayName("Selection Penalties")]
		[Description("Penalties for non-exact font match.")] 
		private string SelectionPenalty { get { return inheritsParent ? parent.SelectionPenalty : selection; } set{ switch(selection = value) {
			case "CSS Defaults":
				penaltyStretchNormal=40; penaltyStretchOther=80; penaltyStyleNormal=80; penaltyStyleOther=1400; penaltyWeightBolder=1400; penaltyWeightLighter=120;
				break;
			case "Use Pseudo":
				penaltyStretchNormal=40; penaltyStretchOther=1400; penaltyStyleNormal=80; penaltyStyleOther=160; penaltyWeightBolder=1400; penaltyWeightLighter=120;
				break;
		} } }
		/// <summary>
		/// Matches the field initialisers above, so a new object is consistent with its "CSS
		/// Defaults" selection.
		/// </summary>
		private string selection = "CSS Defaults";
		#endregion
		[Property(Name="penalty-lighter",Dependency="selection")]
		[Description("Penalty for selecting font lighter than requested.")]
		[DisplayName("Penalty Weight Lighter")]
		public int PenaltyWeightLighter {
			get { return inheritsParent ? parent.PenaltyWeightLighter : penaltyWeightLighter; }
			set { if(value >= 0 && value <= 1000) penaltyWeightLighter = value; else throw new ArgumentException("Valid range of values is [0;1000]."); }
		}
		[Property(Name="penalty-bolder",Dependency="selection")]
		[Description("Penalty for selecting font bolder than requested.")]
		[DisplayName("Penalty Weight Bolder")]
		public int PenaltyWeightBolder {
			get { return inheritsParent ? parent.PenaltyWeightBolder : penaltyWeightBolder; }
			set { if(value >= 0 && value <= 1000) penaltyWeightBolder = value; else throw new ArgumentException("Valid range of values is [0;1000]."); }
		}
		[Property(Name="penalty-style-normal",Dependency="selection")]
		[Description("Penalty for selecting normal font instead of the requested italic or backslant font.")]
		[DisplayName("Penalty Style (Normal)")]
		public int PenaltyStyleNormal {
			get { return inheritsParent ? parent.PenaltyStyleNormal : penaltyStyleNormal; }
			set { if(value >= 0 && value <= 1000) penaltyStyleNormal = value; else throw new ArgumentException("Valid range of values is [0;1000]."); }
		}
		[Property(Name="penalty-style-other",Dependency="selection")]
		[Description("Penalty for selecting styled font with style different from requested.")]
		[DisplayName("Penalty Style (Other)")]
		public int PenaltyStyleOther {
			get { return inheritsParent ? parent.PenaltyStyleOther : penaltyStyleOther; }
			set { if(value >= 0 && value <= 1000) penaltyStyleOther = value; else throw new ArgumentException("Valid range of values is [0;1000]."); }
		}
		[Property(Name="penalty-stretch-normal",Dependency="selection")]
		[Description("Penalty for selecting font with normal stretch instead of the requested stretch font.")]
		[DisplayName("Penalty Stretch (Normal)")]
		public int PenaltyStretchNormal {
			get { return inheritsParent ? parent.PenaltyStretchNormal : penaltyStretchNormal; }
			set { if(value >= 0 && value <= 1000) penaltyStretchNormal = value; else throw new ArgumentException("Valid range of values is [0;1000]."); }
		}
		[Property(Name="penalty-stretch-other",Dependency="selection")]
		[Description("Penalty for selecting stretched font with stretch different from requested.")]
		[DisplayName("Penalty Stretch (Other)")]
		public int PenaltyStretchOther {
			get { return inheritsParent ? parent.PenaltyStretchOther : penaltyStretchOther; }
			set { if(value >= 0 && value <= 1000) penaltyStretchOther = value; else throw new ArgumentException("Valid range of values is [0;1000]."); }
		}
		//============================================================================
		//----------------------------------------------------------------------------
		public void ApplySourceSettings(PseudoFontSettings source) {
			SettingsSource settingsSource;
			// Only a SettingsSource changes the mode. Any other object, or an unknown name, is
			// ignored and the values are left untouched.
			if((settingsSource = source as SettingsSource) != null) {
				switch(settingsSource.sourceName) {
					case "Parent Settings": useParent = true; break;
					case "Custom Settings": useParent = false; break;
				}
			}
		}
		//----------------------------------------------------------------------------
		public void Save(ConfigNode.ConfigElement node) {
			// Inheriting settings write nothing. On load the missing font-settings element makes
			// the object inherit again.
			if(!inheritsParent) {
				ConfigNode.ConfigElement settings = node.GetChild("font-settings", true);
				settings.GetAttribute("use-pseudo").Value = BoolConverter.ToString(UsePseudoFonts);
				settings.GetAttribute("italic-angle").Value = BoolConverter.ToString(ItalicAngle, ItalicAngleUnits);
				settings.GetAttribute("backslant-angle").Value = BoolConverter.ToString(BackslantAngle, BackslantAngleUnits);
				// Bold thickness is written with 4 digits and penalties with 2, using the same
				// helper.
				settings.GetAttribute("bold-thickness").Value = BoolConverter.ToString(BoldThickness, 4);
				settings.GetAttribute("bold-shift").Value = BoolConverter.ToString(BoldShift);
				ConfigNode.ConfigElement penalties = settings.GetChild("penalties");
				// A preset is stored by name as the element value. Only "(Custom)" writes the six
				// individual penalties.
				if(SelectionPenalty != "(Custom)") penalties.Value = SelectionPenalty;
				else {
					penalties.GetAttribute("weight-bolder").Value = BoolConverter.ToString(PenaltyWeightBolder, 2);
					penalties.GetAttribute("weight-lighter").Value = BoolConverter.ToString(PenaltyWeightLighter, 2);
					penalties.GetAttribute("style-normal").Value = BoolConverter.ToString(PenaltyStyleNormal, 2);
					penalties.GetAttribute("style-other").Value = BoolConverter.ToString(PenaltyStyleOther, 2);
					penalties.GetAttribute("stretch-normal").Value = BoolConverter.ToString(PenaltyStretchNormal, 2);
					penalties.GetAttribute("stretch-other").Value = BoolConverter.ToString(PenaltyStretchOther, 2);
				}
			}
		}
		//----------------------------------------------------------------------------
		[PropertyCallback(PropertyName="penalty-stretch-other",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="penalty-style-normal",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="penalty-lighter",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="penalty-bolder",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="penalty-style-other",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="penalty-stretch-normal",Access=AccessMode.IsReadOnly)]
		bool IsPenaltyReadOnly(PropertyDescriptor descriptor,out bool result) { result = selection!="(Custom)" || inheritsParent; return true; }
		/// <summary>
		/// While inheriting, all own values are shown read-only, because setting them would not
		/// change what the getters return.
		/// </summary>
		[PropertyCallback(PropertyName="bold-thickness",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="use-pseudo",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="backslant-angle",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="italic-angle",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="selection",Access=AccessMode.IsReadOnly)]
		[PropertyCallback(PropertyName="bold-shift",Access=AccessMode.IsReadOnly)]
		bool IsInheritedReadOnly(PropertyDescriptor descriptor,out bool result) { result = inheritsParent; return true; }
		//----------------------------------------------------------------------------
		public void Load(ConfigNode.ConfigElement node) {
			// A null node means there is no stored configuration, so the object inherits whenever
			// a parent exists.
			if(node == null) useParent = parent != null;
			else {
				// A present node switches to own values. This is undone below if it holds no
				// font-settings child.
				useParent = false;
				ConfigNode.ConfigElement settings;
				if((settings = node.GetChild("font-settings", false)) != null) {
					string text;
					// Each value is parsed on its own. A bad or empty entry keeps the current
					// value and does not stop the rest.
					if((text = settings["use-pseudo"]) != null && text.Length > 0) {
						try { UsePseudoFonts = BoolConverter.ParseBool(text); }
						catch { }
					}
					if((text = settings["italic-angle"]) != null && text.Length > 0) {
						// The returned index selects the unit from the array. Degrees are
						// converted to radians, for example 7 deg becomes about 0.122. The field
						// is written directly, so the setter's range check does not run here.
						try { switch(BoolConverter.ParseWithUnits(text, ref italicAngle, new string[] { "", "rad", "deg" })) {
							case 0: italicAngleUnits = String.Empty; break;
							case 1: italicAngleUnits = "rad"; break;
							case 2: italicAngleUnits = "deg"; italicAngle *= Math.PI / 180.0; break;
							default: throw new Exception();
						} }
						catch { }
					}
					if((text = settings["backslant-angle"]) != null && text.Length > 0) {
						try { switch(BoolConverter.ParseWithUnits(text, ref backslantAngle, new string[] { "", "rad", "deg" })) {
							case 0: backslantAngleUnits = String.Empty; break;
							case 1: backslantAngleUnits = "rad"; break;
							case 2: backslantAngleUnits = "deg"; backslantAngle *= Math.PI / 180.0; break;
							default: throw new Exception();
						} }
						catch { }
					}
					if((text = settings["bold-thickness"]) != null && text.Length > 0) {
						// Written to the field directly, so the setter's 0 to 0.1 check does not
						// apply on load.
						try { boldThickness = BoolConverter.ParseDouble(text); }
						catch { }
					}
					if((text = settings["bold-shift"]) != null && text.Length > 0) {
						try { boldShift = BoolConverter.ParseBool(text); }
						catch { }
					}
					ConfigNode.ConfigElement penalties = settings.GetChild("penalties", false);
					if(penalties != null) {
						// An element with no value means penalties are stored as individual
						// attributes.
						bool custom = penalties.Value == null;
						if(!custom) {
							try { SelectionPenalty = penalties.Value; }
							catch {
								// If applying a named preset throws, loading falls back to
								// "(Custom)" and reads the attributes instead.
								SelectionPenalty = "(Custom)";
								custom = true;
							}
						}
						if(custom) {
							if((text = penalties["weight-bolder"]) != null && text.Length > 0) {
								// The current value is passed to ParseInt as its fallback. The
								// property setter then enforces the range from 0 to 1000.
								try { PenaltyWeightBolder = BoolConverter.ParseInt(text, PenaltyWeightBolder); }
								catch { }
							}
							if((text = penalties["weight-lighter"]) != null && text.Length > 0) {
								try { PenaltyWeightLighter = BoolConverter.ParseInt(text, PenaltyWeightLighter); }
								catch { }
							}
							if((text = penalties["style-normal"]) != null && text.Length > 0) {
								try { PenaltyStyleNormal = BoolConverter.ParseInt(text, PenaltyStyleNormal); }
								catch { }
							}
							if((text = penalties["style-other"]) != null && text.Length > 0) {
								try { PenaltyStyleOther = BoolConverter.ParseInt(text, PenaltyStyleOther); }
								catch { }
							}
							if((text = penalties["stretch-normal"]) != null && text.Length > 0) {
								try { PenaltyStretchNormal = BoolConverter.ParseInt(text, PenaltyStretchNormal); }
								catch { }
							}
							if((text = penalties["stretch-other"]) != null && text.Length > 0) {
								try { PenaltyStretchOther = BoolConverter.ParseInt(text, PenaltyStretchOther); }
								catch { }
							}
						}
					}
				}
				else useParent = parent != null;
			}
		}
		//============================================================================
#pragma warning restore 169
#pragma warning restore 219
#pragma warning restore 414
#pragma warning restore 1692
		//============================================================================
		internal class PseudoFontSettingsConverter : ExpandableObjectConverter {
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
				if(sourceType == typeof(string)) return true;
				return base.CanConvertFrom(context, sourceType);
			}
			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
				// Builds a placeholder from the text typed or picked in the grid.
				// ApplySourceSettings later reads its name.
				if(value is string) return new PseudoFontSettings.SettingsSource(value as string);
				return base.ConvertFrom(context, culture, value);
			}
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				if(destinationType == typeof(string)) return true;
				return base.CanConvertTo(context, destinationType);
			}
			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
				if(destinationType == typeof(string)) {
					if(value is PseudoFontSettings.SettingsSource) return (value as PseudoFontSettings.SettingsSource).sourceName;
					PseudoFontSettings settings;
					// A real settings object is shown by its mode, not by its values.
					if((settings = value as PseudoFontSettings) != null) return settings.useParent ? "Parent Settings" : "Custom Settings";
					return String.Empty;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) { return true; }
			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
				// Exclusive standard values limit the grid to these two modes.
				return new TypeConverter.StandardValuesCollection(new PseudoFontSettings.SettingsSource[]{ new PseudoFontSettings.SettingsSource("Parent Settings"), new PseudoFontSettings.SettingsSource("Custom Settings") });
			}
		}
	}
	//============================================================================
}
namespace App.Drawing.Charting{
#pragma warning disable 169
#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 1692
	//============================================================================
	internal class FontInstance:IFontDescriptor {
		internal bool inheritStyle = false, inheritWeight = false, inheritFamilyFallback = false, inheritSize = false, useFamilyFallback = false;
		internal FontFamily[] families = null;
		internal FontStyle style;
		internal ushort weight;
		internal float size;
		internal ArrayList extensionList;
		private FontInstanceCache owner;
		private Hashtable derivedInstances = new Hashtable(FontInstanceCache.Comparer, FontInstanceCache.Comparer);
		//============================================================================
		internal FontInstance() {}
		internal FontInstance(FontInstance parent, IFontDescriptor descriptor, FontInstanceCache cache) {
			owner = cache;
			// A null family list on the descriptor means the parent's families are used.
			if(descriptor.Families == null) families = parent.families;
			else families = descriptor.Families.Clone() as FontFamily[];
			// Each Is* flag on a derived descriptor means "take this value from the parent". The
			// parent's inherit flag is carried along as well.
			if(descriptor.IsItalic) { style = parent.style; inheritStyle = parent.inheritStyle; }
			else style = descriptor.Style;
			if(descriptor.IsSerif) {
				switch(weight) {
					case 100 : weight = (ushort)Math.Max(100, parent.weight - 100); break;
					case 900 : weight = (ushort)Math.Min(900, parent.weight + 100); break;
					default : weight = parent.weight; break;
				}
				inheritWeight = parent.inheritWeight;
			}
			else weight = descriptor.Weight;
			// For example, -1 on a parent of size 100 gives 112.5, and -2 gives 87.5. The results
			// are clamped to 200 and 50.
			if(descriptor.IsSymbolic) { size = parent == null ? 100f : parent.Size; inheritSize = parent.inheritSize; }
			else if(descriptor.Size == -1f) size = Math.Min(200f, parent.Size + 12.5f);
			else if(descriptor.Size == -2f) size = Math.Max(50f, parent.Size - 12.5f);
			else size = descriptor.Size;
			// The fallback flag and its inherit flag come from the parent here, not from the
			// descriptor.
			if(descriptor.IsFixedPitch) {
				useFamilyFallback = parent.IsBoldDescriptor;
				inheritFamilyFallback = parent.inheritFamilyFallback;
			}
			else useFamilyFallback = descriptor.IsBoldDescriptor;
		}
		internal FontInstance(IFontDescriptor descriptor, FontInstanceCache cache) {
			// The root form records the Is* flags themselves as inherit flags. Fonts derived from
			// it later copy those values from it.
			inheritStyle = descriptor.IsItalic; inheritWeight = descriptor.IsSerif; inheritSize = descriptor.IsSymbolic;
			inheritFamilyFallback = descriptor.IsFixedPitch; families = descriptor.Families.Clone() as FontFamily[]; style = descriptor.Style;
			size = descriptor.Size; weight = descriptor.Weight; useFamilyFallback = descriptor.IsBoldDescriptor;
			owner = cache;
		}
		/// <summary>
		/// Builds an instance with no owning cache. Indexing it with a non-null descriptor needs
		/// Owner.
		/// </summary>
		public FontInstance(FontFamily[] fontFamilies, FontStyle fontStyle, ushort fontWeight, float fontSize) {
			families = fontFamilies; style = fontStyle;
			size = fontSize; weight = fontWeight;
		}
		//============================================================================
		public FontInstanceCache Owner { get { return owner; } }
		//============================================================================
		public override int GetHashCode() { return families.Length > 0 ? families[0].GetHashCode() : 0; }
		//============================================================================
		public override bool Equals(object obj) {
			IFontDescriptor other;
			if((other = obj as IFontDescriptor) != null) {
				if((other.Families.Length == 0 && families.Length == 0) || other.Families.Length == families.Length && other.Families[0] == families[0]) {
					if(other.Style == style && other.IsItalic == inheritStyle && other.Weight == weight && other.IsSerif == inheritWeight
						&& other.IsBoldDescriptor == useFamilyFallback && other.IsFixedPitch == inheritFamilyFallback && other.Size == size && other.IsSymbolic == inheritSize) {
						// Starts at 1 because element 0 and the array lengths were already checked
						// above.
						for(int g=1; g < families.Length; g++) if(families[g] != other.Families[g]) return false;
						return true;
					}
				}
			}
			return false;
		}
		//============================================================================
		public FontInstance this[IFontDescriptor descriptor] { get {
			FontInstance instance;
			// A null descriptor means no change, so the parent itself is the result.
			if(descriptor == null) return this;
			// Per-instance memo keyed by the descriptor, so repeat lookups from this parent skip
			// building a candidate in the cache.
			if((instance = derivedInstances[descriptor] as FontInstance) == null) derivedInstances[descriptor] = instance = owner[this, descriptor];
			return instance;
		} }
		//----------------------------------------------------------------------------
		public FontFamily[] Families { get { return families; } }
		//----------------------------------------------------------------------------
		public FontStyle Style { get { return style; } set{ style = value; } }
		//----------------------------------------------------------------------------
		public ushort Weight { get { return weight; } set{ weight = value; } }
		//----------------------------------------------------------------------------
		public bool IsBoldDescriptor { get { return useFamilyFallback; } }
		//----------------------------------------------------------------------------
		public float Size { get { return size; } set{ size = value; } }
		//----------------------------------------------------------------------------
		public bool IsItalic { get { return inheritStyle; } }
		//----------------------------------------------------------------------------
		public bool IsSerif { get { return inheritWeight; } }
		//----------------------------------------------------------------------------
		public bool IsFixedPitch { get { return inheritFamilyFallback; } }
		//----------------------------------------------------------------------------
		public bool IsSymbolic { get { return inheritSize; } }
		//----------------------------------------------------------------------------
		public System.Collections.IList Variants { get { return extensionList ?? (extensionList = new ArrayList()); } }
		//============================================================================
#pragma warning restore 169
#pragma warning restore 219
#pragma warning restore 414
#pragma warning restore 1692
	}
	//============================================================================
	internal class FontInstanceCache {
		//============================================================================
		internal static FontComparer Comparer = new FontComparer();
		internal class FontComparer : IComparer, IHashCodeProvider {
			private const byte InheritStyleFlag = 0x02, InheritWeightFlag = 0x04, InheritFallbackFlag = 0x08, InheritSizeFlag = 0x10;
			private static byte GetInheritFlags(IFontDescriptor descriptor) {
				byte by = 0;
				if(descriptor.IsItalic) by |= InheritStyleFlag;
				if(descriptor.IsSerif) by |= InheritWeightFlag;
				if(descriptor.IsFixedPitch) by |= InheritFallbackFlag;
				if(descriptor.IsSymbolic) by |= InheritSizeFlag;
				return by;
			}
			int IComparer.Compare(object a, object b) {
				IFontDescriptor x, y;
				if((x = a as IFontDescriptor) != null && (y = b as IFontDescriptor) != null) {
					int result; FontFamily[] yFamilies, xFamilies;
					// Families are compared first, by count and then element by element. A
					// descriptor with a null family array orders before one with families.
					if((xFamilies = x.Families) != null) {
						if((yFamilies = y.Families) == null) return 1;
						if((result = xFamilies.Length.CompareTo(yFamilies.Length)) != 0) return result;
						for(int g=0; g<xFamilies.Length; g++) if((result = xFamilies[g].CompareTo(yFamilies[g])) != 0) return result;
					}
					else return -1;
					// The four inherit flags are packed into one byte and compared together. Two
					// descriptors differing only in which values they inherit are therefore
					// distinct keys.
					if((result = GetInheritFlags(x).CompareTo(GetInheritFlags(y))) != 0) return result;
					if((result = x.Weight.CompareTo(y.Weight)) != 0) return result;
					if((result = x.Style.CompareTo(y.Style)) != 0) return result;
					if((result = x.Size.CompareTo(y.Size)) != 0) return result;
					if((result = x.IsBoldDescriptor.CompareTo(y.IsBoldDescriptor)) != 0) return result;
				}
				return 0;
			}
			/// <summary>
			/// Hashes on the first family only, matching FontInstance.GetHashCode. Every field that
			/// Compare checks beyond it only separates entries within a bucket.
			/// </summary>
			int IHashCodeProvider.GetHashCode(object obj) {
				IFontDescriptor descriptor;
				return (descriptor = obj as IFontDescriptor) != null && descriptor.Families != null && descriptor.Families.Length > 0 ? descriptor.Families[0].GetHashCode() : 0;
			}
		}
		//============================================================================
		public FontInstanceCache(IFontDescriptor defaultDescriptor) { if(defaultDescriptor != null) defaultInstance = this[defaultDescriptor]; }
		private FontInstance defaultInstance;
		public FontInstance Default { get { return defaultInstance; } }
		//----------------------------------------------------------------------------
		private Hashtable instances = new Hashtable(Comparer, Comparer);
		public FontInstance this[IFontDescriptor descriptor] { get {
			FontInstance instance;
			if((instance = instances[descriptor] as FontInstance) == null) instances[descriptor] = instance = new FontInstance(descriptor, this);
			return instance;
		} }
		public FontInstance this[FontInstance parent, IFontDescriptor descriptor] { get {
			FontInstance created, cached;
			// A null parent falls back to Default. Descriptors that inherit from a null default
			// then reach the parent-null branch for size only.
			if(parent == null) parent = defaultInstance;
			if(descriptor != null) {
				// Builds a candidate and looks it up by value through Comparer. Equal derived
				// fonts from different parents then share one cached object, and the candidate
				// itself becomes the entry when it is new.
				if((cached = instances[created = new FontInstance(parent, descriptor, this)] as FontInstance) == null) instances[created] = cached = created;
				return cached;
			}
			else return parent;
		} }
		//============================================================================
	}
//============================================================================
#pragma warning restore 169
#pragma warning restore 219
#pragma warning restore 414
#pragma warning restore 1692
}
