using System;
using System.Collections;
using System.Text;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt.Graphics
{
	/// <summary>
	/// A run of text: its characters and glyphs in one font and size, drawn from a point with the
	/// text state and colours in force when it was shown; or the runs a line writer's glyphs make.
	/// </summary>
	internal class GraphicsBlock : IGraphicsProcessor
	{
		private ShapeResource font;
		private IFontFace face;
		private double size;
		private double scale;
		private PageOptions2 renderMode;
		private ColorReference fill;
		private ColorReference stroke;
		private DoublePoint origin;
		private string text;
		private int[] glyphs;
		private byte rotation;
		private double[] spacing;
		private ArrayList runs;

		private GraphicsBlock ()
		{
		}

		/// <summary>
		/// Null when no font is set or there is nothing to show.
		/// </summary>
		public static GraphicsBlock Create (DocumentObject owner, ResourceSet resources, string text)
		{
			IFontFace face = owner.ActiveStyle.State.Text.Font;
			if (face == null || text == null || text.Length == 0)
				return null;
			int[] glyphs = new int[text.Length];
			for (int i = 0; i < text.Length; i++)
				glyphs[i] = face.GetGlyphIndex (text[i]);
			return Create (owner, resources, text, glyphs);
		}

		/// <summary>
		/// characters holds the characters shown, glyphs the font's glyph index of each (the two
		/// lists of DrawingContext.ShowText, handed on by AltGraphicsBuilder).
		/// </summary>
		public static GraphicsBlock Create (DocumentObject owner, ResourceSet resources, ArrayList characters, ArrayList glyphs)
		{
			if (owner.ActiveStyle.State.Text.Font == null || characters == null || characters.Count == 0)
				return null;
			StringBuilder text = new StringBuilder ();
			int[] indices = new int[characters.Count];
			for (int i = 0; i < characters.Count; i++)
			{
				text.Append (Convert.ToChar (characters[i]));
				indices[i] = glyphs != null && i < glyphs.Count ? Convert.ToInt32 (glyphs[i]) : owner.ActiveStyle.State.Text.Font.GetGlyphIndex (text[i]);
			}
			return Create (owner, resources, text.ToString (), indices);
		}

		/// <summary>
		/// The text starts at the drawing builder's current point; a move the path ends with is
		/// taken back, as it only placed the text. The glyphs are kept for the font's subset.
		/// </summary>
		private static GraphicsBlock Create (DocumentObject owner, ResourceSet resources, string text, int[] glyphs)
		{
			App.Drawing.Document.ColorReference state = owner.ActiveStyle.State;
			GraphicsBlock block = new GraphicsBlock ();
			block.face = state.Text.Font;
			block.font = resources[block.face];
			block.size = state.Text.Size;
			block.scale = state.Text.Scale;
			block.text = text;
			block.glyphs = glyphs;
			SetColors (block, state, resources);

			AltGraphicsBuilder builder = owner.ActiveStyle as AltGraphicsBuilder;
			if (builder != null)
			{
				block.origin = builder.path.CurrentPoint;
				builder.path.RemoveTrailingMove ();
			}

			for (int i = 0; i < text.Length; i++)
			{
				block.face.TrySubset (glyphs[i], false);
				block.font.Use (text[i], glyphs[i]);
			}
			return block;
		}

		private static void SetColors (GraphicsBlock block, App.Drawing.Document.ColorReference state, ResourceSet resources)
		{
			block.renderMode = state.Text.IsRenderModeSet ? state.Text.Mode : PageOptions2.Selectable;
			if ((block.renderMode & PageOptions2.Selectable) != 0)
			{
				block.fill = new ColorReference (state.FillColor);
				ColorResource touch = resources[state.FillColor];
			}
			if ((block.renderMode & PageOptions2.Printable) != 0)
			{
				block.stroke = new ColorReference (state.StrokeColor);
				ColorResource touch = resources[state.StrokeColor];
			}
		}

		/// <summary>
		/// The glyphs a line writer recorded, in the colours and text mode in force. The writer
		/// has moved the builder's current point past them, so they start that far back along the
		/// line. Each glyph advances by its width (its height when a quarter turn sets it across
		/// the line) at its size, less its offset, plus the letter spacing, and the word spacing
		/// after a space; it stands its spacing off the line. Glyphs go on in one run while font,
		/// size and spacing stay and the turned glyphs still advance along the line (otherwise
		/// each is a run of its own, at its place on the line); a glyph 65535 draws nothing. The
		/// block holds the runs and may hold none.
		/// </summary>
		public static GraphicsBlock Create (DocumentObject owner, ResourceSet resources, GraphicsBuffer buffer, byte rotation, BidiDirection direction)
		{
			int count = buffer.Count;
			int[] characters = new int[count], indices = new int[count];
			ShapeResource[] fonts = new ShapeResource[count];
			IFontFace[] faces = new IFontFace[count];
			double[] sizes = new double[count], shifts = new double[count], advances = new double[count], widths = new double[count];
			double total = 0;
			GraphicsBuffer.Cursor cursor = new GraphicsBuffer.Cursor (buffer);
			for (int i = 0; i < count && cursor.Read (); i++)
			{
				characters[i] = cursor.Character;
				indices[i] = cursor.Index;
				fonts[i] = cursor.Font;
				faces[i] = i > 0 && fonts[i] == fonts[i - 1] ? faces[i - 1] : FaceOf (resources, cursor.Font);
				sizes[i] = cursor.Scale;
				shifts[i] = cursor.Spacing;
				GlyphBox box = faces[i].Metrics[cursor.Index];
				widths[i] = cursor.Scale * box.Width;
				advances[i] = cursor.LetterSpacing + (cursor.Character == 32 ? cursor.WordSpacing : 0)
					+ cursor.Scale * ((direction.IsHorizontal ^ rotation % 2 == 0 ? box.Height : box.Width) - cursor.Offset);
				total += advances[i];
			}

			GraphicsBlock block = new GraphicsBlock ();
			block.runs = new ArrayList ();
			DoublePoint pen = new DoublePoint ();
			AltGraphicsBuilder builder = owner.ActiveStyle as AltGraphicsBuilder;
			if (builder != null)
			{
				pen = builder.path.CurrentPoint - direction.InlineAxis * total;
				builder.path.RemoveTrailingMove ();
			}
			BidiDirection rotated = BidiDirection.Rotate (direction, rotation * 90);
			DoublePoint baseline = BidiDirection.Rotate (BidiDirection.LeftToRight, rotation * 90).InlineAxis;
			bool along = baseline.X == direction.InlineAxis.X && baseline.Y == direction.InlineAxis.Y;

			App.Drawing.Document.ColorReference state = owner.ActiveStyle.State;
			GraphicsBlock run = null;
			for (int i = 0; i < count; i++)
			{
				if (indices[i] == 65535)
					run = null;
				else
				{
					if (run == null || !along || run.font != fonts[i] || run.size != sizes[i] || shifts[i] != shifts[i - 1])
					{
						run = new GraphicsBlock ();
						run.face = faces[i];
						run.font = fonts[i];
						run.size = sizes[i];
						run.scale = 1;
						run.rotation = rotation;
						run.origin = pen - rotated.BlockAxis * shifts[i];
						SetColors (run, state, resources);
						run.text = "";
						run.glyphs = new int[0];
						block.runs.Add (run);
					}
					run.Add (characters[i], indices[i], advances[i] - widths[i]);
				}
				pen += direction.InlineAxis * advances[i];
			}
			return block;
		}

		private static IFontFace FaceOf (ResourceSet resources, ShapeResource font)
		{
			foreach (DictionaryEntry entry in resources.Fonts)
				if (entry.Value == font)
					return (IFontFace) entry.Key;
			return null;
		}

		/// <summary>
		/// A glyph and the room after it beyond its width; the room is kept only once some glyph
		/// has any.
		/// </summary>
		private void Add (int character, int glyph, double room)
		{
			int count = glyphs.Length;
			int[] grown = new int[count + 1];
			glyphs.CopyTo (grown, 0);
			grown[count] = glyph;
			glyphs = grown;
			text += (char) character;
			if (room != 0 && spacing == null)
				spacing = new double[count];
			if (spacing != null)
			{
				double[] wider = new double[count + 1];
				spacing.CopyTo (wider, 0);
				wider[count] = room;
				spacing = wider;
			}
			face.TrySubset (glyph, false);
			font.Use (character, glyph);
		}

		public ShapeResource Font
		{
			get {return font;}
		}

		public IFontFace Face
		{
			get {return face;}
		}

		public double Size
		{
			get {return size;}
		}

		/// <summary>
		/// The horizontal scale of the glyphs, 1 for none.
		/// </summary>
		public double Scale
		{
			get {return scale;}
		}

		/// <summary>
		/// Selectable fills the glyphs, Printable strokes them.
		/// </summary>
		public PageOptions2 RenderMode
		{
			get {return renderMode;}
		}

		public ColorReference Fill
		{
			get {return fill;}
		}

		public ColorReference Stroke
		{
			get {return stroke;}
		}

		public DoublePoint Origin
		{
			get {return origin;}
		}

		public string Text
		{
			get {return text;}
		}

		public int[] Glyphs
		{
			get {return glyphs;}
		}

		/// <summary>
		/// The quarter turns the glyphs are set in, counter-clockwise about the origin.
		/// </summary>
		public byte Rotation
		{
			get {return rotation;}
		}

		/// <summary>
		/// The room after each glyph beyond its width at the size, along the text; null for none.
		/// </summary>
		public double[] Spacing
		{
			get {return spacing;}
		}

		public void Process (DocumentWriter writer)
		{
			if (runs == null)
				writer.ProcessText (this);
			else
				foreach (GraphicsBlock run in runs)
					writer.ProcessText (run);
		}

		public void RenderAll (ArrayList items)
		{
			if (runs == null)
				items.Add (this);
			else
				items.AddRange (runs);
		}

		public void Dispose ()
		{
		}

		/// <summary>
		/// The glyphs of a line as a writer appends them, one record each: a byte of flags, then
		/// the fields the flags name. A field goes in only where it differs from the record
		/// before (or has not been written yet), so a run in one font and size keeps little more
		/// than its characters and glyphs. The number given makes room for that many records.
		/// </summary>
		internal class GraphicsBuffer
		{
			private const int RecordSize = 1 + 4 * 3 + 8 * 5;

			public int Count;
			private byte[] data;
			private int length;
			private ArrayList fonts = new ArrayList ();

			public GraphicsBuffer (int capacity)
			{
				data = new byte[Math.Max (capacity, 1) * RecordSize];
			}

			/// <summary>
			/// Writes records at the end of its buffer, or reads them from the start.
			/// </summary>
			internal class Cursor
			{
				private GraphicsBuffer buffer;
				private int start, position, next;
				private byte held;
				private int character, index;
				private ShapeResource font;
				private double scale, spacing, offset, letterSpacing, wordSpacing;

				public Cursor (GraphicsBuffer buffer)
				{
					this.buffer = buffer;
					start = buffer.length;
					position = start + 1;
				}

				public int Character
				{
					get {return character;}
				}

				public int Index
				{
					get {return index;}
				}

				public ShapeResource Font
				{
					get {return font;}
				}

				public double Scale
				{
					get {return scale;}
				}

				public double Spacing
				{
					get {return spacing;}
				}

				public double Offset
				{
					get {return offset;}
				}

				public double LetterSpacing
				{
					get {return letterSpacing;}
				}

				public double WordSpacing
				{
					get {return wordSpacing;}
				}

				public void WriteCharacter (ref byte flags, int value)
				{
					if (Writes (ref flags, 0x01, value != character))
						WriteInt (character = value);
				}

				public void WriteIndex (ref byte flags, int value)
				{
					if (Writes (ref flags, 0x02, value != index))
						WriteInt (index = value);
				}

				public void WriteFont (ref byte flags, ShapeResource value)
				{
					if (Writes (ref flags, 0x04, value != font))
					{
						font = value;
						int number = buffer.fonts.IndexOf (value);
						if (number < 0)
							number = buffer.fonts.Add (value);
						WriteInt (number);
					}
				}

				public void WriteScale (ref byte flags, double value)
				{
					if (Writes (ref flags, 0x08, value != scale))
						WriteDouble (scale = value);
				}

				public void WriteSpacing (ref byte flags, double value)
				{
					if (Writes (ref flags, 0x10, value != spacing))
						WriteDouble (spacing = value);
				}

				public void WriteOffset (ref byte flags, double value)
				{
					if (Writes (ref flags, 0x20, value != offset))
						WriteDouble (offset = value);
				}

				public void WriteLetterSpacing (ref byte flags, double value)
				{
					if (Writes (ref flags, 0x40, value != letterSpacing))
						WriteDouble (letterSpacing = value);
				}

				public void WriteWordSpacing (ref byte flags, double value)
				{
					if (Writes (ref flags, 0x80, value != wordSpacing))
						WriteDouble (wordSpacing = value);
				}

				public void EndRecord (byte flags)
				{
					Reserve (0);
					buffer.data[start] = flags;
					buffer.length = position;
					start = position;
					position = start + 1;
				}

				/// <summary>
				/// Reads the next record; the fields it leaves out keep the values of the record
				/// before. False after the last one.
				/// </summary>
				public bool Read ()
				{
					if (next >= buffer.length)
						return false;
					byte flags = buffer.data[next++];
					if ((flags & 0x01) != 0)
						character = ReadInt ();
					if ((flags & 0x02) != 0)
						index = ReadInt ();
					if ((flags & 0x04) != 0)
						font = (ShapeResource) buffer.fonts[ReadInt ()];
					if ((flags & 0x08) != 0)
						scale = ReadDouble ();
					if ((flags & 0x10) != 0)
						spacing = ReadDouble ();
					if ((flags & 0x20) != 0)
						offset = ReadDouble ();
					if ((flags & 0x40) != 0)
						letterSpacing = ReadDouble ();
					if ((flags & 0x80) != 0)
						wordSpacing = ReadDouble ();
					return true;
				}

				private bool Writes (ref byte flags, byte field, bool changed)
				{
					if ((held & field) != 0 && !changed)
						return false;
					held |= field;
					flags |= field;
					return true;
				}

				private void WriteInt (int value)
				{
					Reserve (4);
					for (int i = 0; i < 4; i++)
						buffer.data[position++] = (byte) (value >> (8 * i));
				}

				private void WriteDouble (double value)
				{
					Reserve (8);
					long bits = BitConverter.DoubleToInt64Bits (value);
					for (int i = 0; i < 8; i++)
						buffer.data[position++] = (byte) (bits >> (8 * i));
				}

				private void Reserve (int count)
				{
					if (position + count > buffer.data.Length)
					{
						byte[] grown = new byte[Math.Max (buffer.data.Length * 2, position + count + RecordSize)];
						buffer.data.CopyTo (grown, 0);
						buffer.data = grown;
					}
				}

				private int ReadInt ()
				{
					int value = 0;
					for (int i = 0; i < 4; i++)
						value |= buffer.data[next++] << (8 * i);
					return value;
				}

				private double ReadDouble ()
				{
					long bits = 0;
					for (int i = 0; i < 8; i++)
						bits |= (long) buffer.data[next++] << (8 * i);
					return BitConverter.Int64BitsToDouble (bits);
				}
			}
		}
	}
}
