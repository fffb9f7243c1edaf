/*
 * Lays out a fraction as a numerator and a denominator, either stacked around a horizontal rule or
 * set side by side across a slanted one. Format resolves the font, derives the axis shift and rule
 * thickness, positions both parts and adds side padding. The fields it sets are read later by
 * Paint, which strokes the rule only when its thickness is positive, and by PaintHighlight, which
 * fills the background shifted by the axis.
 */
using System;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Rendering
{
	internal class Fraction : LayoutBox
	{
		public Fraction( LayoutBox parent, FractionSpec spec ) : base( parent, spec )
		{
		}

		double ruleThickness;
		double axisShift;
		double sidePadding;
		public double RuleThickness
		{
			get
			{
				return ruleThickness;
			}
		}

		public double AxisShift
		{
			get
			{
				return axisShift;
			}
		}

		double bevelStartX;
		double bevelEndX;

		protected override void Format( XpsDrawingContext context )
		{
			FractionSpec spec = (FractionSpec)Element;
			LayoutBox numerator = FormatChild( spec.Numerator, context );
			LayoutBox denominator = FormatChild( spec.Denominator, context );
			Font = numerator.Font;
			if ( Font == null )
			{
				MathFontSpec fontSpec = new MathFontSpec( Element.MathVariant, Element.FontWeight, Element.FontStyle, Element.FontFamily, Element.Parser.Root );
				bool exact = true;
				Font = context.ResolveElement( fontSpec, 49, false, ref exact );
			}
			double size = MathFontSpec.ComputeMaxSize( Element );
			int glyph;
			double glyphTop;
			double glyphHeight;
			// The axis shift is the vertical middle of the glyph for character 45, scaled by the
			// size; without that glyph the font's bottom bound is used.
			if ( Font.HasCharacter( 45, true ) )
			{
				glyph = Font.GetGlyphIndex(45);
				glyphTop = Font.Metrics[glyph].Top;
				glyphHeight = Font.Metrics[glyph].Top + Font.Metrics[glyph].Bottom;
				axisShift = size * ( glyphTop - glyphHeight / 2 );
			}
			else
				axisShift = -size * Font.Metrics.Bounds.Bottom;
			BaselineOffset = BaselineOffset - axisShift;
			// Unit 0 treats the value as a multiple of one fifteenth of the em height; value 2 at
			// size 12 with em scale 1 gives 1.6.
			if ( spec.LineThickness.Unit == 0 )
				ruleThickness = spec.LineThickness.Value * size * Font.Metrics.EmScale() / 15;
			else
				ruleThickness = spec.LineThickness.ToDouble( size, size * Font.Metrics.EmScale(), 0 );
			double numeratorGap;
			double denominatorGap;
			if ( !spec.Bevelled.Value )
			{
				numeratorGap = 0.25;
				denominatorGap = 0.25;
			}
			else
				numeratorGap = denominatorGap = 0;
			// Each part keeps a quarter of its height as a gap from the rule, or none when
			// bevelled. With numerator height 8, rule 1 and axis shift 3, the ascent is 10 + 0.5 +
			// 3 = 13.5.
			Ascent = numerator.Height * ( 1 + numeratorGap ) + ruleThickness / 2 + axisShift;
			Descent = denominator.Height * ( 1 + denominatorGap ) + ruleThickness / 2 - axisShift;
			numerator.OffsetY = numerator.OffsetY + -numerator.Descent - numerator.Height * numeratorGap - ruleThickness / 2;
			denominator.OffsetY = denominator.OffsetY + denominator.Ascent + denominator.Height * denominatorGap + ruleThickness / 2;
			if ( !spec.Bevelled.Value )
			{
				// The stacked width is the wider part plus 20 percent; an align value of 2 puts a
				// part at the right edge, 1 centres it, and any other value leaves it at the left.
				End = End + Math.Max( numerator.End, denominator.End );
				End *= 1.2;
				if ( spec.DenominatorAlign.Value == 2 )
					denominator.OffsetX = denominator.OffsetX + Width - denominator.Width;
				else
					if ( spec.DenominatorAlign.Value == 1 )
						denominator.OffsetX = denominator.OffsetX + ( Width - denominator.Width ) / 2;
				if ( spec.NumeratorAlign.Value == 2 )
					numerator.OffsetX = numerator.OffsetX + Width - numerator.Width;
				else
					if ( spec.NumeratorAlign.Value == 1 )
						numerator.OffsetX = numerator.OffsetX + ( Width - numerator.Width ) / 2;
			}
			else
			{
				// The bevel runs 3.7 up for each unit across. With a zero gap, denominator height
				// 5 and the ascent larger, the offset between the parts is 10 / 3.7, about 2.7.
				double slope = 3.7;
				double offset = 0;
				if ( Ascent > Descent )
					offset = 2 * denominator.Height * ( 1 + denominatorGap ) / slope;
				else
					offset = Height / slope;
				End = numerator.Width + offset + denominator.Width;
				bevelStartX = numerator.End;
				bevelEndX = numerator.End + Height / slope;
				denominator.OffsetX = denominator.OffsetX + numerator.End + offset;
			}
			// A ninth of the size pads both sides; Paint and PaintHighlight subtract it again so
			// the rule and highlight stop short of the right padding.
			sidePadding = size * 2 / 18;
			Start = Start + sidePadding;
			OffsetX = OffsetX + sidePadding;
			End = End + sidePadding;
		}

		public override void Paint( PageBase page, double baseY )
		{
			base.Paint( page, baseY );
			if ( ruleThickness > 0 )
			{
				page.ContentElement.SetLineWidth( ruleThickness );
				IColor color = Element.Color.Resolve( page.Resources );
				page.ContentElement.SetStrokeColor( color );
				if ( !( (FractionSpec)Element ).Bevelled.Value )
				{
					page.ContentElement.MoveTo( AbsoluteX, baseY - AbsoluteY );
					page.ContentElement.LineTo( AbsoluteX + End - sidePadding, baseY - AbsoluteY );
				}
				else
				{
					page.ContentElement.MoveTo( AbsoluteX + bevelStartX, baseY - AbsoluteY - Descent - axisShift );
					page.ContentElement.LineTo( AbsoluteX + bevelEndX, baseY - AbsoluteY + Ascent - axisShift );
				}
				page.ContentElement.PaintPath( PageOptions2.Printable );
			}
		}

		public override void PaintHighlight( PageBase page, double baseY )
		{
			if ( this.Element == null )
				return;
			IColor color = this.Element.BackgroundColor.Resolve( page.Resources );
			page.ContentElement.SetFillColor( color );
			page.ContentElement.Rectangle( new BoundingBox( AbsoluteX, baseY - AbsoluteY - Descent - axisShift, AbsoluteX + End - sidePadding, baseY - AbsoluteY + Ascent - axisShift ) );
			page.ContentElement.PaintPath( PageOptions2.Selectable );
		}
	}
}
