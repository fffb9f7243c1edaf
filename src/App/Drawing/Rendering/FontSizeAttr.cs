using System;
using System.Globalization;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A font size in points. Written sizes are measured against a base size: small and big are
	/// 0.8 and 1.2 of it, an em, a percentage or a bare number a share of it, other units as
	/// they stand.
	/// </summary>
	internal class FontSizeAttr : XmlAttribute
	{
		private string text;
		private double value;

		public FontSizeAttr(XmlLoader owner, double size, bool absolute) : base(owner, size.ToString(CultureInfo.InvariantCulture) + "pt", absolute)
		{
			value = size;
		}

		public FontSizeAttr(XmlLoader owner, string size, bool absolute) : base(owner, size, absolute)
		{
			value = Measure(10);
		}

		public FontSizeAttr(XmlLoader owner, string size, double baseSize) : base(owner, size)
		{
			value = Measure(baseSize);
		}

		public FontSizeAttr(XmlLoader owner, string size, double baseSize, bool absolute) : base(owner, size, absolute)
		{
			value = Measure(baseSize);
		}

		protected override void Initialize()
		{
			text = "normal";
		}

		protected override void Parse(string size)
		{
			text = size.Trim();
		}

		private double Measure(double baseSize)
		{
			switch(text)
			{
				case "small": return baseSize * 0.8;
				case "normal": return baseSize;
				case "big": return baseSize * 1.2;
			}
			Measure measure = new Measure(text, owner);
			return measure.IsAuto ? baseSize : measure.ToDouble(baseSize, baseSize);
		}

		public double Value
		{
			get { return value; }
		}
	}
}
