/*
 * Lays out and draws enclosure notations around a row of child boxes. Format places the children
 * side by side, resolves a font and measures padding for each notation flag that is set. It then
 * widens and shifts the box, and stores the line width, circle radius and radical sizes in fields
 * that Paint reads later. Format must therefore run before Paint, which strokes each requested
 * notation in the element's colour.
 */
using System;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Rendering
{
	internal class Enclosure : LayoutBox
	{
		public Enclosure( LayoutBox parent, EnclosureSpec spec ) : base( parent, spec )
		{
		}

		double longDivWidth;
		double fontSize;
		double emHeight;
		double circleRadius;
		double lineWidth;
		double radicalHeight;
		double radicalGap;

		protected override void Format( XpsDrawingContext context )
		{
			EnclosureSpec spec = (EnclosureSpec)Element;
			// Starting at negative infinity lets the first child's ascent and descent win the
			// Math.Max below; with no contents both are set to zero instead.
			Ascent = Descent = double.NegativeInfinity;
			LayoutBox childBox;
			if ( spec.Contents.Count > 0 )
				foreach ( ElementBase child in spec.Contents )
				{
					childBox = FormatChild( child, context );
					if ( childBox != null )
					{
						End += childBox.Width;
						Ascent = Math.Max( Ascent, childBox.Ascent );
						Descent = Math.Max( Descent, childBox.Descent );
					}
				}
			else
				Ascent = Descent = 0;
			// The first child's font drives the metrics below; the element's own font is resolved
			// only when there is no child font.
			if ( Children.Count > 0 )
				Font = Children[0].Font;
			if ( Font == null )
			{
				MathFontSpec fontSpec = new MathFontSpec( Element.MathVariant, Element.FontWeight, Element.FontStyle, Element.FontFamily, Element.Parser.Root );
				bool exact = true;
				Font = context.ResolveElement( fontSpec, 49, false, ref exact );
			}

			// Every notation merges its padding into these four values with Math.Max, so
			// overlapping notations share the widest gap rather than adding up. End, Ascent and
			// Descent grow only after all notations are measured, so every measure here comes from
			// the children alone.
			double left = 0;
			double right = 0;
			double top = 0;
			double bottom = 0;
			fontSize = MathFontSpec.ComputeMaxSize( Element );
			emHeight = fontSize * Font.Metrics.EmScale();
			// The stroke is one fifteenth of the em height; size 12 with an em scale of 1 gives
			// 0.8.
			lineWidth = fontSize * Font.Metrics.EmScale() / 15;
			if ( spec.Notation.LongDiv )
			{
				longDivWidth = Height / 3;
				left = Math.Max( left, longDivWidth );
			}
			// The circle follows whichever is larger, the padded width or the padded height. With
			// width 20, height 12, size 10 and em height 10, 28 beats 22, so the radius is 14 plus
			// the line width and top and bottom get the radius minus 6.
			if ( spec.Notation.Circle )
				if ( Width + 0.8 * fontSize >= Height + emHeight )
				{
					circleRadius = ( Width + 0.8 * fontSize ) / 2 + lineWidth;
					double horizontal = 0.4 * fontSize + lineWidth;
					left = Math.Max( left, horizontal );
					right = Math.Max( right, horizontal );
					double vertical = circleRadius - Height / 2;
					top = Math.Max( top, vertical );
					bottom = Math.Max( bottom, vertical );
				}
				else
				{
					circleRadius = ( Height + emHeight ) / 2 + lineWidth;
					double horizontal = circleRadius - Width / 2;
					left = Math.Max( left, horizontal );
					right = Math.Max( right, horizontal );
					double vertical = 0.5 * emHeight + lineWidth;
					top = Math.Max( top, vertical );
					bottom = Math.Max( bottom, vertical );
				}
			// A rounded box reserves the same space as a box; the single-side flags count only
			// when neither is set.
			if ( spec.Notation.Box || spec.Notation.RoundedBox )
			{
				double horizontal = 0.4 * fontSize + lineWidth;
				left = Math.Max( left, horizontal );
				right = Math.Max( right, horizontal );
				double vertical = 0.5 * emHeight + lineWidth;
				top = Math.Max( top, vertical );
				bottom = Math.Max( bottom, vertical );
			}
			else
			{
				if ( spec.Notation.Left )
					left = Math.Max( left, 0.4 * fontSize + lineWidth );
				if ( spec.Notation.Right )
					right = Math.Max( right, 0.4 * fontSize + lineWidth );
				if ( spec.Notation.Top )
					top = Math.Max( top, 0.5 * emHeight + lineWidth );
				if ( spec.Notation.Bottom )
					bottom = Math.Max( bottom, 0.5 * emHeight + lineWidth );
			}
			// The radical reaches a quarter of the height above and a tenth below. With height 10
			// and descent 3 the total is 13.5 and the radical height is 6.75 − 3 − 1 = 2.75; the
			// hook plus gap is reserved on the left.
			if ( spec.Notation.Radical )
			{
				double over = Height * 0.25;
				double under = Height * 0.1;
				double total = Height + over + under;
				radicalHeight = total / 2 - Descent - under;
				radicalGap = 2 * lineWidth;
				double hook = ( radicalHeight + total ) / 4 + radicalGap;
				top = Math.Max( top, over );
				bottom = Math.Max( bottom, under );
				left = Math.Max( left, radicalGap + hook );
				right = Math.Max( right, radicalGap );
			}
			if ( spec.Notation.Actuarial )
			{
				top = Math.Max( top, lineWidth );
				right = Math.Max( right, lineWidth );
			}
			// Apply the merged padding, then move every child right by the left padding so the
			// content sits inside the notation.
			End = End + left + right;
			Ascent = Ascent + top;
			Descent = Descent + bottom;
			foreach ( LayoutBox child in Children )
				child.OffsetX = child.OffsetX + left;
		}

		public override void Paint( PageBase page, double baseY )
		{
			// In the coordinates below, baseY minus AbsoluteY is the box baseline, adding Ascent
			// reaches the top edge and subtracting Descent reaches the bottom edge.
			base.Paint( page, baseY );
			EnclosureSpec spec = (EnclosureSpec)Element;
			page.ContentElement.SetLineWidth( lineWidth );
			IColor color = Element.Color.Resolve( page.Resources );
			page.ContentElement.SetStrokeColor( color );
			if ( spec.Notation.LongDiv )
			{
				// The bracket curves from the top-left corner to the bottom-left corner, with both
				// control points pushed out by the bulge width; an overbar then runs along the
				// top.
				page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent );
				double control1X = ( AbsoluteX - Start + longDivWidth );
				double control1Y = ( baseY - AbsoluteY - Descent + Height * 3 / 4 );
				double control2X = ( AbsoluteX - Start + longDivWidth );
				double control2Y = ( baseY - AbsoluteY - Descent + Height * 1 / 4 );
				double endX = ( AbsoluteX - Start );
				double endY = ( baseY - AbsoluteY - Descent );
				page.ContentElement.CurveTo( control1X, control1Y, control2X, control2Y, endX, endY );
				page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX + End, baseY - AbsoluteY + Ascent ).PaintPath( PageOptions2.Printable );
			}
			if ( spec.Notation.Circle )
				page.ContentElement.Circle( AbsoluteX + Width / 2, baseY - AbsoluteY - Descent + Height / 2, circleRadius ).PaintPath( PageOptions2.Printable );
			if ( spec.Notation.Actuarial )
				page.ContentElement.MoveTo( AbsoluteX + End, baseY - AbsoluteY - Descent ).LineTo( AbsoluteX + End, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent ).PaintPath( PageOptions2.Printable );
			// Box and rounded box both draw the same closed rectangle with square corners.
			if ( spec.Notation.Box || spec.Notation.RoundedBox )
			{
				page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX - Start, baseY - AbsoluteY - Descent ).LineTo( AbsoluteX + End, baseY - AbsoluteY - Descent ).LineTo( AbsoluteX + End, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent ).PaintPath( PageOptions2.Printable );
			}
			else
			{
				// Each requested side adds a segment to one path, which is stroked once after all
				// four checks.
				if ( spec.Notation.Left )
					page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX - Start, baseY - AbsoluteY - Descent );
				if ( spec.Notation.Right )
					page.ContentElement.MoveTo( AbsoluteX + End, baseY - AbsoluteY - Descent ).LineTo( AbsoluteX + End, baseY - AbsoluteY + Ascent );
				if ( spec.Notation.Top )
					page.ContentElement.MoveTo( AbsoluteX + End, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent );
				if ( spec.Notation.Bottom )
					page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY - Descent ).LineTo( AbsoluteX + End, baseY - AbsoluteY - Descent );
				page.ContentElement.PaintPath( PageOptions2.Printable );
			}
			if ( spec.Notation.UpDiagonalStrike )
				page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY - Descent ).LineTo( AbsoluteX + End, baseY - AbsoluteY + Ascent ).PaintPath( PageOptions2.Printable );
			if ( spec.Notation.DownDiagonalStrike )
				page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX + End, baseY - AbsoluteY - Descent ).PaintPath( PageOptions2.Printable );
			// The strike height is measured from the baseline; with ascent 8, descent 2 and height
			// 10, the first branch gives 5 − 2 = 3.
			if ( spec.Notation.HorizontalStrike )
			{
				double strikeY;
				if ( Ascent > Descent )
					strikeY = Height / 2 - Descent;
				else
					strikeY = Ascent - Height / 2;
				page.ContentElement.MoveTo( AbsoluteX - Start, baseY - AbsoluteY + strikeY ).LineTo( AbsoluteX + End, baseY - AbsoluteY + strikeY ).PaintPath( PageOptions2.Printable );
			}
			if ( spec.Notation.VerticalStrike )
				page.ContentElement.MoveTo( AbsoluteX - Start + Width / 2, baseY - AbsoluteY + Ascent ).LineTo( AbsoluteX + Width / 2, baseY - AbsoluteY - Descent ).PaintPath( PageOptions2.Printable );
			// One path draws a short tick at the radical height, a descender to just above the
			// bottom, an ascender to just below the top, and a bar to the right edge ending in a
			// drop of the gap width.
			if ( spec.Notation.Radical )
			{
				double x = AbsoluteX;
				double y = baseY + radicalHeight - AbsoluteY - radicalGap - 0.5 * lineWidth;
				DrawingContext tick = page.ContentElement.MoveTo( x, y ).LineTo( x = x + radicalGap, y );
				DrawingContext descender = tick.LineTo( x = x + radicalHeight / 4, y = baseY - AbsoluteY - Descent + 2 * lineWidth );
				DrawingContext ascender = descender.LineTo( x = x + Height / 4, y = baseY - AbsoluteY + Ascent - 0.5 * lineWidth );
				double barEnd = ( AbsoluteX + End - 0.5 * lineWidth );
				x = barEnd;
				ascender.LineTo( barEnd, y ).LineTo( x, y - radicalGap ).PaintPath( PageOptions2.Printable );
			}
		}
	}
}
