using System;

namespace Core.Drawing.Document.Alt.Resources
{
	/// <summary>
	/// Something drawn by reference: a raster image, or the content of a builder or group placed
	/// as a whole (a form). Width and Height are the image's pixels, 0 for a form.
	/// </summary>
	internal class ImageResource
	{
		private string name;
		private int width;
		private int height;
		private System.Drawing.Bitmap bitmap;
		private App.Core.BoundingBox bounds;

		public ImageResource (string name, int width, int height)
		{
			this.name = name;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The pixels are copied here, so the caller may dispose its image once it is drawn.
		/// </summary>
		public ImageResource (string name, System.Drawing.Image image) : this (name, image.Width, image.Height)
		{
			bitmap = new System.Drawing.Bitmap (image);
		}

		/// <summary>
		/// A form over the given box of its owner's coordinates.
		/// </summary>
		public ImageResource (string name, App.Core.BoundingBox bounds) : this (name, 0, 0)
		{
			this.bounds = bounds;
		}

		/// <summary>
		/// The box a form covers, null for a raster image.
		/// </summary>
		public App.Core.BoundingBox Bounds
		{
			get {return bounds;}
		}

		/// <summary>
		/// The copy of a raster image, null for a form.
		/// </summary>
		public System.Drawing.Bitmap Bitmap
		{
			get {return bitmap;}
		}

		public string Name
		{
			get {return name;}
		}

		public int Width
		{
			get {return width;}
		}

		public int Height
		{
			get {return height;}
		}
	}
}
