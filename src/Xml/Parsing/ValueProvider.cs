using System;
using Core.Xml;

namespace Xml.Parsing {
	/// <summary>
	/// The context attribute values are resolved in: it turns em into points by its font size and
	/// leaves names, functions and other values unresolved. Subclasses supply what a particular
	/// place in a document knows (GetValue tells which element is being resolved).
	/// </summary>
	internal class ValueProvider : IXmlContext {

		private double fontSize = 12;

		public double FontSize {
			get { return fontSize; }
			set { fontSize = value; }
		}

		public virtual NumericAttribute Resolve( ref NumericAttribute value ) {
			if( value.Unit == NumericAttribute.LengthKind.Em ) {
				value = new NumericAttribute( value.Value * fontSize, NumericAttribute.LengthKind.Point );
			}
			return value;
		}

		public virtual IXmlAttribute Resolve( IXmlKeyAttribute key ) {
			return key;
		}

		public virtual Core.Xml.AttributeHandler GetHandler( QualifiedName name ) {
			return null;
		}

		public virtual double GetDouble( QualifiedName name ) {
			return double.NaN;
		}

		public virtual object GetValue() {
			return null;
		}
	}
}
