using System.Collections;

namespace App.Drawing.Document
{
	/// <summary>
	/// The bookmarks of a document: top-level items, each holding its children.
	/// </summary>
	internal class OutlineTree
	{
		private ArrayList items = new ArrayList();

		public IList Items
		{
			get { return items; }
		}
	}
}
