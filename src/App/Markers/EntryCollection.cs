/*
 * Four typed collections that present stored PDF objects as resource wrappers. Each one overrides
 * LoadResource to turn a raw PdfObject into a specific wrapper type through Resources.Get. The
 * indexer getter casts whatever GetItem returns with as, so an item of another type reads as null.
 * The setter hands both the wrapper and its backing PDF object to SetItem, and Add appends by
 * assigning at index Count.
 */
namespace App.Markers
{
	internal class EntryCollection : ResourceCollectionBase
	{
		public EntryCollection(PdfObject owner)
			: base(owner, false)
		{
		}

		internal override object LoadResource(PdfObject pdfObject)
		{
			// Every object in this collection is wrapped as a ResourceItem, which is the type the
			// indexer getter casts to.
			return Resources.Get(pdfObject, typeof(ResourceItem));
		}

		//-------------------------
		//Create
		//-------------------------

		public static EntryCollection Create()
		{
			// Builds a collection over a newly created array object and passes false to the base
			// constructor.
			return new EntryCollection(PdfFactory.CreateObject((int)PdfObjectType.Array));
		}

		public ResourceItem this[int index]
		{
			get
			{
				return GetItem(index) as ResourceItem;
			}
			set
			{
				// Unlike the other collections here, this stores value.Data.Target rather than
				// value.Data. A null value throws before SetItem is reached.
				SetItem(index, value, value.Data.Target);
			}
		}

		public void Add(ResourceItem value)
		{
			// Count is one past the last index, so writing there adds the item at the end.
			this[Count] = value;
		}

		public void Remove(ResourceItem value)
		{
			RemoveItem(value);
		}

		public void RemoveAt(int index)
		{
			RemoveItemAt(index);
		}
	}

	internal class NamedEntryCollection : PdfObjectCollection
	{
		public NamedEntryCollection(PdfDictionary pdfObject, string key, bool flag)
			: base(pdfObject, key, flag)
		{
		}

		internal override object LoadResource(PdfObject pdfObject)
		{
			return Resources.Get(pdfObject, typeof(NamedResourceItem));
		}

		public NamedResourceItem this[int index]
		{
			get
			{
				return GetItem(index) as NamedResourceItem;
			}
			set
			{
				// The wrapper's Data object is what goes into the underlying PDF structure.
				SetItem(index, value, value.Data);
			}
		}

		public void Add(NamedResourceItem value)
		{
			this[Count] = value;
		}

		public void Remove(NamedResourceItem value)
		{
			RemoveItem(value);
		}

		public void RemoveAt(int index)
		{
			RemoveItemAt(index);
		}
	}

	internal class NamedItemCollection : PdfObjectCollection
	{
		public NamedItemCollection(PdfDictionary pdfObject, string key, bool flag)
			: base(pdfObject, key, flag)
		{
		}

		internal override object LoadResource(PdfObject pdfObject)
		{
			return Resources.Get(pdfObject, typeof(MediaResource));
		}

		public MediaResource this[int index]
		{
			get
			{
				return GetItem(index) as MediaResource;
			}
			set
			{
				SetItem(index, value, value.Data);
			}
		}

		public void Add(MediaResource value)
		{
			this[Count] = value;
		}

		public void Remove(MediaResource value)
		{
			RemoveItem(value);
		}

		public void RemoveAt(int index)
		{
			RemoveItemAt(index);
		}
	}

	internal class ValueCollection : ResourceCollectionBase
	{
		public ValueCollection(PdfObject owner, bool flag)
			: base(owner, flag)
		{
		}

		internal override object LoadResource(PdfObject pdfObject)
		{
			return Resources.Get(pdfObject, typeof(ValueResource));
		}

		public ValueResource this[int index]
		{
			get
			{
				return GetItem(index) as ValueResource;
			}
			set
			{
				// A null value throws when Data is read, before anything is stored.
				SetItem(index, value, value.Data);
			}
		}

		public void Add(ValueResource value)
		{
			this[Count] = value;
		}

		public void Remove(ValueResource value)
		{
			RemoveItem(value);
		}

		public void RemoveAt(int index)
		{
			RemoveItemAt(index);
		}
	}
}
