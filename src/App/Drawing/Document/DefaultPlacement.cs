/*
 * Gives the document a placement of its own with no owning source: a settable name and collections
 * (children, properties, cache, history, outline tree) that callers fill in place through the
 * getters. The nested PageRoot views a whole page through the document's root placement, using the
 * page's bounds and index, default scale and margins, no visibility rule, and a links list of its
 * own.
 */
using System.Collections;
using App.Core;
using App.Drawing.Document.Layout;

namespace App.Drawing.Document
{
	/// <summary>
	/// The placement that stands for the document itself, for drawing that comes from no placed
	/// source. Its Properties hold the named positions registered while drawing.
	/// </summary>
	internal class DefaultPlacement : IDocumentItem
	{
		private DocumentModel document;
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		private string name = "";
		private ArrayList children = new ArrayList();
		private Hashtable properties = new Hashtable();
		private Hashtable cache = new Hashtable();
		private ArrayList history = new ArrayList();
		private OutlineTree layout = new OutlineTree();

		public DefaultPlacement(DocumentModel document)
		{
			this.document = document;
		}

		public DocumentModel Document
		{
			get { return document; }
		}

		/// <summary>
		/// Always null: this placement belongs to no source.
		/// </summary>
		public XmlSource Owner
		{
			get { return null; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public IList Children
		{
			get { return children; }
		}

		public IDictionary Properties
		{
			get { return properties; }
		}

		public Hashtable Cache
		{
			get { return cache; }
		}

		public ArrayList History
		{
			get { return history; }
		}

		public OutlineTree Layout
		{
			get { return layout; }
		}

		/// <summary>
		/// The view of a whole page in the document's root placement.
		/// </summary>
		internal class PageRoot : IDocumentView
		{
			private DocumentObject page;
			private ArrayList links = new ArrayList();

			public PageRoot(DocumentObject page)
			{
				this.page = page;
			}

			public IDocumentItem Content
			{
				// Read from the page's document on each call rather than stored.
				get { return page.Document.RootPlacement; }
			}

			public DocumentObject Viewport
			{
				get { return page; }
			}

			public BoundingBox Origin
			{
				get { return page.Bounds; }
			}

			public PageAttributes Scale
			{
				// Each call returns a new default object, so changes to one result do not carry to
				// the next.
				get { return new PageAttributes(); }
			}

			public PageOptions Margins
			{
				get { return new PageOptions(); }
			}

			public IVisibilityRule Visibility
			{
				get { return null; }
			}

			public IList Pages
			{
				get { return links; }
			}

			public int Index
			{
				get { return page.Index; }
			}

			/// <summary>
			/// There is nothing to bring up to date, so it reports success whatever refresh is.
			/// </summary>
			public bool Apply(bool refresh)
			{
				return true;
			}
		}
	}
}
