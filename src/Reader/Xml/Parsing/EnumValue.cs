using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A keyword value of a property. Type is the keyword's code in the property's own table, so
	/// callers test a property for a keyword by its Type.
	/// </summary>
	internal class EnumValue : IXmlAttribute
	{
		private int code;
		private string keyword;

		public EnumValue(int code, string keyword)
		{
			this.code = code;
			this.keyword = keyword;
		}

		public int Type
		{
			get { return code; }
		}

		public IXmlAttribute Convert(IXmlContext context)
		{
			return this;
		}

		/// <summary>
		/// A keyword is no length: every Apply gives NaN.
		/// </summary>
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
			return other is EnumValue && other.Type == code;
		}

		public override string ToString()
		{
			return keyword;
		}
	}
}
