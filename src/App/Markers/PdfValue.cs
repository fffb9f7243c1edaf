namespace App.Markers
{
	/// <summary>
	/// Base of the direct values. Containers hand the owner on to their items, so indirect
	/// objects reached from a value join the same document.
	/// </summary>
	internal abstract class PdfValue : PdfObjectBase, PdfObject
	{
		public override PdfObject Content
		{
			get { return this; }
			set { throw new System.InvalidOperationException("A direct object has no separate content"); }
		}

		/// <summary>
		/// A value is taken over by its new container: its parent is set, and an item that
		/// already belongs elsewhere is copied first.
		/// </summary>
		internal static PdfItem Adopt(PdfItem container, PdfItem item)
		{
			if (item == null)
				item = PdfFactory.CreateNull();
			// The one null object belongs to no container.
			if (item is PdfNull)
				return item;
			PdfValue value = item as PdfValue;
			// The content of an indirect object is stored as a reference to it.
			if (value != null && value.Parent != null && value.Parent.IsIndirect)
			{
				item = value.Parent.Reference;
				value = null;
			}
			else if (value != null && value.Parent != null && value.Parent != container)
				value = (PdfValue)value.Clone();
			if (value != null)
			{
				value.Parent = container;
				if (container.Document != null)
					value.AssignOwner(container.Document);
				return value;
			}
			PdfObjectBase reference = item as PdfObjectBase;
			if (reference != null && container.Document != null)
				reference.AssignOwner(container.Document);
			return item;
		}
	}
}
