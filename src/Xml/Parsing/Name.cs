/*
 * An attribute value that names a QualifiedName and is resolved through an IXmlContext. The
 * numeric Apply calls resolve the name and delegate only when the resolved value reports type -1;
 * otherwise they return NaN with LengthKind.None. The name counts as compatible with any key
 * attribute whose text matches it.
 */
using System;
using Core.Xml;

namespace Xml.Parsing {
	
	/// <summary>
	/// クラス名属性
	/// </summary>
	internal class Name : IXmlKeyAttribute, IXmlAttribute
	{

		//*************
		//  Fields
		//*************

		protected readonly QualifiedName node;

		//*************
		//  Construct
		//*************

		public Name( QualifiedName className ) {
			node = className;
		}

		public Name( string className, NameDictionary root ) {
			// The name is looked up in the given dictionary when the attribute is created, not
			// when it is resolved.
			node = root[className];
		}

		//*********************
		//  Public method
		//*********************

		public QualifiedName Key {
			get {
				return node;
			}
		}

		//*********************

		int IXmlAttribute.Type {
			get {
				return -5;
			}
		}

		IXmlAttribute IXmlAttribute.Convert( IXmlContext Fc ) {
			if( Fc == null ) {
				// Without a context the attribute stays unresolved and is returned as is.
				return this;
			}
			return Fc.Resolve( this );
		}

		NumericAttribute IXmlAttribute.Apply( IXmlContext Fc, double percentage ) {
			if( Fc != null ) {
				IXmlAttribute value = Fc.Resolve( this );
				// Only a resolved value of type -1 is asked to compute; any other type ends in
				// NaN.
				if( value.Type == -1 ) {
					return value.Apply( Fc, percentage );
				}
			}
			return new NumericAttribute( double.NaN, NumericAttribute.LengthKind.None );
		}

		NumericAttribute IXmlAttribute.Apply( IXmlContext Fc, QualifiedName enclosure ) {
			if( Fc != null ) {
				IXmlAttribute value = Fc.Resolve( this );
				if( value.Type == -1 ) {
					return value.Apply( Fc, enclosure );
				}
			}
			return new NumericAttribute( double.NaN, NumericAttribute.LengthKind.None );
		}

		NumericAttribute IXmlAttribute.Apply( IXmlContext Fc, QualifiedName enclosure, QualifiedName point ) {
			if( Fc != null ) {
				IXmlAttribute value = Fc.Resolve( this );
				if( value.Type == -1 ) {
					return value.Apply( Fc, enclosure, point );
				}
			}
			return new NumericAttribute( double.NaN, NumericAttribute.LengthKind.None );
		}

		double IXmlAttribute.Measure( IXmlContext Fc, QualifiedName enclosure ) {
			// Measure does not resolve the name and always gives NaN.
			return double.NaN;
		}

		bool IXmlAttribute.IsCompatible( IXmlAttribute V ) {
			// Compares text rather than QualifiedName instances, so any IXmlKeyAttribute whose
			// ToString equals node.Name matches.
			return V is IXmlKeyAttribute && V.ToString() == node.Name;
		}

		//*********************

		public override string ToString() {
			return node.Name;
		}

	}
}
