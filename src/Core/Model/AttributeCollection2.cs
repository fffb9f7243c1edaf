using System;

namespace Core.Model {
	/// <summary>
	/// Parsed attribute values by key
	/// </summary>
	internal class AttributeCollection2 : System.Collections.IEnumerable {

		public virtual void Add( ElementDefinition key, CssValue value ) {
			// A key added again takes the later value, as a later declaration overrides an
			// earlier one (a longhand after its shorthand).
			table[key] = value;
		}

		public CssValue this[ElementDefinition key] {
			get {
				return table[key] as CssValue;
			}
		}

		public int Count {
			get {
				return table.Count;
			}
		}

		public bool Contains( ElementDefinition key ) {
			return table.Contains( key );
		}

		public void Clear() {
			table.Clear();
		}

		public System.Collections.IEnumerator GetEnumerator() {
			return table.GetEnumerator();
		}

		private System.Collections.Hashtable table = new System.Collections.Hashtable();

		//***********************
		//  Empty
		//***********************

		internal class Empty : AttributeCollection2 {
			/// <summary>
			/// The shared empty collection refuses every Add with an InvalidOperationException.
			/// </summary>
			public override void Add( ElementDefinition key, CssValue value ) {
				throw new InvalidOperationException();
			}
		}
	}
}
