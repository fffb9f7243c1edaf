using System.Collections;
using System.Text;
using App.Core;
using App.Drawing.Charting;
using App.Rendering;
using Reader.Drawing;
using Xml.Layout.Blocks;

namespace Reader.Unicode
{
	/// <summary>
	/// The glyphs of a run of text, one for each character, in document order: for SVG, the
	/// characters of the text elements given and of their tspan and textPath children, each
	/// in the font its element asks for (the family list with the generic families, the "font"
	/// settings' family where none is given, bold from weight 600 on, italic or oblique),
	/// resolved through the document's fonts.
	/// </summary>
	internal class CharacterBuffer
	{
		private ArrayList glyphs = new ArrayList();
		private XpsDrawingContext resources;
		private BidiDirection direction;
		private byte rotation;
		private Hyphenator hyphenator;
		private int remain = 2;
		private int push = 2;
		private bool delimiters = true;
		private int hyphenCharacter = '-';

		/// <summary>
		/// layout is the glyph orientation in quarter turns; fontSize the size of the first
		/// element, which em and ex of its children refer to.
		/// </summary>
		public CharacterBuffer(TextElementList elements, object parent, XpsDrawingContext resources, BidiDirection direction, int layout, double fontSize)
		{
			this.resources = resources;
			this.direction = direction;
			rotation = (byte)(layout & 3);
			foreach (SvgTextPositioning element in elements)
				Add(element, fontSize, true);
		}

		/// <summary>
		/// An empty buffer, which glyphs are added to one by one.
		/// </summary>
		public CharacterBuffer(XpsDrawingContext resources, BidiDirection direction)
		{
			this.resources = resources;
			this.direction = direction;
		}

		public void Add(Glyph glyph)
		{
			glyphs.Add(glyph);
		}

		public Glyph this[int index]
		{
			get { return index < glyphs.Count ? (Glyph)glyphs[index] : Glyph.Empty; }
		}

		public int Count
		{
			get { return glyphs.Count; }
		}

		/// <summary>
		/// Hyphenates the words of the buffer by the patterns of the hyphenator: at least remain
		/// letters before a hyphen and push after it; a word joined to others by a delimiter
		/// (such as "e-mail") only when delimiters is true. The hyphen shown is hyphenCharacter.
		/// </summary>
		public void SetHyphenation(Hyphenator hyphenator, int remain, int push, bool delimiters, int hyphenCharacter)
		{
			this.hyphenator = hyphenator;
			this.remain = remain;
			this.push = push;
			this.delimiters = delimiters;
			this.hyphenCharacter = hyphenCharacter;
		}

		/// <summary>
		/// Marks the hyphenation points of the characters from start to end: the places after a
		/// soft hyphen (U+00AD), where a break shows a hyphen, and those the hyphenator's patterns
		/// find in the words that begin there.
		/// </summary>
		public void Hyphenate(int start, int end)
		{
			for (int i = start; i < end && i + 1 < glyphs.Count; i++)
			{
				if (this[i].CharCode == 0xAD && this[i + 1].Break.Flags == 0)
					this[i + 1].Break.Flags = 2;
			}
			if (hyphenator == null)
				return;
			int index = start;
			while (index < end)
			{
				if (this[index].CharCode == ' ' || this[index].CharCode == 0)
				{
					index++;
					continue;
				}
				// The word, up to the next space (past end where the word goes on).
				int wordStart = index;
				while (index < glyphs.Count && this[index].CharCode != ' ' && this[index].CharCode != 0)
					index++;
				int wordEnd = index;
				bool delimited = false;
				for (int i = wordStart; i < wordEnd; i++)
					delimited |= !char.IsLetter((char)this[i].CharCode) && this[i].CharCode != 0xAD;
				if (delimited && !delimiters)
					continue;
				for (int i = wordStart; i < wordEnd; )
				{
					if (!char.IsLetter((char)this[i].CharCode))
					{
						i++;
						continue;
					}
					StringBuilder letters = new StringBuilder();
					int first = i;
					for (; i < wordEnd && char.IsLetter((char)this[i].CharCode); i++)
						letters.Append((char)this[i].CharCode);
					foreach (int point in hyphenator.Hyphenate(letters.ToString(), remain, push))
					{
						if (this[first + point].Break.Flags == 0)
							this[first + point].Break.Flags = 2;
					}
				}
			}
		}

		/// <summary>
		/// The hyphen shown at the end of a line broken at the given glyph, in its font and size.
		/// </summary>
		public Glyph CreateHyphen(Glyph glyph, XpsDrawingContext resources, string language)
		{
			IFontFace font = glyph.Font;
			return new Glyph(hyphenCharacter, font == null ? 0 : font.GetGlyphIndex((char)hyphenCharacter), glyph.Level, font, glyph.Size);
		}

		public Glyph CreateHyphen(int index, XpsDrawingContext resources, string language)
		{
			return CreateHyphen(this[index], resources, language);
		}

		public BidiDirection Direction
		{
			get { return direction; }
		}

		private void Add(SvgTextPositioning element, double parentSize, bool first)
		{
			SvgFontAttribute font = element.Font;
			double size = first ? parentSize : font.Size.ToDouble(parentSize, parentSize / 2, parentSize);
			IFontFace face = null;
			foreach (object child in element.Children)
			{
				SvgCharacterData data = child as SvgCharacterData;
				if (data != null)
				{
					foreach (char c in data.CDATA)
					{
						if (face == null)
							face = Resolve(element, font, c);
						glyphs.Add(new Glyph(c, face == null ? 0 : face.GetGlyphIndex(c), rotation, face, size));
					}
				}
				else if (child is SvgTextPositioning)
					Add((SvgTextPositioning)child, size, false);
			}
		}

		private IFontFace Resolve(SvgNode element, SvgFontAttribute font, char sample)
		{
			ArrayList families = new ArrayList();
			if (font.Family != null)
			{
				foreach (string name in font.Family.Split(','))
				{
					FontFamily family = FontFamily.Create(name.Trim().Trim('\'', '"'));
					if (family != null)
						families.Add(family);
				}
			}
			if (families.Count == 0 && element.OwnerRoot != null && element.OwnerRoot.Options != null)
			{
				FontConfiguration settings = element.OwnerRoot.Options.GetChild("font") as FontConfiguration;
				if (settings != null && settings.FontFamily != null)
					families.Add(settings.FontFamily);
			}
			if (families.Count == 0)
				families.Add(FontFamily.Create("serif"));
			IFontDescriptor request = new FontInstance((FontFamily[])families.ToArray(typeof(FontFamily)), font.IsItalic ? FontStyle.Italic : FontStyle.Normal, (ushort)(font.IsBold ? 700 : 400), 100f);
			bool found = false;
			return resources == null ? null : resources.ResolveElement(request, sample, false, ref found);
		}

		/// <summary>
		/// One character: its code, the font's glyph for it, its orientation (Level, in quarter
		/// turns), font and size, and Scale, the part of the advance taken off (none here).
		/// </summary>
		internal class Glyph
		{
			public static readonly Glyph Empty = new Glyph(0, 0, 0, null, 0);

			/// <summary>
			/// The break opportunity before the glyph: Flags 0 none, 1 allowed, 2 a hyphenation
			/// point, 3 forced.
			/// </summary>
			public BreakInfo Break;

			private int charCode;
			private int glyphIndex;
			private byte level;
			private IFontFace font;
			private double size;

			public Glyph(int charCode, int glyphIndex, byte level, IFontFace font, double size)
			{
				this.charCode = charCode;
				this.glyphIndex = glyphIndex;
				this.level = level;
				this.font = font;
				this.size = size;
			}

			public int CharCode { get { return charCode; } }
			public int GlyphIndex { get { return glyphIndex; } }
			public byte Level { get { return level; } }
			public IFontFace Font { get { return font; } }
			public double Size { get { return size; } }
			public double Scale { get { return 0; } }

			/// <summary>
			/// The advance: the glyph's width (its height when set vertically) at its size.
			/// </summary>
			public double Width(bool vertical)
			{
				// A character the font has no glyph for (index -1) takes no room.
				if (font == null || glyphIndex < 0)
					return 0;
				GlyphBox box = font.Metrics[glyphIndex];
				return size * ((vertical ^ level % 2 == 1 ? box.Height : box.Width) - Scale);
			}

			/// <summary>
			/// A break before this glyph shows a hyphen at the end of the line.
			/// </summary>
			public bool NeedsHyphen
			{
				get { return Break.Flags == 2; }
			}

			/// <summary>
			/// True when a line may break before this glyph: always at a forced break; at an
			/// allowed break (penalty 0) and, when hyphenating, at a hyphenation point (penalty
			/// 50) when the penalty is within the limit.
			/// </summary>
			public bool IsBreakOpportunity(float limit, bool hyphenate)
			{
				switch (Break.Flags)
				{
					case 3: return true;
					case 1: return 0 <= limit;
					case 2: return hyphenate && 50 <= limit;
					default: return false;
				}
			}

			/// <summary>
			/// The baseline the glyph's font aligns on in the writing mode.
			/// </summary>
			public FontAnchor GetBaseline(Axis axis, BidiDirection direction)
			{
				return font == null ? FontAnchor.Baseline : font.Metrics.ResolveAnchor(axis, direction.IsVertical);
			}

			/// <summary>
			/// Where the anchor lies in the glyph's font, at its size.
			/// </summary>
			public double GetBaselineOffset(FontAnchor anchor, Axis axis, BidiDirection direction)
			{
				return font == null ? 0 : font.Metrics.MeasureAnchor(anchor, axis, direction.IsVertical) * size;
			}

			/// <summary>
			/// Control characters show nothing.
			/// </summary>
			public bool IsVisible()
			{
				return font != null && !char.IsControl((char)charCode);
			}
		}
	}
}
