using System.Collections;

namespace App.Drawing.Document
{
	/// <summary>
	/// What the writers take from a laid-out document besides the pages: the outline, the layer
	/// entries and the named positions.
	/// </summary>
	internal class RenderContext
	{
		public RenderContext()
		{
		}

		/// <summary>
		/// The bookmarks of the root placement, then those of every placed document.
		/// </summary>
		public virtual OutlineTree GetOutline(DocumentModel document)
		{
			OutlineTree outline = new OutlineTree();
			ArrayList items = new ArrayList();
			items.Add(document.RootPlacement);
			foreach (IDocumentItem item in (ICollection)document.PlacedDocuments)
				items.Add(item);
			foreach (IDocumentItem item in items)
				if (item.Layout != null)
					foreach (object bookmark in item.Layout.Items)
						outline.Items.Add(bookmark);
			return outline;
		}

		public virtual IList GetEntries(DocumentModel document)
		{
			ArrayList entries = new ArrayList();
			foreach (object entry in document.Assets)
				entries.Add(entry);
			return entries;
		}

		/// <summary>
		/// The named positions of every placed document and of the root placement, by name. A
		/// name used twice keeps its first positions.
		/// </summary>
		public virtual IDictionary GetNamedItems(DocumentModel document)
		{
			Hashtable named = new Hashtable();
			ArrayList items = new ArrayList();
			items.Add(document.RootPlacement);
			foreach (IDocumentItem item in (ICollection)document.PlacedDocuments)
				items.Add(item);
			foreach (IDocumentItem item in items)
				foreach (object value in item.Properties.Values)
				{
					ItemRecord record = value as ItemRecord;
					if (record != null && !named.ContainsKey(record.Name))
						named[record.Name] = GetPositions(record);
				}
			return named;
		}

		/// <summary>
		/// Only positions on a page are kept.
		/// </summary>
		public virtual PagePosition[] GetPositions(ItemRecord record)
		{
			ArrayList result = new ArrayList();
			foreach (PagePosition position in record.Positions)
				if (position.Page != null)
					result.Add(position);
			return (PagePosition[])result.ToArray(typeof(PagePosition));
		}
	}
}
