using System;
using System.Collections;

namespace Core.Drawing.Document.Alt.Resources
{
	/// <summary>
	/// The resources of one kind, by the object they stand for. Entries are listed in the order
	/// they were added, so the writers number and write them in drawing order.
	/// </summary>
	internal class ResourceTable : IEnumerable
	{
		private Hashtable values = new Hashtable ();
		private ArrayList keys = new ArrayList ();

		public ResourceTable ()
		{
		}

		/// <summary>
		/// Null for a key not in the table; setting a key already there replaces its value in place.
		/// </summary>
		public object this[object key]
		{
			get {return values[key];}
			set
			{
				if (!values.ContainsKey (key))
					keys.Add (key);
				values[key] = value;
			}
		}

		public int Count
		{
			get {return keys.Count;}
		}

		public bool Contains (object key)
		{
			return values.ContainsKey (key);
		}

		/// <summary>
		/// Enumerates DictionaryEntry items.
		/// </summary>
		public IEnumerator GetEnumerator ()
		{
			ArrayList entries = new ArrayList (keys.Count);
			foreach (object key in keys)
				entries.Add (new DictionaryEntry (key, values[key]));
			return entries.GetEnumerator ();
		}
	}
}
