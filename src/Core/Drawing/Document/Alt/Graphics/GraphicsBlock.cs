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
	/// text state and colours in force when it was shown.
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
			block.renderMode = state.Text.IsRenderModeSet ? state.Text.Mode : PageOptions2.Selectable;
			block.text = text;
			block.glyphs = glyphs;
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

		public void Process (DocumentWriter writer)
		{
			writer.ProcessText (this);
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
