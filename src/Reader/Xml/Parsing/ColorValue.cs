using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A colour property value (type -3): red, green, blue and alpha as bytes.
	/// </summary>
	internal class ColorValue : IXmlAttribute
	{
		private byte r;
		private byte g;
		private byte b;
		private byte a;

		public ColorValue(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public byte R
		{
			get { return r; }
		}

		public byte G
		{
			get { return g; }
		}

		public byte B
		{
			get { return b; }
		}

		public byte A
		{
			get { return a; }
		}

		public int Type
		{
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
			return other is ColorValue;
		}

		public override string ToString()
		{
			return "#" + r.ToString("x2") + g.ToString("x2") + b.ToString("x2");
		}
	}
}
