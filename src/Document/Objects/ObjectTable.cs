using System.Collections;
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// The document's indirect objects, numbered by their slot in the xref table. Slot 0 is the
	/// head of the free list.
	/// </summary>
	internal class ObjectTable : IObjectTable
	{
		private PdfDocument document;

		internal ObjectTable(PdfDocument owner)
		{
			document = owner;
		}

		public PdfReference this[int index]
		{
			get
			{
				XrefEntry entry = (XrefEntry)document.XrefTable[index];
				if (entry.Status != 0 && entry.Reference == null)
					entry.Reference = new IndirectObject(document, index);
				return entry.Reference;
			}
		}

		/// <summary>
		/// Makes a new slot holding null.
		/// </summary>
		public PdfReference Add()
		{
			XrefEntry entry = new XrefEntry();
			entry.ObjectNumber = document.XrefTable.Count;
			entry.Status = 1;
			entry.Dirty = true;
			document.XrefTable.Add(entry);
			return entry.Reference = new IndirectObject(document, entry.ObjectNumber);
		}

		/// <summary>
		/// An object that is already indirect keeps its reference.
		/// </summary>
		public PdfReference Add(PdfObject item)
		{
			if (item.IsIndirect)
				return item.Reference;
			if (item.Parent != null && item.Parent.IsIndirect)
				return item.Parent.Reference;
			return Register(item);
		}

		public PdfReference Register(PdfObject item)
		{
			IndirectObject reference = (IndirectObject)Add();
			reference.Content = item;
			((PdfValue)item).AssignOwner(document);
			return reference;
		}

		/// <summary>
		/// Gives a reference made outside any document the next free slot.
		/// </summary>
		internal void Insert(IndirectObject reference)
		{
			XrefEntry entry = new XrefEntry();
			entry.ObjectNumber = document.XrefTable.Count;
			entry.Status = 1;
			entry.Dirty = true;
			entry.Reference = reference;
			document.XrefTable.Add(entry);
			reference.objectNumber = entry.ObjectNumber;
		}

		public void Delete(int index)
		{
			XrefEntry entry = (XrefEntry)document.XrefTable[index];
			entry.Status = 0;
			entry.Reference = null;
		}

		public int Count
		{
			get { return document.XrefTable.Count - 1; }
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
			foreach (object item in this)
				array.SetValue(item, index++);
		}

		public IEnumerator GetEnumerator()
		{
			return new IndirectObjectEnumerator(document);
		}
	}
}
