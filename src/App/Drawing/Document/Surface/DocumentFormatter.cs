using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using App.Core;
using BitMiracle.LibTiff.Classic;
using Reader.Drawing;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// The output document whose pages are drawn with System.Drawing: the preview, printing and
	/// page images. Its pages keep what is drawn on them and draw it onto any Graphics; Save
	/// writes them as one multi-page TIFF at Resolution.
	/// </summary>
	internal class DocumentFormatter : DocumentModel
	{
		private string name;
		private float resolution = 72;

		public DocumentFormatter(XpsDrawingContext resources, RenderContext renderOptions) : this(resources, renderOptions, null)
		{
		}

		/// <summary>
		/// name is the output format's name, such as "TIFF - Tag Image File Format"; a formatter
		/// without one keeps its pages in memory only.
		/// </summary>
		public DocumentFormatter(XpsDrawingContext resources, RenderContext renderOptions, string name) : base(resources, renderOptions)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The resolution of the saved pages, in dots per inch.
		/// </summary>
		public float Resolution
		{
			get { return resolution; }
			set { resolution = value; }
		}

		public override LayeredPage AddPath(BoundingBox bounds)
		{
			if (disposed)
				throw new ObjectDisposedException("ArtDoc");
			SurfacePage page = new SurfacePage(this, paths.Count, bounds);
			paths.Add(page);
			return page;
		}

		public override DocumentObject CreatePage(BoundingBox bounds)
		{
			if (disposed)
				throw new ObjectDisposedException("ArtDoc");
			SurfaceForm form = new SurfaceForm(this, bounds);
			pages.Add(form);
			return form;
		}

		/// <summary>
		/// Finishes the pages without writing them: page counts and pending views are resolved,
		/// so the pages can be shown, printed or saved as images.
		/// </summary>
		public void Complete()
		{
			Save((Stream)null, null, null, false);
		}

		/// <summary>
		/// Writes every page, in order, as a page of one RGB TIFF image at Resolution. A null
		/// stream only finishes the document.
		/// </summary>
		public override void Save(Stream stream, string fileName, DocumentInfo info, bool allFonts)
		{
			base.Save(stream, fileName, info, allFonts);
			if (stream == null)
				return;
			// The TIFF is made in memory, as its directories are written back at their offsets, and
			// the caller's stream stays open.
			MemoryStream buffer = new MemoryStream();
			using (Tiff tiff = Tiff.ClientOpen(fileName == null ? "" : fileName, "w", buffer, new TiffStream()))
			{
				for (int index = 0; index < paths.Count; index++)
				{
					using (Bitmap image = ((SurfacePage)paths[index]).RenderBitmap(resolution))
						WritePage(tiff, image, index, paths.Count);
				}
			}
			byte[] data = buffer.ToArray();
			stream.Write(data, 0, data.Length);
		}

		private void WritePage(Tiff tiff, Bitmap image, int index, int count)
		{
			tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
			tiff.SetField(TiffTag.PAGENUMBER, index, count);
			tiff.SetField(TiffTag.IMAGEWIDTH, image.Width);
			tiff.SetField(TiffTag.IMAGELENGTH, image.Height);
			tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
			tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
			tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
			tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
			tiff.SetField(TiffTag.COMPRESSION, BitMiracle.LibTiff.Classic.Compression.LZW);
			tiff.SetField(TiffTag.ROWSPERSTRIP, tiff.DefaultStripSize(0));
			tiff.SetField(TiffTag.XRESOLUTION, resolution);
			tiff.SetField(TiffTag.YRESOLUTION, resolution);
			tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
			BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			byte[] row = new byte[image.Width * 3];
			for (int y = 0; y < image.Height; y++)
			{
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, row.Length);
				// GDI+ keeps each pixel as blue, green, red.
				for (int x = 0; x < row.Length; x += 3)
				{
					byte blue = row[x];
					row[x] = row[x + 2];
					row[x + 2] = blue;
				}
				tiff.WriteScanline(row, y);
			}
			image.UnlockBits(data);
			tiff.WriteDirectory();
		}
	}
}
