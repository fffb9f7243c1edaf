/*
 * Holds a colour as four components and serves it as a property value. Create turns it into an
 * RgbColor for drawing, and Convert returns the same object. Each Apply and Measure yields NaN
 * because a colour has no length. Any two ColorValues are compatible, and ToString writes #rrggbb
 * without the alpha.
 */
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A colour property value (type -3): red, green, blue and alpha, each from 0 to 1.
	/// </summary>
	internal class ColorValue : IXmlAttribute
	{
		private double r;
		private double g;
		private double b;
		private double a;

		public ColorValue(double r, double g, double b, double a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public double R
		{
			get { return r; }
		}

		public double G
		{
			get { return g; }
		}

		public double B
		{
			get { return b; }
		}

		public double A
		{
			get { return a; }
		}

		/// <summary>
		/// The colour to paint with in the document.
		/// </summary>
		public Reader.Drawing.Colors.IColor Create(Reader.Drawing.XpsDrawingContext resources)
		{
			// The drawing context is not read; the result depends only on the four components.
			return new Reader.Drawing.Colors.RgbColor(r, g, b, a);
		}

		public int Type
		{
			// Type -3 marks a colour apart from the keyword codes that EnumValue uses as its Type.
			get { return -3; }
		}

		public IXmlAttribute Convert(IXmlContext context)
		{
			return this;
		}

		public NumericAttribute Apply(IXmlContext context, double value)
		{
			return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
		}

		public NumericAttribute Apply(IXmlContext context, QualifiedName name)
		{
			return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
		}

		public NumericAttribute Apply(IXmlContext context, QualifiedName name, QualifiedName key)
		{
			return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
		}

		public double Measure(IXmlContext context, QualifiedName name)
		{
			return double.NaN;
		}

		public bool IsCompatible(IXmlAttribute other)
		{
			// Compatibility ignores the components, so red and blue match.
			return other is ColorValue;
		}

		public override string ToString()
		{
			// Alpha is dropped here, so transparent prints as #000000.
			return "#" + Hex(r) + Hex(g) + Hex(b);
		}

		private static string Hex(double component)
		{
			// Scales back to 0..255 and rounds, then writes two lowercase hex digits: 0.5 gives
			// 127.5, which rounds to 128 and prints as "80".
			return ((int)System.Math.Round(component * 255)).ToString("x2");
		}
	}
}
