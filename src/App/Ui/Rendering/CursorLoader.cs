using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace App.Ui.Rendering
{
	/// <summary>
	/// Loads the cursors and bitmaps embedded in the assembly of the given type.
	/// </summary>
	internal class CursorLoader
	{
		public static Cursor LoadCursor(Type assemblyType, string name)
		{
			using (Stream stream = assemblyType.Assembly.GetManifestResourceStream(name))
				return new Cursor(stream);
		}

		/// <summary>
		/// The colour of the pixel at transparentPixel becomes transparent.
		/// </summary>
		public static Bitmap LoadBitmap(Type assemblyType, string name, Point transparentPixel)
		{
			Bitmap bitmap;
			// An ARGB copy, as Mono's MakeTransparent leaves a 24 bit bitmap opaque
			using (Stream stream = assemblyType.Assembly.GetManifestResourceStream(name))
			using (Bitmap loaded = new Bitmap(stream))
				bitmap = new Bitmap(loaded);
			bitmap.MakeTransparent(bitmap.GetPixel(transparentPixel.X, transparentPixel.Y));
			return bitmap;
		}

		/// <summary>
		/// Cuts a bitmap strip into an ImageList of images of the given size.
		/// </summary>
		public static ImageList LoadBitmapStrip(Type assemblyType, string name, Size imageSize, Point transparentPixel)
		{
			ImageList images = new ImageList();
			images.ImageSize = imageSize;
			images.ColorDepth = ColorDepth.Depth32Bit;
			images.Images.AddStrip(LoadBitmap(assemblyType, name, transparentPixel));
			return images;
		}
	}
}
