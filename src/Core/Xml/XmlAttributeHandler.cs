/*
 * Defines typed XML attributes and the context that resolves them. An IXmlAttribute reports an int
 * Type, converts itself within a context, and yields NumericAttribute results from a number or
 * from qualified names. It can also measure a named value and test compatibility with another
 * attribute. IXmlContext resolves numeric values and keyed attributes, and hands out
 * AttributeHandler delegates by name, each combining an array of attributes into one. Boolean, key
 * and string variants add a typed Value or Key.
 */
using System;

namespace Core.Xml
{
	internal interface IXmlAttribute
	{
		int Type { get; }

		IXmlAttribute Convert( IXmlContext context );

		NumericAttribute Apply( IXmlContext context, double value );
		NumericAttribute Apply( IXmlContext context, QualifiedName name );
		NumericAttribute Apply( IXmlContext context, QualifiedName name, QualifiedName key );

		double Measure( IXmlContext context, QualifiedName name );

		bool IsCompatible( IXmlAttribute other );
	}

	internal delegate IXmlAttribute AttributeHandler( IXmlAttribute[] args );

	internal interface IXmlContext
	{
		/// <summary>
		/// The ref parameter lets the context replace the caller's value in place as well as return
		/// a result.
		/// </summary>
		NumericAttribute Resolve( ref NumericAttribute value );

		IXmlAttribute Resolve( IXmlKeyAttribute key );

		AttributeHandler GetHandler( QualifiedName name );

		double GetDouble( QualifiedName name );

		object GetValue();
	}

	internal interface IXmlBooleanAttribute : IXmlAttribute
	{
		bool Value { get; }
	}

	internal interface IXmlKeyAttribute : IXmlAttribute
	{
		QualifiedName Key { get; }
	}

	internal interface IXmlStringAttribute : IXmlAttribute
	{
		string Value { get; }
	}

	/// <summary>
	/// The indexer and Remove are keyed by QualifiedName, one value per name.
	/// </summary>
	internal interface IXmlAttributeCollection
	{
		void Add( QualifiedName name, IXmlAttribute value );

		int Count { get; }

		void Remove( QualifiedName name );

		IXmlAttribute this[ QualifiedName name ]{ get; set; }

		NameDictionary Names { get; }

		IXmlAttributeCollection Clone();
	}
}
