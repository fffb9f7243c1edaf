using System;
using System.Collections;
using App.Drawing.Charting;
using App.Drawing.Document.Layout;
using Reader.Drawing;
using Reader.Drawing.Colors;
using Toolkit.Drawing.Images;

namespace Core.Drawing.Document.Alt.Resources
{
	/// <summary>
	/// The resources shared by all pages and groups of an alternate document. Each indexer makes
	/// the resource on first use, named by its kind and its number in the table (F1, Im1, C1,
	/// Fm1, G1, P1, OC1), and returns the same one after that.
	/// </summary>
	internal class ResourceSet
	{
		private ResourceTable fonts = new ResourceTable ();
		private ResourceTable images = new ResourceTable ();
		private ResourceTable colors = new ResourceTable ();
		private ResourceTable shapes = new ResourceTable ();
		private ResourceTable layers = new ResourceTable ();
		private ResourceTable imageRefs = new ResourceTable ();
		private ResourceTable contentElements = new ResourceTable ();

		public ResourceSet ()
		{
		}

		public ShapeResource this[IFontFace font]
		{
			get
			{
				ShapeResource resource = fonts[font] as ShapeResource;
				if (resource == null)
					fonts[font] = resource = new ShapeResource ("F" + (fonts.Count + 1));
				return resource;
			}
		}

		public ColorResource this[IColor color]
		{
			get
			{
				ColorResource resource = colors[color] as ColorResource;
				if (resource == null)
					colors[color] = resource = new ColorResource (color, "C" + (colors.Count + 1));
				return resource;
			}
		}

		public ImageResource this[System.Drawing.Image image]
		{
			get
			{
				ImageResource resource = images[image] as ImageResource;
				if (resource == null)
					images[image] = resource = new ImageResource ("Im" + (images.Count + 1), image);
				return resource;
			}
		}

		/// <summary>
		/// A builder placed as a whole; the group it belongs to, if any, is listed in Layers.
		/// </summary>
		public ImageResource this[AltGraphicsBuilder builder]
		{
			get
			{
				ImageResource resource = shapes[builder] as ImageResource;
				if (resource == null)
				{
					shapes[builder] = resource = new ImageResource ("Fm" + (shapes.Count + 1), builder.Owner.Bounds);
					if (builder.Owner is AltGroup && !layers.Contains (builder.Owner))
						layers[builder.Owner] = new ImageResource ("G" + (layers.Count + 1), builder.Owner.Bounds);
				}
				return resource;
			}
		}

		public ImageRefResource this[PageRegion region]
		{
			get
			{
				ImageRefResource resource = imageRefs[region] as ImageRefResource;
				if (resource == null)
					imageRefs[region] = resource = new ImageRefResource ("P" + (imageRefs.Count + 1));
				return resource;
			}
		}

		public TextResource this[IVisibilityRule rule]
		{
			get
			{
				TextResource resource = contentElements[rule] as TextResource;
				if (resource == null)
					contentElements[rule] = resource = new TextResource ("OC" + (contentElements.Count + 1));
				return resource;
			}
		}

		public ResourceTable Fonts
		{
			get {return fonts;}
		}

		public ResourceTable Images
		{
			get {return images;}
		}

		public ResourceTable Colors
		{
			get {return colors;}
		}

		public ResourceTable Shapes
		{
			get {return shapes;}
		}

		public ResourceTable Layers
		{
			get {return layers;}
		}

		public ResourceTable ImageRefs
		{
			get {return imageRefs;}
		}

		public ResourceTable ContentElements
		{
			get {return contentElements;}
		}
	}
}
