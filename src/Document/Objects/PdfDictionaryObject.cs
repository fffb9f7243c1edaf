/*
 * A PDF dictionary stored as an OrderedDictionary keyed by the name's string, so the PdfName and
 * string overloads reach the same entries. Every change marks it modified, and new values go
 * through Adopt.
 */
using System.Collections;
using System.Collections.Specialized;
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// Keys keep their insertion order. The indexer follows references unless resolve is false;
	/// enumeration gives name/stored-item pairs, as the writer needs them.
	/// </summary>
	internal class PdfDictionaryObject : PdfValue, PdfDictionary
	{
		/// <summary>
		/// Values are stored as given, references included; resolving happens only when a value is
		/// read.
		/// </summary>
		private OrderedDictionary items = new OrderedDictionary();

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Dictionary; }
		}

		public PdfItem this[PdfName key]
		{
			get { return this[key.Value, true]; }
			set { this[key.Value] = value; }
		}

		/// <summary>
		/// Setting null removes the key.
		/// </summary>
		public PdfItem this[string key]
		{
			get { return this[key, true]; }
			set
			{
				if (value == null)
					items.Remove(key);
				else
					items[key] = Adopt(this, value);
				IsModified = true;
			}
		}

		public PdfItem this[PdfName key, bool resolve]
		{
			get { return this[key.Value, resolve]; }
		}

		public PdfItem this[string key, bool resolve]
		{
			get
			{
				// A missing key gives null, whether resolved or not.
				PdfItem item = (PdfItem)items[key];
				return resolve && item is PdfReference ? ((PdfReference)item).Resolve() : item;
			}
		}

		public PdfItem Remove(PdfName key)
		{
			return Remove(key.Value);
		}

		/// <summary>
		/// Gives back the stored item, unresolved, or null when the key was absent.
		/// </summary>
		public PdfItem Remove(string key)
		{
			PdfItem item = (PdfItem)items[key];
			items.Remove(key);
			IsModified = true;
			return item;
		}

		public void Clear()
		{
			items.Clear();
			IsModified = true;
		}

		public bool ContainsKey(PdfName key)
		{
			return items.Contains(key.Value);
		}

		public bool ContainsKey(string key)
		{
			return items.Contains(key);
		}

		/// <summary>
		/// Compares the stored items, with references unresolved, using Equals.
		/// </summary>
		public bool ContainsValue(PdfItem value)
		{
			foreach (object item in items.Values)
				if (item.Equals(value))
					return true;
			return false;
		}

		public ICollection Keys
		{
			get { return items.Keys; }
		}

		public ICollection Values
		{
			get { return items.Values; }
		}

		internal override void AssignOwner(App.Markers.Document owner)
		{
			foreach (PdfObjectBase item in items.Values)
				item.AssignOwner(owner);
		}

		public int Count
		{
			get { return items.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public void CopyTo(System.Array array, int index)
		{
			foreach (DictionaryEntry entry in this)
				array.SetValue(entry, index++);
		}

		/// <summary>
		/// Builds a snapshot of pairs and wraps each key in a new PdfNameObject, so the dictionary
		/// may change while the entries are walked.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList entries = new ArrayList();
			foreach (DictionaryEntry entry in items)
				entries.Add(new DictionaryEntry(new PdfNameObject((string)entry.Key), entry.Value));
			return entries.GetEnumerator();
		}

		public override object Clone()
		{
			PdfDictionaryObject copy = new PdfDictionaryObject();
			// References are shared and direct values are cloned. Insertion order carries over
			// because entries are added in order.
			foreach (DictionaryEntry entry in items)
				copy[(string)entry.Key] = entry.Value is PdfReference ? (PdfItem)entry.Value : (PdfItem)((PdfItem)entry.Value).Clone();
			return copy;
		}
	}
}
