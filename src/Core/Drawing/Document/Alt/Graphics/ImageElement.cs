using System;
using System.Collections;
using App.Core;
using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt.Graphics
{
	/// <summary>
	/// An image or a form drawn into a box of the current coordinates.
	/// </summary>
	internal class ImageElement : IGraphicsProcessor
	{
		private ImageResource resource;
		private BoundingBox bounds;

		private ImageElement (ImageResource resource, BoundingBox bounds)
		{
			this.resource = resource;
			this.bounds = bounds;
		}

		/// <summary>
		/// A box without width or height shows nothing and gives null.
		/// </summary>
		public static ImageElement Create (ImageResource resource, BoundingBox bounds)
		{
			if (resource == null || bounds == null || bounds.Width == 0 || bounds.Height == 0)
				return null;
			return new ImageElement (resource, bounds);
		}

		public ImageResource Resource
		{
			get {return resource;}
		}

		public BoundingBox Bounds
		{
			get {return bounds;}
		}

		public void Process (DocumentWriter writer)
		{
			writer.ProcessImage (this);
		}

		public void RenderAll (ArrayList items)
		{
			items.Add (this);
		}

		public void Dispose ()
		{
		}
	}
}
