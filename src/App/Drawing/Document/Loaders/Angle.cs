/*
 * Holds the per-page state that page loaders share: the current page object, its bounds,
 * transform, options, output view and visibility rule, which subclasses fill in through BeginPage
 * and ResumePage. A name-keyed table of page properties starts with the physical page number and
 * page count, both computed from the current page whenever they are read. Link targets and
 * registered positions map an area through the current drawing context's matrix, so they need a
 * page to be active.
 */
using System.Collections;
using System;
using System.Resources;
using System.Xml;
using App.Core;
using App.Model;
using Reader.Drawing;
using App.Drawing.Document.Layout;

namespace App.Drawing.Document.Loaders
{
	internal abstract class PageBase
	{
		protected DocumentObject page;
		protected AffineTransform transform;
		protected BoundingBox bounds;
		protected IDocumentView output;
		protected PageOptions style;
		protected IVisibilityRule resourceHolder;

		public abstract object BeginPage(BoundingBox pageBounds);
		public abstract void ResumePage(object state);
		public abstract void FinishPage(object state);

		/// <summary>
		/// Keyed by PageProperty.Name, so adding a property whose name already exists replaces the
		/// earlier entry.
		/// </summary>
		protected Hashtable properties = new Hashtable();

		/// <summary>
		/// Ctor
		/// </summary>
		public PageBase()
		{
			PageProperty phypagenumber = new PhysicalPageNumber(this);
			properties[phypagenumber.Name] = phypagenumber;

			phypagenumber = new PhysicalPageCount(this);
			properties[phypagenumber.Name] = phypagenumber;
		}

		public PageProperty this[string name]
		{
			get
			{
				// An unknown name gives null, because a missing Hashtable key yields null and the
				// as cast keeps it.
				return properties[name] as PageProperty;
			}
		}

		public void AddProperty(PageProperty pp)
		{
			properties[pp.Name] = pp;
		}

		/// <summary>
		/// Gets current page
		/// </summary>
		public DocumentObject Page
		{
			get
			{
				return page;
			}
		}

		public DrawingContext ContentElement
		{
			get
			{
				return page == null ? null : page.Context;
			}
		}

		public BoundingBox Bounds
		{
			get
			{
				return bounds;
			}
		}

		public AffineTransform Transform
		{
			get
			{
				return transform;
			}
		}
		public IVisibilityRule PageResources
		{
			get
			{
				return resourceHolder;
			}
		}
		public PageOptions Style
		{
			get
			{
				return style;
			}
		}

		/// <summary>
		/// Gets current canvas
		/// </summary>
		public IDocumentView Output
		{
			get
			{
				return output;
			}
			set
			{
				output = value;
			}
		}

		public HyperlinkTarget CreateIdElement(BoundingBox area, string id)
		{
			// The area is mapped through the context's current matrix; a null area or no current
			// context gives a null region.
			HyperlinkTarget rr = new HyperlinkTarget(output, area == null || ContentElement == null ? null : ContentElement.State.Matrix.Transform(new BoundsTransform(area)), ContentElement.Level);
			rr.Attributes["ID"] = id;

			return rr;
		}

		public HyperlinkTarget CreateUriElement(BoundingBox area, string uri)
		{
			HyperlinkTarget rr = new HyperlinkTarget(output, area == null || ContentElement == null ? null : ContentElement.State.Matrix.Transform(new BoundsTransform(area)), ContentElement.Level);
			rr.Attributes["URI"] = uri;

			return rr;
		}

		public void RegisterPosition(String id, BoundingBox area)
		{
			// Does nothing unless there is an output, a current page context and an area.
			if (output != null && ContentElement != null && area != null)
			{
				IDocumentItem ns = output.Content;
				ItemRecord rf = ns.Properties[id] as ItemRecord;
				// Positions for the same id collect on one record in the output content's property
				// bag rather than creating a new record per call.
				if (rf == null)
					ns.Properties[id] = rf = new ItemRecord(ns, id);

				rf.Positions.Add(output, ContentElement.State.Matrix.Transform(area));
			}
		}

		public XpsDrawingContext Resources
		{
			get
			{
				return page.Document.Resources;
			}
		}

		public void EnablePageCount()
		{
			// The page-count property keeps the base IsTriggered setter, so this runs its
			// Triggered handlers once and then detaches them.
			this["#physical-number-of-pages"].IsTriggered = true;
		}

		private class PhysicalPageNumber : PageProperty
		{
			private PageBase owner;

			public PhysicalPageNumber(PageBase owner)
			{
				this.owner = owner;
				name = "#physical-page-number";
			}

			public override bool IsTriggered
			{
				get
				{
					// Only a LayeredPage counts; any other page type, or no page, reports not
					// triggered.
					return owner.page != null && owner.page is LayeredPage;
				}
			}

			public override object Value
			{
				get
				{
					// The zero-based Index becomes a one-based number, so index 0 reports 1; -1
					// means there is no layered page.
					if (IsTriggered)
						return owner.page.Index + 1;
					return -1;
				}
				set
				{

				}
			}
		}

		private class PhysicalPageCount : PageProperty
		{
			private PageBase owner;

			public PhysicalPageCount(PageBase owner)
			{
				this.owner = owner;
				name = "#physical-number-of-pages";
			}

			public override object Value
			{
				get
				{
					// Read from the document's child count on every access; -1 when no page is
					// current.
					return owner.page != null ? owner.page.Document.Children.Count : -1;
				}
				set
				{

				}
			}
		}
	}
}
