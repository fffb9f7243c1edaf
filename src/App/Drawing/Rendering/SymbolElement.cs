using System;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Reader.Drawing;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// The box of a token: its text in the font its attributes ask for, measured glyph by glyph.
	/// Operators take their spaces on either side; large operators are set bigger in display
	/// style; an mspace is as wide as its width. A stretchy fence is stretched upright to the
	/// content beside it (Stretch), drawn scaled.
	/// </summary>
	internal class SymbolElement : LayoutBox
	{
		private const string VerticalStretchers = "()[]{}|\u2016\u2308\u2309\u230a\u230b\u2329\u232a\u27e8\u27e9";

		private double size;
		private double textWidth;
		private double leftSpace;
		private double scale = 1;
		private double shift;
		private int stretchIndex = -1;

		public SymbolElement(LayoutBox parent, MathTokenElement element) : base(parent, element)
		{
		}

		public new MathTokenElement Element
		{
			get { return (MathTokenElement)base.Element; }
		}

		public string Text
		{
			get { return Element.Text; }
			set { Element.Text = value; }
		}

		/// <summary>
		/// Stretchy and one of the characters that grow upright.
		/// </summary>
		public bool IsStretchy
		{
			get { return Element.IsStretchy.Value && Text.Length == 1 && VerticalStretchers.IndexOf(Text[0]) >= 0; }
		}

		/// <summary>
		/// A symbol with no glyphs has no height of its own and takes all of it from its
		/// neighbours.
		/// </summary>
		public bool IsFloating
		{
			get { return Text.Length == 0; }
		}

		/// <summary>
		/// The symbol's place among the content of its row.
		/// </summary>
		public int StretchIndex
		{
			get { return stretchIndex; }
			set { stretchIndex = value; }
		}

		public double FontSize
		{
			get { return size; }
		}

		protected override void Format(XpsDrawingContext context)
		{
			MathTokenElement token = Element;
			size = MathFontSpec.ComputeMaxSize(token);
			OperatorElement op = token as OperatorElement;
			if(op != null && op.LargeOperator.Value && op.DisplayStyle.Value)
				size *= 1.4;
			MathFontSpec spec = new MathFontSpec(token.MathVariant, token.FontWeight, token.FontStyle, token.FontFamily, token.Parser.Root);
			bool found = false;
			string text = Text;
			Font = context.ResolveElement(spec, text.Length > 0 ? text[0] : 49, false, ref found);
			double top = 0, bottom = 0;
			textWidth = 0;
			foreach(char c in text)
			{
				token.Parser.CountChar(c, spec);
				int glyph = Font == null ? -1 : Font.GetGlyphIndex(c);
				GlyphBox box = glyph < 0 ? GlyphBox.NaNValue : Font.Metrics[glyph];
				if(box.IsNaN)
				{
					// A glyph the font lacks is drawn as its missing glyph, half an em wide.
					textWidth += size / 2;
					top = Math.Max(top, size * 0.7);
					continue;
				}
				textWidth += box.Width * size;
				top = Math.Max(top, box.Top * size);
				bottom = Math.Max(bottom, box.Bottom * size);
			}
			if(token.KindCode == MathTokenElement.Space)
			{
				textWidth = token.SpaceWidth.ToDouble(size, size, 0);
				top = token.SpaceHeight.ToDouble(size, size, 0);
				bottom = token.SpaceDepth.ToDouble(size, size, 0);
			}
			else if(text.Length > 0 && Font != null)
			{
				// An empty-looking glyph such as a space still takes the x-height.
				top = Math.Max(top, Font.Metrics.TotalWidth() * size);
			}
			Ascent = top;
			Descent = bottom;
			double rightSpace = 0;
			if(op != null)
			{
				leftSpace = op.LeftSpace.ToDouble(size, size, 0);
				rightSpace = op.RightSpace.ToDouble(size, size, 0);
			}
			Start = Start + leftSpace;
			OffsetX = OffsetX + leftSpace;
			End = End + textWidth + rightSpace;
		}

		/// <summary>
		/// Grows the symbol upright to reach the top of tallest and the bottom of deepest (either
		/// may be null), scaling the glyph.
		/// </summary>
		public void Stretch(LayoutBox tallest, LayoutBox deepest, bool first)
		{
			double ascent = Math.Max(Ascent, tallest == null ? 0 : tallest.Ascent);
			double descent = Math.Max(Descent, deepest == null ? 0 : deepest.Descent);
			if(Height <= 0 || (ascent == Ascent && descent == Descent))
				return;
			scale = (ascent + descent) / Height;
			// The glyph's bottom, Descent below the baseline, moves down to the new descent.
			shift = Descent * scale - descent;
			Ascent = ascent;
			Descent = descent;
		}

		public override void Paint(PageBase page, double baseY)
		{
			base.Paint(page, baseY);
			if(Font == null || Text.Length == 0)
				return;
			DrawingContext context = page.ContentElement;
			context.SetFillColor(Element.Color.Resolve(page.Resources));
			if(scale == 1)
			{
				Font.DrawText(AbsoluteX, baseY - AbsoluteY, context, Text, size);
				return;
			}
			context.Save();
			context.ConcatTransform(new AffineTransform(1, 0, 0, scale, AbsoluteX, baseY - AbsoluteY + shift));
			Font.DrawText(0, 0, context, Text, size);
			context.Restore();
		}
	}
}
