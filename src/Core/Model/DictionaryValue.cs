/*
 * Holds style values keyed by Tag and reports itself as a composite value. Reading a missing key
 * returns null, and setting an existing key replaces its value.
 */
using System;
using Publishing;

namespace Core.Model {
	/// <summary>
	/// Values keyed by tag
	/// </summary>
	internal class DictionaryValue : CssValue
	{
		private System.Collections.Hashtable table;

		public DictionaryValue() {
			table = new System.Collections.Hashtable();
		}

		public CssValue this[Tag key] {
			get 
			{
				return (CssValue)table[key];
			}
			set 
			{
				table[key] = value;
			}
		}

		public int Type {
			get {
				return ValueTypes.Composit;
			}
		}
	}
}
