/*
 * A PDF array whose mutators pass each new item through Adopt and mark the array modified.
 */
using System.Collections;
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// The indexer follows references unless resolve is false; enumeration gives the stored items,
	/// so references are written as references.
	/// </summary>
	internal sealed class PdfArrayObject : PdfValue, PdfArray
	{
		private ArrayList items;

		public PdfArrayObject(int capacity)
		{
			items = new ArrayList(capacity);
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Array; }
		}

		/// <summary>
		/// Reading by index alone always resolves a reference; use the two-argument indexer to get
		/// the stored reference itself.
		/// </summary>
		public PdfItem this[int index]
		{
			get { return this[index, true]; }
			set { items[index] = Adopt(this, value); IsModified = true; }
		}

		public PdfItem this[int index, bool resolve]
		{
			get
			{
				PdfItem item = (PdfItem)items[index];
				return resolve && item is PdfReference ? ((PdfReference)item).Resolve() : item;
			}
		}

		public void Clear()
		{
			items.Clear();
			IsModified = true;
		}

		public void Add(PdfItem item)
		{
			items.Add(Adopt(this, item));
			IsModified = true;
		}

		public void Insert(int index, PdfItem item)
		{
			items.Insert(index, Adopt(this, item));
			IsModified = true;
		}

		/// <summary>
		/// Returns the stored item as it was, with a reference left unresolved.
		/// </summary>
		public PdfItem RemoveAt(int index)
		{
			PdfItem item = (PdfItem)items[index];
			items.RemoveAt(index);
			IsModified = true;
			return item;
		}

		public void Remove(PdfItem item)
		{
			items.Remove(item);
			IsModified = true;
		}

		/// <summary>
		/// Passes the owner to every stored item, so ObjectTable.Register can hand a whole nested
		/// value to the document in one call.
		/// </summary>
		internal override void AssignOwner(App.Markers.Document owner)
		{
			foreach (PdfObjectBase item in items)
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
			get { return items.SyncRoot; }
		}

		public void CopyTo(System.Array array, int index)
		{
			items.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}

		/// <summary>
		/// References are shared, not copied, so the copy still points at the same indirect
		/// objects. Direct items are cloned, and adding them through Add adopts them into the copy.
		/// </summary>
		public override object Clone()
		{
			PdfArrayObject copy = new PdfArrayObject(items.Count);
			foreach (PdfItem item in items)
				copy.Add(item is PdfReference ? item : (PdfItem)item.Clone());
			return copy;
		}
	}
}
