/*
 * Lays out a base with columns of subscript and superscript pairs before and after it. Each list
 * is read two entries at a time, subscript then superscript, so a trailing unpaired entry is never
 * formatted. Each column is as wide as its wider script, and both scripts are centred in it.
 */
using System;
using Reader.Drawing;

namespace App.Drawing.Rendering
{
	internal class StackedLimits : LayoutBox
	{
		public StackedLimits( LayoutBox parent, StackSpec spec ) : base( parent, spec )
		{
		}

		protected override void Format( XpsDrawingContext context )
		{
			StackSpec spec = (StackSpec)Element;
			LayoutBox baseBox = FormatChild( spec.Base, context );
			if ( baseBox != null )
				Font = baseBox.Font;
			if ( Font == null )
			{
				MathFontSpec fontSpec = new MathFontSpec( Element.MathVariant, Element.FontWeight, Element.FontStyle, Element.FontFamily, Element.Parser.Root );
				bool exact = true;
				Font = context.ResolveElement( fontSpec, 49, false, ref exact );
			}
			int index;
			double maxSubHeight = 0, maxSupHeight = 0, preWidth = 0;
			for ( index = 0; index < spec.PreScripts.Count - 1; index++, index++ )
			{
				LayoutBox sub;
				LayoutBox sup;
				sub = FormatChild( spec.PreScripts[index] as ElementBase, context );
				sup = FormatChild( spec.PreScripts[index + 1] as ElementBase, context );
				double columnWidth = Math.Max( sub.Width, sup.Width );
				maxSupHeight = Math.Max( maxSupHeight, sup.Height );
				maxSubHeight = Math.Max( maxSubHeight, sub.Height );
				// The scripts overlap the base by a quarter of its height: the subscript drops
				// below the base's descent and the superscript rises above its ascent, each less
				// that quarter.
				sub.OffsetY = sub.OffsetY + sub.Ascent - baseBox.Height / 4 + baseBox.Descent;
				sub.OffsetX = sub.OffsetX + preWidth + ( columnWidth - sub.Width ) / 2;
				sup.OffsetY = sup.OffsetY - ( baseBox.Ascent + sup.Descent - baseBox.Height / 4 );
				sup.OffsetX = sup.OffsetX + preWidth + ( columnWidth - sup.Width ) / 2;
				preWidth = preWidth + columnWidth;
			}
			// Prescript columns push the base right, and postscript columns start after the base.
			baseBox.OffsetX = baseBox.OffsetX + preWidth;
			double postWidth = 0;
			for ( index = 0; index < spec.PostScripts.Count - 1; index++, index++ )
			{
				LayoutBox sub;
				LayoutBox sup;
				sub = FormatChild( spec.PostScripts[index] as ElementBase, context );
				sup = FormatChild( spec.PostScripts[index + 1] as ElementBase, context );
				double columnWidth = Math.Max( sub.Width, sup.Width );
				maxSupHeight = Math.Max( maxSupHeight, sup.Height );
				maxSubHeight = Math.Max( maxSubHeight, sub.Height );
				sub.OffsetY = sub.OffsetY + sub.Ascent - baseBox.Height / 4 + baseBox.Descent;
				sub.OffsetX = sub.OffsetX + preWidth + baseBox.Width + postWidth + ( columnWidth - sub.Width ) / 2;
				sup.OffsetY = sup.OffsetY - ( baseBox.Ascent + sup.Descent - baseBox.Height / 4 );
				sup.OffsetX = sup.OffsetX + preWidth + baseBox.Width + postWidth + ( columnWidth - sup.Width ) / 2;
				postWidth = postWidth + columnWidth;
			}
			// The box grows only where the tallest script reaches past the base; with base ascent
			// 6, height 8 and a superscript of height 4, the ascent is max(6, 4 + 6 − 2) = 8.
			Ascent = Ascent = Math.Max( baseBox.Ascent, maxSupHeight + baseBox.Ascent - baseBox.Height / 4 );
			Descent = Math.Max( baseBox.Descent, maxSubHeight + baseBox.Descent - baseBox.Height / 4 );
			End = preWidth + baseBox.Width + postWidth;
		}
	}
}
