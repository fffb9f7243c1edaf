using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A length or number attribute. Value is the number in points (a bare number as it stands,
	/// an em or a percentage of a one-point font), ToDouble measures it against a font.
	/// </summary>
	internal class LengthAttribute : XmlAttribute
	{
		protected Measure measure;

		public LengthAttribute(XmlLoader owner) : base(owner)
		{
		}

		public LengthAttribute(XmlLoader owner, string value) : base(owner, value)
		{
		}

		public LengthAttribute(XmlLoader owner, string value, string name) : base(owner, value, name)
		{
		}

		protected override void Initialize()
		{
			measure = new Measure("0", null);
		}

		protected override void Parse(string value)
		{
			measure = new Measure(value, owner);
		}

		public double Value
		{
			get { return measure.Unit == Measure.Units.None ? measure.Value : measure.ToDouble(1, 1); }
		}

		public double ToDouble(double size, double em, params double[] fallback)
		{
			return measure.ToDouble(size, em, fallback);
		}
	}
}
