/*
 * An attribute that keeps the raw text unchanged and is the default product of
 * Factory.ParseAttributeDefault. Convert returns the attribute itself, every numeric Apply and
 * Measure gives NaN, and IsCompatible is always false.
 */
using System;
using Core.Xml;

namespace Xml.Parsing {
	/// <summary>
	/// 文字列属性
	/// </summary>
	internal class String : IXmlStringAttribute, IXmlAttribute {

		//*****************
		//  Field
		//*****************

		protected string value;

		//*****************
		//  Construct
		//*****************

		public String( string value ) {
			this.value = value;
		}

		//*****************

		public string Value {
			get {
				return value;
			}
		}

		int IXmlAttribute.Type {
			get {
				return -6;
			}
		}

		IXmlAttribute IXmlAttribute.Convert( IXmlContext Fc ) {
			return this;
		}

		NumericAttribute IXmlAttribute.Apply( IXmlContext Fc, double percentage ) {
			// 不正
			return new NumericAttribute( double.NaN, NumericAttribute.LengthKind.None );
		}

		NumericAttribute IXmlAttribute.Apply( IXmlContext Fc, QualifiedName enclosure ) {
			// 不正
			return new NumericAttribute( double.NaN, NumericAttribute.LengthKind.None );
		}

		NumericAttribute IXmlAttribute.Apply( IXmlContext Fc, QualifiedName enclosure, QualifiedName point ) {
			// 不正
			return new NumericAttribute( double.NaN, NumericAttribute.LengthKind.None );
		}

		double IXmlAttribute.Measure( IXmlContext Fc, QualifiedName enclosure ) {
			return double.NaN;
		}

		bool IXmlAttribute.IsCompatible( IXmlAttribute V ) {
			// Never compatible with anything, not even another String holding the same text.
			return false;
		}

		//*********************

		public override string ToString() {
			// Returns the stored text exactly as it was read.
			return value;
		}

	}
}
