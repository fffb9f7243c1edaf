/*
 * Serializes PDF tokens as bytes into a buffer that starts at ten bytes and doubles whenever it is
 * full. Numbers, colors, boxes and matrices are written as space-separated PDF operands, and
 * strings get backslash escapes. The bytes stay in memory until Flush writes them to the stream
 * given at construction, or until Bytes copies them out. Flush and Clear both drop the buffered
 * bytes and restart at ten; without a stream, Flush writes nothing.
 */
using System;
using App.Core;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace Core.Drawing.Pdf.Alt
{
	/// <summary>
	/// Growing byte buffer that writes PDF tokens and optionally flushes them to a stream.
	/// </summary>
	internal class PdfStreamWriter
	{
		private System.IO.Stream stream;
		private int count;
		private byte[] buffer = new byte[10];

		public PdfStreamWriter (System.IO.Stream stream)
		{
			this.stream = stream;
		}

		public PdfStreamWriter ()
		{
			stream = null;
		}

		public void Flush ()
		{
			if (stream != null)
				stream.Write (buffer, 0, count);
			Clear ();
		}

		public void Clear ()
		{
			buffer = new byte[10];
			count = 0;
		}

		public byte[] Bytes
		{
			get
			{
				// Copies only the first count bytes, so the unused tail of the buffer never
				// appears in the result.
				byte[] bytes = new byte[count];
				for (int i = 0; i < count; i++)
					bytes[i] = buffer[i];
				return bytes;
			}
		}

		public int Length
		{
			get {return count;}
		}

		private void Grow ()
		{
			// Doubling keeps appends cheap: the buffer grows from 10 to 20, 40, 80 bytes as
			// needed.
			byte[] larger = new byte[buffer.Length * 2];
			buffer.CopyTo (larger, 0);
			buffer = larger;
		}

		private bool IsFull ()
		{
			return count == buffer.Length;
		}

		/// <summary>
		/// Escapes each parenthesis and backslash with a backslash, as PDF literal strings need,
		/// but writes no enclosing parentheses. Each character is stored as its low byte, so "a(b"
		/// becomes a\(b.
		/// </summary>
		public void Write (string text)
		{
			if (text == null)
				return;

			if (IsFull ())
				Grow ();

			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '(' || c == ')' || c == '\\')
					Write ('\\');
				Write (c);
			}
		}

		public void Write (char c)
		{
			if (IsFull ())
				Grow ();

			buffer[count] = (byte) c;
			count++;
		}

		public void Write (int value)
		{
			if (IsFull ())
				Grow ();

			int digits = 0;
			if (value < 0)
			{
				value *= -1;
				Write ('-');
			}

			// Digits come out least significant first and are reversed in place afterwards, so 120
			// is stored as "021" and then swapped to "120". A minus sign is written before the
			// digits and lies outside the reversed range.
			do
			{
				Write ((char) ('0' + value % 10));
				value = (value - value % 10) / 10;
				digits++;
			} while (value > 0);

			for (int i = 0; i < digits / 2; i++)
			{
				byte swap = buffer[count - digits + i];
				buffer[count - digits + i] = buffer[count - 1 - i];
				buffer[count - 1 - i] = swap;
			}
		}

		public void Write (double value)
		{
			if (IsFull ())
				Grow ();

			if (value < 0d)
			{
				value *= -1d;
				Write ('-');
			}
			// Rounding to four places first keeps the fraction below 10000. For example, 1.99999
			// becomes 2 with no fraction rather than 1 followed by a five-digit fraction.
			value = Math.Round (value, 4);

			Write ((int) Math.Floor (value));
			value -= (int) Math.Floor (value);

			// Four decimals are written, rounded, with their leading zeros: 2.5 gives "2.5000" and
			// 2.05 gives "2.0500"; a fraction below 0.00005 is dropped.
			int fraction = (int) Math.Round (value * 10000d);
			if (fraction > 0)
			{
				Write ('.');
				for (int scale = 1000; scale > fraction; scale /= 10)
					Write ('0');
				Write (fraction);
			}
		}

		public void Write (BoundingBox box)
		{
			// Example: a box with left 0, bottom 0, right 612 and top 792 is written as "[0 0 612
			// 792 ] ", with whole numbers carrying no decimals.
			Write ('[');
			double[] values = new double[4];
			values[0] = box.Left;
			values[1] = box.Bottom;
			values[2] = box.Right;
			values[3] = box.Top;
			Write (values);
			Write (']');
			WriteSpace ();
		}

		public void Write (IColor color)
		{
			// Device gray, RGB and CMYK are written as their components, each followed by a space.
			// Any other profile is converted with ToRgb and written again through this method.
			switch (color.Profile.Name)
			{
				case "DeviceGray":
					Write (((GrayColorSpace) color).G);
					WriteSpace ();
					return;

				case "DeviceRGB":
					Write (((RgbColor) color).R);
					WriteSpace ();
					Write (((RgbColor) color).G);
					WriteSpace ();
					Write (((RgbColor) color).B);
					WriteSpace ();
					return;

				case "DeviceCMYK":
					Write (((CmykColorSpace) color).Cyan);
					WriteSpace ();
					Write (((CmykColorSpace) color).Magenta);
					WriteSpace ();
					Write (((CmykColorSpace) color).Y);
					WriteSpace ();
					Write (((CmykColorSpace) color).Black);
					WriteSpace ();
					return;
			}

			Write ((IColor) color.ToRgb ());
		}

		public void Write (AffineTransform matrix)
		{
			// Operands follow the PDF matrix order a b c d e f. Unlike the other composite writes,
			// no trailing space is added.
			Write (matrix.ScaleX);
			WriteSpace ();
			Write (matrix.ShearY);
			WriteSpace ();
			Write (matrix.ShearX);
			WriteSpace ();
			Write (matrix.ScaleY);
			WriteSpace ();
			Write (matrix.OffsetX);
			WriteSpace ();
			Write (matrix.OffsetY);
		}

		public void Write (byte[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				if (IsFull ())
					Grow ();
				buffer[count++] = data[i];
			}
		}

		public void Write (System.IO.Stream input)
		{
			byte[] data = new byte[input.Length];
			input.Read (data, 0, data.Length);
			Write (data);
		}

		public void Write (double[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				Write (values[i]);
				WriteSpace ();
			}
		}

		public void Write (int[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				Write (values[i]);
				WriteSpace ();
			}
		}

		public void WriteSpace ()
		{
			Write (' ');
		}

		public void WriteNewLine ()
		{
			Write ('\n');
		}
	}
}
