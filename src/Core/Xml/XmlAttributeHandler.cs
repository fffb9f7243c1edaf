using System;

namespace Core.Xml
{
	internal interface IXmlAttribute
	{
		int Type { get; }

		IXmlAttribute Convert( IXmlContext context );

		/// <summary>
		/// Each Apply returns a new NumericAttribute.
		/// </summary>
		NumericAttribute Apply( IXmlContext context, double value );
		NumericAttribute Apply( IXmlContext context, AttributeName name );
		NumericAttribute Apply( IXmlContext context, AttributeName name, AttributeName key );

		double Measure( IXmlContext context, AttributeName name );

		bool IsCompatible( IXmlAttribute other );
	}

	internal delegate IXmlAttribute AttributeHandler( IXmlAttribute[] args );

	internal interface IXmlContext
	{
		/// <summary>
		/// value is passed by ref so the implementation can replace it.
		/// </summary>
		NumericAttribute Resolve( ref NumericAttribute value );

		IXmlAttribute Resolve( IXmlKeyAttribute key );

		AttributeHandler GetHandler( AttributeName name );

		double GetDouble( AttributeName name );

		object GetValue();
	}

	internal interface IXmlBooleanAttribute : IXmlAttribute
	{
		bool Value { get; }
	}

	internal interface IXmlKeyAttribute : IXmlAttribute
	{
		AttributeName Key { get; }
	}

	internal interface IXmlStringAttribute : IXmlAttribute
	{
		string Value { get; }
	}

	/// <summary>
	/// The indexer and Remove are keyed by AttributeName, one value per name.
	/// </summary>
	internal interface IXmlAttributeCollection
	{
		void Add( AttributeName name, IXmlAttribute value );

		int Count { get; }

		void Remove( AttributeName name );

		IXmlAttribute this[ AttributeName name ]{ get; set; }

		NameDictionary Names { get; }

		/// <summary>
		/// Clone returns a separate collection.
		/// </summary>
		IXmlAttributeCollection Clone();
	}
}
