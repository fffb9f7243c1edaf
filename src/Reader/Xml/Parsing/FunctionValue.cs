using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A function call in a property value, such as body-start() or from-parent(font-size)
	/// (type -8). Its value comes from the handler the context gives for the function's name; a
	/// context without one gives none (NaN).
	/// </summary>
	internal class FunctionValue : IXmlAttribute
	{
		private QualifiedName name;
		private IXmlAttribute[] arguments;

		public FunctionValue(QualifiedName name, IXmlAttribute[] arguments)
		{
			this.name = name;
			this.arguments = arguments;
		}

		public int Type
		{
			get { return -8; }
		}

		/// <summary>
		/// The function's result in the context, or the call itself when the context has no
		/// handler for it.
		/// </summary>
		public IXmlAttribute Convert(IXmlContext context)
		{
			AttributeHandler handler = context == null ? null : context.GetHandler(name);
			if(handler == null)
				return this;
			IXmlAttribute result = handler(arguments);
			return result == null ? this : result;
		}

		public NumericAttribute Apply(IXmlContext context, double value)
		{
			IXmlAttribute result = Convert(context);
			if(result == this)
				return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
			return result.Apply(context, value);
		}

		public NumericAttribute Apply(IXmlContext context, QualifiedName enclosure)
		{
			IXmlAttribute result = Convert(context);
			if(result == this)
				return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
			return result.Apply(context, enclosure);
		}

		public NumericAttribute Apply(IXmlContext context, QualifiedName enclosure, QualifiedName point)
		{
			IXmlAttribute result = Convert(context);
			if(result == this)
				return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
			return result.Apply(context, enclosure, point);
		}

		public double Measure(IXmlContext context, QualifiedName enclosure)
		{
			return Apply(context, enclosure).Measure();
		}

		public bool IsCompatible(IXmlAttribute other)
		{
			return other is FunctionValue && ((FunctionValue)other).name == name;
		}

		public override string ToString()
		{
			string[] texts = new string[arguments.Length];
			for(int i = 0; i < texts.Length; i++)
				texts[i] = arguments[i].ToString();
			return name.Name + "(" + string.Join(", ", texts) + ")";
		}
	}
}
