/*
 * Exposes a PDF array as a list of its stored objects and, when enumerated, as views made by
 * CreateItem. ItemList shifts every index by skip, so entries before it are never seen, counted or
 * removed through it. AddItem, RemoveItem and RemoveItemAt go through that list to the array.
 */
using System.Collections;

namespace App.Markers
{
	/// <summary>
	/// A PDF array seen as a list of views. Items after the first skip entries are the wrapped
	/// objects, each of stride values (a pair has 2).
	/// </summary>
	internal abstract class WrapperCollection : PdfWrapper, IEnumerable
	{
		private ItemList items;
		private int stride;

		protected WrapperCollection(PdfObject obj, int stride) : this(obj, stride, 0)
		{
		}

		protected WrapperCollection(PdfObject obj, int stride, int skip) : base(obj)
		{
			this.stride = stride;
			// The cast means the wrapped object must be a PdfArray; any other kind throws
			// InvalidCastException here.
			items = new ItemList((PdfArray)obj, skip);
		}

		/// <summary>
		/// The number of values in each item.
		/// </summary>
		public int Stride
		{
			get { return stride; }
		}

		/// <summary>
		/// The stored objects, without the skipped head.
		/// </summary>
		public ItemList Items
		{
			get { return items; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Subclasses turn each stored object into its view; GetEnumerator calls it once per item
		/// on every enumeration.
		/// </summary>
		internal abstract object CreateItem(PdfObject obj);

		protected void AddItem(PdfWrapper value)
		{
			items.Add(value.Target);
		}

		protected void RemoveItem(PdfWrapper value)
		{
			items.Remove(value.Target);
		}

		protected void RemoveItemAt(int index)
		{
			items.RemoveAt(index);
		}

		public IEnumerator GetEnumerator()
		{
			// Every view is built before returning, so the enumerator walks a snapshot and changes
			// to the array during the walk do not reach it.
			ArrayList views = new ArrayList();
			foreach (PdfItem item in items)
				views.Add(CreateItem(item.Value));
			return views.GetEnumerator();
		}

		internal class ItemList : IList
		{
			private PdfArray array;
			private int skip;

			public ItemList(PdfArray array, int skip)
			{
				this.array = array;
				this.skip = skip;
			}

			public PdfItem this[int index]
			{
				// Index 0 is array entry skip: with skip 1, item 2 is array entry 3.
				get { return array[index + skip]; }
				set { array[index + skip] = value; }
			}

			object IList.this[int index]
			{
				get { return this[index]; }
				set { this[index] = (PdfItem)value; }
			}

			public int Count
			{
				get { return array.Count - skip; }
			}

			public int Add(object value)
			{
				array.Add((PdfItem)value);
				// The item is appended at the array's end, so its index is the last one.
				return Count - 1;
			}

			public void Insert(int index, object value)
			{
				array.Insert(index + skip, (PdfItem)value);
			}

			public int IndexOf(object value)
			{
				// Matches by reference, against both the item the plain indexer returns and the
				// one the two-argument indexer returns with false.
				for (int i = 0; i < Count; i++)
					if (this[i] == value || array[i + skip, false] == value)
						return i;
				return -1;
			}

			public bool Contains(object value)
			{
				return IndexOf(value) >= 0;
			}

			public void Remove(object value)
			{
				int index = IndexOf(value);
				if (index >= 0)
					RemoveAt(index);
			}

			public void RemoveAt(int index)
			{
				array.RemoveAt(index + skip);
			}

			public void Clear()
			{
				// Removes from the front until the count is 0, leaving the skipped head in place.
				while (Count > 0)
					RemoveAt(0);
			}

			public bool IsFixedSize { get { return false; } }
			public bool IsReadOnly { get { return false; } }
			public bool IsSynchronized { get { return false; } }
			public object SyncRoot { get { return this; } }

			public void CopyTo(System.Array target, int index)
			{
				for (int i = 0; i < Count; i++)
					target.SetValue(this[i], index + i);
			}

			public IEnumerator GetEnumerator()
			{
				ArrayList list = new ArrayList();
				for (int i = 0; i < Count; i++)
					list.Add(this[i]);
				return list.GetEnumerator();
			}
		}
	}
}
