/*
 * Drawing helpers for VML shapes. CreateTransform builds an affine map from a shape's coordinate
 * origin and coordinate size onto its bounds, with the y axis flipped. ApplyOpacity gives a color
 * a set alpha and turns a matching key color transparent.
 */
using Reader.Drawing;
using Reader.Drawing.Colors;
using App.Core;
using Core.Model;
using Core.Model.Status;

namespace Vml.Drawing
{
	internal class ShapeTransforms
	{
		#region ShapeTransforms
		internal static AffineTransform CreateTransform(CoordinatePair origin, CoordinatePair size, BoundingBox bounds)
		{
			if(origin == null && size == null)
			{
				return null;
			}
				
			double x1, y1;
			if(origin != null)
			{
				x1 = origin.MeasureX();
				y1 = origin.MeasureY();
			}
			else
			{
				x1 = 0;
				y1 = 0;
			}

			double k1,k2;

			// k1 and k2 are coordinate units per bounds unit. With no size, 1000 units span the
			// bounds, so bounds 200 wide give k1 = 5.
			if(size != null)
			{
				k1 = size.MeasureX()/bounds.Width;
				k2 = size.MeasureY()/bounds.Height;
			}
			else
			{
				k1 = 1000/bounds.Width;
				k2 = 1000/bounds.Height;
			}
		
			// Moves the origin to the flipped y axis: the origin's y goes to the top of the bounds.
			// This uses k2 before it is checked for zero.
			y1 =(k2)*bounds.Height+ y1;
			// A zero scale becomes 1 so the divisions below stay finite.
			if(k1 == 0)
				k1 = 1;
			if(k2 == 0)
				k2 = 1;
			return new AffineTransform(1/k1, 0, 0, -1/k2, -x1/k1, y1/k2);
		}

		/// <summary>
		/// Returns null for a null color. Otherwise it applies the opacity first and then compares
		/// the result with the key color.
		/// </summary>
		public static ColorValue ApplyOpacity(ColorValue color, ColorValue keyColor, double opacity)
		{
			if(color == null)
			{
				return null;
			}
			return MaskKeyColor(WithOpacity(color, opacity), keyColor);
		}

		static ColorValue WithOpacity(ColorValue color, double opacity)
		{
			RgbColor rgb;
			System.Drawing.Color tmp = color.Color;
			// Scales each channel from 0..255 to 0..1 and uses opacity as the alpha.
			rgb = new RgbColor(tmp.R/255.0, color.Color.G/255.0, color.Color.B/255.0, opacity);
			return new ColorValue((System.Drawing.Color)rgb);
		}
		static ColorValue MaskKeyColor(ColorValue color, ColorValue keyColor)
		{
			if(keyColor == null)
			{
				return color;
			}
			// test color only
			if(color.Color == keyColor.Color)
			{
				return new ColorValue(System.Drawing.Color.Transparent);
			}
			return color;
		}
		#endregion
	} 
}
