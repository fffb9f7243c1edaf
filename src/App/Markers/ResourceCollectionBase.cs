using System.Collections;

namespace App.Markers
{
	/// <summary>
	/// A PDF array seen as a list of views, made on first read and kept. The item calls come in two
	/// spellings (LoadResource/GetItem/SetItem/RemoveItem and CreateElement/GetElement/SetElement/
	/// RemoveElement); each pair does the same, and a subclass overrides one of the factories.
	/// </summary>
	internal abstract class ResourceCollectionBase
	{
		private PdfArray array;
		private bool indirectItems;
		private Hashtable views = new Hashtable();

		/// <summary>
		/// With indirectItems set, new items are stored as references to indirect objects.
		/// </summary>
		protected ResourceCollectionBase(PdfObject owner, bool indirectItems)
		{
			array = owner as PdfArray;
			this.indirectItems = indirectItems;
		}

		/// <summary>
		/// The array of items; null until a collection stored under a key gets its first item.
		/// </summary>
		public virtual PdfArray Array
		{
			get { return array; }
		}

		protected virtual PdfArray CreateArray()
		{
			return array;
		}

		public int Count
		{
			get { return Array == null ? 0 : Array.Count; }
		}

		internal virtual object LoadResource(PdfObject pdfObject)
		{
			return CreateElement(pdfObject);
		}

		internal virtual object CreateElement(PdfObject pdfObject)
		{
			return LoadResource(pdfObject);
		}

		protected object GetItem(int index)
		{
			PdfItem item = Array[index, false];
			object view = views[item];
			if (view == null)
				views[item] = view = LoadResource(item.Value);
			return view;
		}

		/// <summary>
		/// An index equal to Count appends.
		/// </summary>
		protected void SetItem(int index, object value, PdfItem data)
		{
			PdfArray items = Array == null ? CreateArray() : Array;
			if (indirectItems && data is PdfObject && !data.IsIndirect && data.Document != null)
				data = data.Document.Objects.Add((PdfObject)data);
			if (index == items.Count)
				items.Add(data);
			else
				items[index] = data;
			views[items[index, false]] = value;
		}

		protected void RemoveItem(object value)
		{
			for (int i = 0; i < Count; i++)
				if (GetItem(i) == value)
				{
					RemoveItemAt(i);
					return;
				}
		}

		protected void RemoveItemAt(int index)
		{
			views.Remove(Array[index, false]);
			Array.RemoveAt(index);
		}

		protected object GetElement(int index)
		{
			return GetItem(index);
		}

		protected void SetElement(int index, object value, PdfItem data)
		{
			SetItem(index, value, data);
		}

		protected void RemoveElement(object value)
		{
			RemoveItem(value);
		}

		protected void RemoveElementAt(int index)
		{
			RemoveItemAt(index);
		}
	}
}
