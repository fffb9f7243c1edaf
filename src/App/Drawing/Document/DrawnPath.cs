using System.Collections;
using App.Core;
using App.Drawing.Document.Layout;
using Reader.Drawing;

namespace App.Drawing.Document
{
	/// <summary>
	/// One placement of an object into a page or form: the transform from the object's space into
	/// the page, the layer key it was drawn on and the views that were open at the time. The links
	/// drawn through the placement are collected in Pages.
	/// </summary>
	internal class DrawnPath : IDocumentView
	{
		private DocumentObject owner;
		private AffineTransform transform;
		private PageOptions key;
		private Stack items;
		private ArrayList links = new ArrayList();

		/// <summary>
		/// The placement of the page itself: no transform, no key and no open views.
		/// </summary>
		public DrawnPath(DocumentObject owner) : this(owner, new AffineTransform(), new PageOptions(), new Stack())
		{
		}

		public DrawnPath(DocumentObject owner, AffineTransform transform, PageOptions key, Stack items)
		{
			this.owner = owner;
			this.transform = transform.Clone();
			this.key = key;
			this.items = items;
		}

		public AffineTransform Transform
		{
			get { return transform; }
		}

		public Stack Items
		{
			get { return items; }
		}

		/// <summary>
		/// The content of the innermost open view, or the document's root placement.
		/// </summary>
		public IDocumentItem Content
		{
			get { return items.Count > 0 ? ((IDocumentView)items.Peek()).Content : owner.Document.RootPlacement; }
		}

		public DocumentObject Viewport
		{
			get { return owner; }
		}

		public BoundingBox Origin
		{
			get { return owner.Bounds; }
		}

		public PageAttributes Scale
		{
			get { return new PageAttributes((double[])transform.Elements.Clone()); }
		}

		public PageOptions Margins
		{
			get { return key; }
		}

		public IVisibilityRule Visibility
		{
			get { return items.Count > 0 ? ((IDocumentView)items.Peek()).Visibility : null; }
		}

		public IList Pages
		{
			get { return links; }
		}

		public int Index
		{
			get { return owner.Index; }
		}

		public bool Apply(bool refresh)
		{
			return true;
		}

		/// <summary>
		/// Walks from an object through the placements recorded in its Positions up to the pages
		/// it finally lands on. Each step of Current gives the object reached, the transform from
		/// the start object into it and the views open there.
		/// </summary>
		internal class Walker : IEnumerator
		{
			public WalkState State;
			private ArrayList found;
			private int index = -1;

			public object Current
			{
				get { return found[index]; }
			}

			public bool MoveNext()
			{
				if (found == null)
				{
					found = new ArrayList();
					Collect(State);
				}
				return ++index < found.Count;
			}

			public void Reset()
			{
				index = -1;
			}

			private void Collect(WalkState at)
			{
				if (at.Current is LayeredPage)
				{
					found.Add(at);
					return;
				}
				foreach (DrawnPath placement in at.Current.Positions)
				{
					WalkState next = new WalkState();
					next.Current = placement.Viewport;
					next.Transform = AffineTransform.Multiply(at.Transform, placement.Transform);
					next.Items = placement.Items;
					next.Parent = at.Current;
					next.Page = placement.Viewport;
					Collect(next);
				}
			}
		}

		internal struct WalkState
		{
			public DocumentObject Current;
			public AffineTransform Transform;
			public Stack Items;
			public DocumentObject Parent;
			public DocumentObject Page;
		}
	}
}
