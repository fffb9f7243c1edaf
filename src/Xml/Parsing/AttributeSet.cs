using System;
using System.Collections;
using Core.Xml;

namespace Xml.Parsing {
	/// <summary>
	/// The attributes of one element, one value for each name of the set's declaration space.
	/// </summary>
	internal class AttributeSet : IXmlAttributeCollection, IEnumerable {

		private NameDictionary names;
		private Hashtable values = new Hashtable();

		public AttributeSet( NameDictionary names ) {
			this.names = names;
		}

		public void Add( QualifiedName name, IXmlAttribute value ) {
			values.Add( name, value );
		}

		public int Count {
			get { return values.Count; }
		}

		public void Remove( QualifiedName name ) {
			values.Remove( name );
		}

		public IXmlAttribute this[ QualifiedName name ] {
			get { return values[name] as IXmlAttribute; }
			set { values[name] = value; }
		}

		public NameDictionary Names {
			get { return names; }
		}

		public IXmlAttributeCollection Clone() {
			AttributeSet copy = new AttributeSet( names );
			copy.values = (Hashtable)values.Clone();
			return copy;
		}

		/// <summary>
		/// Enumerates DictionaryEntry pairs of name and value.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return values.GetEnumerator();
		}
	}
}
