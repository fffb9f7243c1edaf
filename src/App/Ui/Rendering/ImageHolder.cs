using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace App.Ui.Rendering
{
	/// <summary>
	/// Holds an item's image with the white, faded and greyed copies the painter draws in place
	/// of it; the copies are made on first use and dropped when the image changes.
	/// </summary>
	internal class ImageHolder
	{
		public static readonly ImageHolder Empty = new ImageHolder();

		private Image image;
		private Image whiteImage;
		private Image disabledImage;
		private Image greyedImage;
		private Color greyedBack;

		public ImageHolder()
		{
		}

		public ImageHolder(Image image)
		{
			this.image = image;
		}

		public Image Image
		{
			get { return image; }
			set
			{
				image = value;
				whiteImage = disabledImage = greyedImage = null;
			}
		}

		public Size ImageSize
		{
			get { return (image == null) ? Size.Empty : image.Size; }
		}

		public Size GetImageSize(VisualStyle style)
		{
			return ImageSize;
		}

		/// <summary>
		/// Every visible pixel turned white, for the embossed disabled look.
		/// </summary>
		public Image WhiteImage
		{
			get
			{
				if (whiteImage == null && image != null)
					whiteImage = Remap(new float[][] {
						new float[] {0, 0, 0, 0, 0}, new float[] {0, 0, 0, 0, 0}, new float[] {0, 0, 0, 0, 0},
						new float[] {0, 0, 0, 1, 0}, new float[] {1, 1, 1, 0, 1}});
				return whiteImage;
			}
		}

		/// <summary>
		/// A faded copy, shown for an idle item.
		/// </summary>
		public Image DisabledImage
		{
			get
			{
				if (disabledImage == null && image != null)
					disabledImage = Remap(new float[][] {
						new float[] {1, 0, 0, 0, 0}, new float[] {0, 1, 0, 0, 0}, new float[] {0, 0, 1, 0, 0},
						new float[] {0, 0, 0, 0.7f, 0}, new float[] {0, 0, 0, 0, 1}});
				return disabledImage;
			}
		}

		public Image GetGreyedImage(Color back)
		{
			if (image == null)
				return null;
			if (greyedImage == null || greyedBack != back)
			{
				greyedBack = back;
				greyedImage = new Bitmap(image.Width, image.Height);
				using (Graphics g = Graphics.FromImage(greyedImage))
					ControlPaint.DrawImageDisabled(g, image, 0, 0, back);
			}
			return greyedImage;
		}

		private Image Remap(float[][] matrix)
		{
			Bitmap copy = new Bitmap(image.Width, image.Height);
			using (Graphics g = Graphics.FromImage(copy))
			using (ImageAttributes attr = new ImageAttributes())
			{
				attr.SetColorMatrix(new ColorMatrix(matrix));
				g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attr);
			}
			return copy;
		}
	}
}
