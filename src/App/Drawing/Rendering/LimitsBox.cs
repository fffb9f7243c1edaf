/*
 * Places a base with an underscript and an overscript. Format formats all three children first,
 * then chooses a layout. If the base is an operator whose DisplayStyle is false and MovableLimits
 * is true, both scripts go to the right of the base, shifted down and up. Otherwise they are
 * centred below and above it, with a gap. A stretchy one-character script matching either listed
 * code has its text emptied, and a flag is set for it. Paint, which reads the flags and thickness
 * that Format leaves in the fields, then strokes a rule of that thickness across the box.
 */
using System;
using Reader.Drawing;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;


namespace App.Drawing.Rendering
{


	///////////////////////////////////////////////////
	// LimitsBox
	///////////////////////////////////////////////////

	internal class LimitsBox: LayoutBox
	{
		private double script_space;
		/// <summary>
		/// Rule thickness, a fifteenth of the em-scaled maximum font size. It is set in Format only
		/// when a rule is needed, and Paint reads it.
		/// </summary>
		private double em_size_scale_f;
		/// <summary>
		/// Set by Format when the underscript glyph was replaced by a stroked rule. Paint reads it.
		/// </summary>
		private bool has_underline;
		private bool has_overline;
		/// <summary>
		/// Vertical space between the base and each script in the stacked layout.
		/// </summary>
		private double under_gap;
		private double over_gap;


		///////////////////////////////////////////////////
		// LimitsBox::initializator                               
		///////////////////////////////////////////////////

		public LimitsBox(LayoutBox Parent, LimitsModel Source):base(Parent, Source)
		{
		}


		///////////////////////////////////////////////////
		// LimitsBox::Format                               
		///////////////////////////////////////////////////

		protected override void Format(XpsDrawingContext context)
		{
			LimitsModel FractionSource = this.Element as LimitsModel;

			LayoutBox base_box = this.FormatChild(FractionSource.Base, context);
			LayoutBox under_box = this.FormatChild(FractionSource.Underscript, context);
			LayoutBox over_box = this.FormatChild(FractionSource.Overscript, context);

			// The box uses the base's font. If the base has none, a font is resolved from this
			// element's own variant, weight, style and family.
			this.Font = base_box.Font;
			if (this.Font == null)
			{
				MathFontSpec sharedState = new MathFontSpec(this.Element.MathVariant, this.Element.FontWeight,
					this.Element.FontStyle, this.Element.FontFamily, this.Element.Parser.Root);
				bool resolved = true;
				this.Font = context.ResolveElement(sharedState, 49, false, ref resolved);
			}

			OperatorElement FractionBarSource = FractionSource.Base as OperatorElement;
			if (FractionBarSource != null && !FractionBarSource.DisplayStyle.Value && FractionBarSource.MovableLimits.Value)
			{
				// Worked example: a base with Ascent 8 and Descent 4 has Height 12, so with an
				// underscript Descent of 2 the underscript moves by 2 + 3 + 4 = 9. Both scripts
				// move right past the base.
				under_box.OffsetY += under_box.Descent + base_box.Height / 4 + base_box.Descent;
				under_box.OffsetX += base_box.Width + this.script_space;
				over_box.OffsetY -= base_box.Ascent + over_box.Descent - base_box.Height / 4;
				over_box.OffsetX += base_box.Width + this.script_space;

				// The box reaches as high as the raised overscript, but never less than the base.
				this.Ascent = Math.Max(base_box.Ascent, over_box.Height + base_box.Ascent - base_box.Height / 4);
				this.Descent = Math.Max(base_box.Descent, under_box.Descent + base_box.Descent + base_box.Height / 4);
				this.End = base_box.Width + Math.Max(under_box.Width, over_box.Width) + this.script_space;
			}
			else
			{
				// An accent sits closer. For a script of height 9 the gap is 0.9 when it is an
				// accent and 3 when it is not.
				this.under_gap = FractionSource.AccentUnder.Value ? under_box.Height / 10 : under_box.Height / 3;
				under_box.OffsetY += under_box.Ascent + base_box.Descent + this.under_gap;
				under_box.OffsetX += (base_box.Width - under_box.Width) / 2;

				this.over_gap = FractionSource.Accent.Value ? over_box.Height / 10 : over_box.Height / 3;
				over_box.OffsetY -= base_box.Ascent + over_box.Descent + this.over_gap;
				over_box.OffsetX += (base_box.Width - over_box.Width) / 2;

				// The scripts are stacked, so ascent and descent are the sums of the heights and
				// gaps on each side.
				this.Ascent = over_box.Height + base_box.Ascent + this.over_gap;
				this.Descent = under_box.Height + base_box.Descent + this.under_gap;

				this.End = Math.Max(base_box.Width, Math.Max(under_box.Width, over_box.Width));

				// Moves this box by half of any width the scripts add beyond the base's width.
				this.OffsetX += (this.Width - base_box.Width) / 2;

				double font_size = MathFontSpec.ComputeMaxSize(this.Element);

				if (over_box as SymbolElement != null && ((SymbolElement)over_box).Text.Length == 1 && ((SymbolElement)over_box).Element.IsStretchy.Value)
				{
					if (((SymbolElement)over_box).Text[0] == 175 || ((SymbolElement)over_box).Text[0] == 818)	// '¯' o U+0332
					{
						// For example, when font_size times EmScale is 30, the thickness is 2. The
						// script's height is then swapped for the rule's thickness in the ascent.
						em_size_scale_f = font_size * Font.Metrics.EmScale() / 15;

						Ascent += em_size_scale_f - over_box.Height;

						// The glyph text is emptied, so the rule drawn in Paint takes its place.
						has_overline = true;
						((SymbolElement)over_box).Text = ((SymbolElement)over_box).Text.Remove(0, ((SymbolElement)over_box).Text.Length);
					}
				}

				if (under_box as SymbolElement != null && ((SymbolElement)under_box).Text.Length == 1 && ((SymbolElement)under_box).Element.IsStretchy.Value)
				{
					if (((SymbolElement)under_box).Text[0] == 175 || ((SymbolElement)under_box).Text[0] == 818)	// '¯' o U+0332
					{
						em_size_scale_f = font_size * Font.Metrics.EmScale() / 15;

						// Same substitution as for the overscript, applied to the descent.
						Descent += em_size_scale_f - under_box.Height;

						this.has_underline = true;
						((SymbolElement)under_box).Text = ((SymbolElement)under_box).Text.Remove(0, ((SymbolElement)under_box).Text.Length);
					}
				}
			}
		}


		///////////////////////////////////////////////////
		// LimitsBox::Paint                               
		///////////////////////////////////////////////////

		public override void Paint(PageBase page, double origin)
		{
			// The children are painted first, so the rules are drawn over them.
			base.Paint(page, origin);

			LimitsModel source = this.Element as LimitsModel;
			if (this.has_overline)
			{
				page.ContentElement.SetStrokeColor(source.Overscript.Color.Resolve(page.Resources));
				page.ContentElement.SetLineWidth(this.em_size_scale_f);
				// The rule runs from -Start to End across the box's full width. It lies one
				// thickness below the box's top edge, and the underline lies one thickness above
				// the bottom edge.
				page.ContentElement.MoveTo(this.AbsoluteX - this.Start, origin - this.AbsoluteY + this.Ascent - this.em_size_scale_f);
				page.ContentElement.LineTo(this.AbsoluteX + this.End, origin - this.AbsoluteY + this.Ascent - this.em_size_scale_f);
				page.ContentElement.Stroke(PageOptions2.Printable);
			}
			if (this.has_underline)
			{
				page.ContentElement.SetStrokeColor(source.Underscript.Color.Resolve(page.Resources));
				page.ContentElement.SetLineWidth(this.em_size_scale_f);
				page.ContentElement.MoveTo(this.AbsoluteX - this.Start, origin - this.AbsoluteY - this.Descent + this.em_size_scale_f);
				page.ContentElement.LineTo(this.AbsoluteX + this.End, origin - this.AbsoluteY - this.Descent + this.em_size_scale_f);
				page.ContentElement.Stroke(PageOptions2.Printable);
			}
		}
	}
}
