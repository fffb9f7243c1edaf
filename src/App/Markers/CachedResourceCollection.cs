/*
 * Maps the sub-dictionary stored under one key of a parent PDF dictionary to wrapper objects that
 * are created lazily and cached. The cache is keyed by the PDF object that defines each wrapper.
 * Count and enumeration read the sub-dictionary live each time. GetItem looks an entry up by name,
 * reuses a cached wrapper whose key is that same object reference, and otherwise asks the
 * subclass's CreateItem. AddItem creates the sub-dictionary on demand. RemoveItem drops the cached
 * pair along with every dictionary key whose value shares its mID.
 */
using System;
using System.Collections;

namespace App.Markers
{
	abstract class CachedResourceCollection : ICollection
	{
		internal PdfDictionary dictionary;
		internal string key;
		/// <summary>
		/// Builds the wrapper for one defining object. A null result is returned to the caller but
		/// not cached, so the same name is tried again on the next lookup.
		/// </summary>
		internal abstract object CreateItem(PdfObject definingObject);
		/// <summary>
		/// Holds DictionaryEntry pairs of defining object (Key) and wrapper (Value), so repeated
		/// lookups of the same object return the same wrapper instance.
		/// </summary>
		internal ArrayList entries = new ArrayList();

		internal CachedResourceCollection(PdfDictionary parent, string key)
		{
			dictionary = parent;
			this.key = key;
		}
		public int Count
		{
			get
			{
				if(dictionary==null)
				{
					return 0;
				}

				// A missing entry, or one that is not a dictionary, counts as zero items.
				PdfDictionary hTable = dictionary[this.key] as PdfDictionary;

				if(hTable == null)
				{
					return 0;
				}
				return hTable.Count;
			}
		}

		internal object GetItem(string name)
		{
			PdfItem definingObject = dictionary[this.key];

			PdfDictionary hTable = definingObject as PdfDictionary;

			object serchObject = null;

			if(hTable == null)
				return null;
			
			serchObject = hTable[name];
			foreach(DictionaryEntry entry in entries)
			{
				// This is a reference comparison on object. A different PdfObject instance with
				// equal content does not match and gets a new wrapper.
				if(entry.Key == serchObject)
				{
					return entry.Value;
				}
			}
			DictionaryEntry entryTmp = new DictionaryEntry(serchObject , CreateItem((PdfObject)serchObject));

			if(entryTmp.Value!=null)
			{
				entries.Add(entryTmp);
			}
			return entryTmp.Value;
		}

		internal void AddItem(string name, object value, PdfItem valueDefiningObject)
		{
			PdfDictionary definingObject = dictionary[this.key] as PdfDictionary;

			if(definingObject==null)
			{
				// The sub-dictionary is created and attached to the parent on first add, so a
				// collection that starts empty can still take items.
				dictionary[this.key] =definingObject = PdfFactory.CreateDictionary();
			}

			definingObject[name] = valueDefiningObject;
			// The cache key is the stored item's DefiningObject. A later GetItem reuses this value
			// only when the dictionary lookup by name yields that same reference.
			entries.Add(new DictionaryEntry(valueDefiningObject.DefiningObject , value));

		}
		protected void RemoveItem(object value)
		{
			PdfDictionary definingObject = dictionary[this.key] as PdfDictionary;

			if(definingObject==null)
				return;
			
			foreach(DictionaryEntry entry in this.entries)
			{
				if(value ==entry.Value)
				{
					entries.Remove(entry);
					if(definingObject==null) 
						break;
					foreach (DictionaryEntry hashEntry in definingObject)
					{
						// Matching by mID removes every name that refers to the same object, not
						// just the first one found.
						if(((PdfItem)hashEntry.Value).mID == ((PdfItem)entry.Key).mID)
						{
							definingObject.Remove((PdfName)hashEntry.Key);
						}
					}
					// Only the first cache entry holding this value is handled.
					break;
				}
			}
				
		}

		/// <summary>
		/// Removes the name from the PDF dictionary only. Any cached wrapper for it stays in
		/// entries.
		/// </summary>
		protected void RemoveKey(string name)
		{
			PdfDictionary definingObject = dictionary[this.key] as PdfDictionary;
			if(definingObject!=null)
			{
				definingObject.Remove(name);
			}
		}
		
		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}
		public void CopyTo(Array array, int index)
		{
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			return new KeyEnumerator(this);
		}
		class KeyEnumerator:System.Collections.IEnumerator
		{
			CachedResourceCollection parentCollection;
			IEnumerator keyEnumerator;
			internal KeyEnumerator(CachedResourceCollection parent)
			{
				this.parentCollection = parent;
				// The key source is captured once here. With no sub-dictionary, MoveNext returns
				// false at once and Reset does nothing.
				PdfDictionary hTable = parent.dictionary[parent.key] as PdfDictionary;
				if(hTable!=null)
				{
					keyEnumerator = hTable.Keys.GetEnumerator();
				}
				else
				{
					keyEnumerator = null;
				}
			}	
			public void Reset()
			{
				if(keyEnumerator!=null)
				{
					keyEnumerator.Reset();
				}
			}

			public object Current
			{
				get
				{
					// Yields wrappers rather than names. Each access goes through GetItem, so a
					// wrapper is created and cached the first time its key is visited.
					return parentCollection.GetItem(((PdfName)keyEnumerator.Current).Value);
				}
			}
			public bool MoveNext()
			{
				if(keyEnumerator==null)
				{
					return false;
				}
				return keyEnumerator.MoveNext();
			}
		}

	}
}
