/*
 * Holds a page's width, height and four crop margins, each as a length in points paired with the
 * unit string used to show and save it. Load and Save map these values to attributes of a "page"
 * config element. The ConfigProperty and Unit attributes describe the same values to the
 * configuration framework and the property grid, where Crops shows the four margins as one
 * shorthand string. PageSizeConverter shows a whole PageSettings as the name of a matching preset
 * and offers the preset list that GetNames and FromName build.
 */
using System;
using System.Collections;
using System.ComponentModel;

using App.Core;

namespace App.Drawing.Document {
	[TypeConverter(typeof(PageSettings.PageSizeConverter))]
	internal class PageSettings: ConfigNode {
		public PageSettings() {
		}

		/// <summary>
		/// Only links the template as ParentNode; no values are copied, which is what CopyFrom is
		/// for.
		/// </summary>
		public PageSettings(PageSettings template) {
			ParentNode = template;
		}

		/// <summary>
		/// This node has no children: every name yields null.
		/// </summary>
		public override ConfigNode GetChild(string name) {
			return null;
		}

		#region 自定义序列化

		protected override void Load(ConfigElement element) {
			// 读page属性
			ConfigElement page = element.GetElement("page", false);
			// A missing page element leaves all values unchanged. Each attribute is optional,
			// since empty text is skipped, and any exception while parsing or setting is
			// swallowed, so a bad value keeps the previous one.
			if (page != null) {
				string text;
				text = page["width"];
				if (text.Length > 0) {
					try {
						// Goes through the public setter, so the range check applies: text giving
						// 0.05 pt throws inside and width keeps its old value.
						Width = BoolConverter.ParseLength(text, out widthUnits);
					} catch {
					}
				}
				
				text = page["height"];
				if (text.Length > 0) {
					try {
						Height = BoolConverter.ParseLength(text, out heightUnits);
					} catch {
					}
				}
				
				text = page["crop-top"];
				if (text.Length > 0) {
					try {
						CropTop = BoolConverter.ParseLength(text, out cropTopUnits);
					} catch {
					}
				}
				
				text = page["crop-right"];
				if (text.Length > 0) {
					try {
						CropRight = BoolConverter.ParseLength(text, out cropRightUnits);
					} catch {
					}
				}

				text = page["crop-bottom"];
				if (text.Length > 0) {
					try {
						CropBottom = BoolConverter.ParseLength(text, out cropBottomUnits);
					} catch {
					}
				}

				text = page["crop-left"];
				if (text.Length > 0) {
					try {
						CropLeft = BoolConverter.ParseLength(text, out cropLeftUnits);
					} catch {
					}
				}
			}
		}

		/// <summary>
		/// Writes all six lengths with their units every time, whether or not Load found them.
		/// </summary>
		protected override void Save(ConfigElement element) {
			// 写page属性
			element.GetElement("page").GetAttribute("width").Value = BoolConverter.ToString(width, widthUnits);
			element.GetElement("page").GetAttribute("height").Value = BoolConverter.ToString(height, heightUnits);
			element.GetElement("page").GetAttribute("crop-top").Value = BoolConverter.ToString(cropTop, cropTopUnits);
			element.GetElement("page").GetAttribute("crop-right").Value = BoolConverter.ToString(cropRight, cropRightUnits);
			element.GetElement("page").GetAttribute("crop-bottom").Value = BoolConverter.ToString(cropBottom, cropBottomUnits);
			element.GetElement("page").GetAttribute("crop-left").Value = BoolConverter.ToString(cropLeft, cropLeftUnits);
		}

		#endregion

		/// <summary>
		/// Copies raw fields, so the Width and Height range checks are bypassed; a null source
		/// changes nothing.
		/// </summary>
		public void CopyFrom(PageSettings other) {
			if (other != null) {
				width = other.width;
				widthUnits = other.widthUnits;
				height = other.height;
				heightUnits = other.heightUnits;
				cropTop = other.cropTop;
				cropTopUnits = other.cropTopUnits;
				cropRight = other.cropRight;
				cropRightUnits = other.cropRightUnits;
				cropBottom = other.cropBottom;
				cropBottomUnits = other.cropBottomUnits;
				cropLeft = other.cropLeft;
				cropLeftUnits = other.cropLeftUnits;
			}
		}

		#region 属性

		/// <summary>
		/// Each Unit factor is points per unit, with 1 in = 72 pt and 1 mm = 72/25.4 ≈ 2.8346 pt,
		/// cm being ten times that; the value itself is stored in points and its unit under
		/// width.units.
		/// </summary>
		[ConfigurableObject.ConfigProperty(Key="width", Type=ConfigurableObject.ConfigValueKind.Length), ConfigurableObject.Unit("pt", 1.0), ConfigurableObject.Unit("mm", 2.834645669291339), ConfigurableObject.Unit("cm", 28.346456692913385), ConfigurableObject.Unit("in", 72.0), ConfigurableObject.Unit("px", 0.7443), ConfigurableObject.UnitsProperty("width.units")]
		[Category("Page Setup"), ConfigurableObject.DisplayName("Page Width"), Description("Default width of page.")]
		public double Width {
			get {
				return width;
			}
			set {
				// The negated comparisons also reject NaN, since any comparison with NaN is false;
				// 0.1 and 100000 are accepted, 0.09 and 100001 throw ArgumentException.
				if (!(value >= 0.1)) {
					throw new ArgumentException("Page width must be non-less than 0.1pt.");
				}
				if (!(value <= 100000)) {
					throw new ArgumentException("Page width must be non-greater than 100000pt.");
				}
				width = value;
			}
		}

		[Browsable(false), ConfigurableObject.ConfigProperty(Key="width.units")]
		private string WidthUnits {
			get {
				return widthUnits;
			}
			set {
				widthUnits = value;
			}
		}

		[ConfigurableObject.ConfigProperty(Key="height", Type=ConfigurableObject.ConfigValueKind.Length), ConfigurableObject.Unit("pt", 1.0), ConfigurableObject.Unit("mm", 2.834645669291339), ConfigurableObject.Unit("cm", 28.346456692913385), ConfigurableObject.Unit("in", 72.0), ConfigurableObject.Unit("px", 0.7443), ConfigurableObject.UnitsProperty("height.units")]
		[Category("Page Setup"), ConfigurableObject.DisplayName("Page Height"), Description("Default height of page.")]
		public double Height {
			get {
				return height;
			}
			set {
				// Same accepted range and NaN rejection as Width.
				if (!(value >= 0.1)) {
					throw new ArgumentException("Page height must be non-less than 0.1pt.");
				}
				if (!(value <= 100000)) {
					throw new ArgumentException("Page height must be non-greater than 100000pt.");
				}
				height = value;
			}
		}
		
		[Browsable(false), ConfigurableObject.ConfigProperty(Key="height.units")]
		private string HeightUnits {
			get {
				return heightUnits;
			}
			set {
				heightUnits = value;
			}
		}

		/// <summary>
		/// Crop margins have no range check, so negative values are stored as given; Repaint makes
		/// a property grid redraw so that the combined Crops row follows the change.
		/// </summary>
		[ConfigurableObject.ConfigProperty(Key="crop-top", Group="crop", Type=ConfigurableObject.ConfigValueKind.Length), ConfigurableObject.Unit("pt", 1.0), ConfigurableObject.Unit("mm", 2.834645669291339), ConfigurableObject.Unit("cm", 28.346456692913385), ConfigurableObject.Unit("in", 72.0), ConfigurableObject.Unit("px", 0.7443), ConfigurableObject.UnitsProperty("crop-top.units")]
		[Category("Page Setup"), ConfigurableObject.DisplayName("Crop Top"), Description("Default crop-top of page.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public double CropTop {
			get {
				return cropTop;
			}
			set {
				cropTop = value;
			}
		}
		
		[Browsable(false), ConfigurableObject.ConfigProperty(Key="crop-top.units")]
		private string CropTopUnits {
			get {
				return cropTopUnits;
			}
			set {
				cropTopUnits = value;
			}
		}

		[ConfigurableObject.ConfigProperty(Key="crop-right", Group="crop", Type=ConfigurableObject.ConfigValueKind.Length), ConfigurableObject.Unit("pt", 1.0), ConfigurableObject.Unit("mm", 2.834645669291339), ConfigurableObject.Unit("cm", 28.346456692913385), ConfigurableObject.Unit("in", 72.0), ConfigurableObject.Unit("px", 0.7443), ConfigurableObject.UnitsProperty("crop-right.units")]
		[Category("Page Setup"), ConfigurableObject.DisplayName("Crop Right"), Description("Default crop-right of page.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public double CropRight {
			get {
				return cropRight;
			}
			set {
				cropRight = value;
			}
		}

		[Browsable(false), ConfigurableObject.ConfigProperty(Key="crop-right.units")]
		private string CropRightUnits {
			get {
				return cropRightUnits;
			}
			set {
				cropRightUnits = value;
			}
		}

		[ConfigurableObject.ConfigProperty(Key="crop-bottom", Group="crop", Type=ConfigurableObject.ConfigValueKind.Length), ConfigurableObject.Unit("pt", 1.0), ConfigurableObject.Unit("mm", 2.834645669291339), ConfigurableObject.Unit("cm", 28.346456692913385), ConfigurableObject.Unit("in", 72.0), ConfigurableObject.Unit("px", 0.7443), ConfigurableObject.UnitsProperty("crop-bottom.units")]
		[Category("Page Setup"), ConfigurableObject.DisplayName("Crop Bottom"), Description("Default crop-bottom of page.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public double CropBottom {
			get {
				return cropBottom;
			}
			set {
				cropBottom = value;
			}
		}

		[Browsable(false), ConfigurableObject.ConfigProperty(Key="crop-bottom.units")]
		private string CropBottomUnits {
			get {
				return cropBottomUnits;
			}
			set {
				cropBottomUnits = value;
			}
		}

		[ConfigurableObject.ConfigProperty(Key="crop-left", Group="crop", Type=ConfigurableObject.ConfigValueKind.Length), ConfigurableObject.Unit("pt", 1.0), ConfigurableObject.Unit("mm", 2.834645669291339), ConfigurableObject.Unit("cm", 28.346456692913385), ConfigurableObject.Unit("in", 72.0), ConfigurableObject.Unit("px", 0.7443), ConfigurableObject.UnitsProperty("crop-left.units")]
		[Category("Page Setup"), ConfigurableObject.DisplayName("Crop Left"), Description("Default crop-left of page.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public double CropLeft {
			get {
				return cropLeft;
			}
			set {
				cropLeft = value;
			}
		}

		[Browsable(false), ConfigurableObject.ConfigProperty(Key="crop-left.units")]
		private string CropLeftUnits {
			get {
				return cropLeftUnits;
			}
			set {
				cropLeftUnits = value;
			}
		}

		/// <summary>
		/// Reverses the Unit factors by dividing points by points per unit: 7.443 with "px" gives
		/// 10, and 28.346456692913385 with "cm" gives 1. "pt", null and any unknown unit leave the
		/// value in points, and the unit string is appended as given.
		/// </summary>
		private string FormatLength(double length, string unit) {
			switch (unit) {
			case "mm":
				length /= 2.834645669291339;
				break;
			case "cm":
				length /= 28.346456692913385;
				break;
			case "in":
				length /= 72;
				break;
			case "px":
				length /= 0.7443;
				break;
			}

			return BoolConverter.ToString(length, 2) + unit;
		}

		[ConfigurableObject.ConfigProperty(Key="crop", Composite=true)]
		[Category("Page Setup"), ConfigurableObject.DisplayName("Page Crops"), Description("Default crops of page.")]
		private string Crops {
			get {
				string top = FormatLength(cropTop, cropTopUnits);
				string right = FormatLength(cropRight, cropRightUnits);
				string bottom = FormatLength(cropBottom, cropBottomUnits);
				string left = FormatLength(cropLeft, cropLeftUnits);
				
				// Compares formatted strings, so values that format alike count as equal. Output
				// order is top, right, bottom, left: one value when all four match, two when left
				// equals right and top equals bottom, three when only left equals right, otherwise
				// four. The defaults, 11.1645 px top and bottom (15) and 7.443 px left and right
				// (10), give two values.
				if (left == right) {
					if (top == bottom) {
						if (top == right) {
							return top;
						}

						return string.Format("{0} {1}", top, right);
					}

					return string.Format("{0} {1} {2}", top, right, bottom);
				}
				
				return string.Format("{0} {1} {2} {3}", top, right, bottom, left);
			}
			set {
			}
		}

		[ConfigurableObject.ConfigSupport(Property="crop", Kind=ConfigurableObject.ConfigSupportKind.CanConvertFrom)]
		private bool CanConvertCropsFrom(PropertyDescriptor property, ITypeDescriptorContext context, Type sourceType, out bool useDefault) {
			// Only string input is claimed for the crop composite; any other source type is handed
			// back with useDefault true.
			if (sourceType == typeof(string)) {
				useDefault = false;
				return true;
			} else {
				useDefault = true;
				return false;
			}
		}

		#endregion

		#region 转换器

		/// <summary>
		/// Expandable, so the individual properties stay editable in a grid while the collapsed row
		/// shows or accepts a preset name.
		/// </summary>
		internal class PageSizeConverter: ExpandableObjectConverter {
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				if (destinationType == typeof(string)) {
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
				if (destinationType == typeof(string)) {
					PageSettings settings = value as PageSettings;
					if (settings != null) {
						foreach (string name in PageSettings.GetNames()) {
							PageSettings preset = PageSettings.FromName(name);
							// All six lengths must match within 0.001 and units are ignored; the
							// first match in GetNames order wins. Default-constructed settings
							// match A4, while a width of 600 matches nothing.
							if (Math.Abs(preset.width - settings.width) < 0.001 && Math.Abs(preset.height - settings.height) < 0.001 && Math.Abs(preset.cropTop - settings.cropTop) < 0.001 && Math.Abs(preset.cropRight - settings.cropRight) < 0.001 && Math.Abs(preset.cropBottom - settings.cropBottom) < 0.001 && Math.Abs(preset.cropLeft - settings.cropLeft) < 0.001) {
								return name;
							}
						}
					}
					// Also reached when value is not a PageSettings.
					return string.Empty;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
				if (sourceType == typeof(string)) {
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
				if (value is string) {
					// An unknown name yields null, from FromName's default branch.
					return PageSettings.FromName((string) value);
				}
				return base.ConvertFrom(context, culture, value);
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
				return true;
			}

			/// <summary>
			/// Exclusive, so the grid offers only the presets and no free text.
			/// </summary>
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
				return true;
			}

			/// <summary>
			/// Builds new instances on every call, so editing one of them never alters a preset.
			/// </summary>
			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
				ArrayList list = new ArrayList();
				foreach (string name in PageSettings.GetNames()) {
					list.Add(PageSettings.FromName(name));
				}
				return new TypeConverter.StandardValuesCollection(list);
			}
		}

		/// <summary>
		/// Builds a new instance per call and returns null for any other name. Values are points:
		/// Letter is 612 / 72 = 8.5 by 792 / 72 = 11 in, and A4's width is 595.2755905511811 /
		/// 2.834645669291339 = 210 mm. The unit strings only choose how values are shown. Fields
		/// are set directly, bypassing the range checks, and ParentNode stays unset. Crops of
		/// 11.1645 and 7.443 px come to 15 and 10 px, while Ledger and Legal have none.
		/// </summary>
		private static PageSettings FromName(string name) {
			switch (name) {
			case "A3":
				return new PageSettings{ width = 841.88976377952756, widthUnits = "cm", height = 1190.5511811023622, heightUnits = "cm", cropTop = 11.1645, cropTopUnits = "px", cropRight = 7.443, cropRightUnits = "px", cropBottom = 11.1645, cropBottomUnits = "px", cropLeft = 7.443, cropLeftUnits = "px" };
			case "A4":
				return new PageSettings{ width = 595.2755905511811, widthUnits = "cm", height = 841.88976377952756, heightUnits = "cm", cropTop = 11.1645, cropTopUnits = "px", cropRight = 7.443, cropRightUnits = "px", cropBottom = 11.1645, cropBottomUnits = "px", cropLeft = 7.443, cropLeftUnits = "px" };
			case "A5":
				return new PageSettings{ width = 420.94488188976378, widthUnits = "cm", height = 595.27559055118104, heightUnits = "cm", cropTop = 11.1645, cropTopUnits = "px", cropRight = 7.443, cropRightUnits = "px", cropBottom = 11.1645, cropBottomUnits = "px", cropLeft = 7.443, cropLeftUnits = "px" };
			case "B5":
				return new PageSettings{ width = 515.90551181102356, widthUnits = "cm", height = 729.07086614173231, heightUnits = "cm", cropTop = 11.1645, cropTopUnits = "px", cropRight = 7.443, cropRightUnits = "px", cropBottom = 11.1645, cropBottomUnits = "px", cropLeft = 7.443, cropLeftUnits = "px" };
			case "Ledger":
				return new PageSettings{ width = 790.8661417322834, widthUnits = "cm", height = 1224.5669291338584, heightUnits = "cm", cropTop = 0, cropTopUnits = "px", cropRight = 0, cropRightUnits = "px", cropBottom = 0, cropBottomUnits = "px", cropLeft = 0, cropLeftUnits = "px" };
			case "Letter":
				return new PageSettings{ width = 612, widthUnits = "in", height = 792, heightUnits = "in", cropTop = 11.1645, cropTopUnits = "px", cropRight = 7.443, cropRightUnits = "px", cropBottom = 11.1645, cropBottomUnits = "px", cropLeft = 7.443, cropLeftUnits = "px"};
			case "Legal":
				return new PageSettings{ width = 612, widthUnits = "in", height = 1008, heightUnits = "in", cropTop = 0, cropTopUnits = "px", cropRight = 0, cropRightUnits = "px", cropBottom = 0, cropBottomUnits = "px", cropLeft = 0, cropLeftUnits = "px" };
			default:
				break;
			}

			return null;
		}

		/// <summary>
		/// This order sets the list order and which name ConvertTo prefers. Every name needs a case
		/// in FromName: otherwise GetStandardValues adds null, and ConvertTo fails reading
		/// preset.width.
		/// </summary>
		private static string[] GetNames() {
			return new string[]{"A3", "A4", "A5", "B5", "Letter", "Ledger", "Legal"};
		}

		#endregion

		/// <summary>
		/// These defaults equal the A4 preset, so a new PageSettings converts to "A4".
		/// </summary>
		private double width = 595.2755905511811;
		private string widthUnits = "cm";
		private double height = 841.88976377952756;
		private string heightUnits = "cm";
		private double cropTop = 11.1645;
		private string cropTopUnits = "px";
		private double cropRight = 7.443;
		private string cropRightUnits = "px";
		private double cropBottom = 11.1645;
		private string cropBottomUnits = "px";
		private double cropLeft = 7.443;
		private string cropLeftUnits = "px";

	}
}
