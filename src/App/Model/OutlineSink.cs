using System;

namespace App.Model
{
	/// <summary>
	/// Receives the outline of a glyph program, in font units, and keeps its bounding box (curves
	/// by their extremes, not their control points) and its advance width.
	/// </summary>
	class OutlineSink
	{
		private double left = double.MaxValue, bottom = double.MaxValue, right = double.MinValue, top = double.MinValue;
		private double x, y;
		private double width;

		public double Width
		{
			get { return width; }
			set { width = value; }
		}

		public bool IsEmpty
		{
			get { return left > right; }
		}

		/// <summary>
		/// Left, bottom, right and top, rounded outwards; all 0 for an empty outline.
		/// </summary>
		public int[] Bounds
		{
			get
			{
				if ( IsEmpty )
					return new int[4];
				return new int[] { (int)Math.Floor( left ), (int)Math.Floor( bottom ), (int)Math.Ceiling( right ), (int)Math.Ceiling( top ) };
			}
		}

		public void MoveTo( double x, double y )
		{
			this.x = x;
			this.y = y;
		}

		public void LineTo( double x, double y )
		{
			Add( this.x, this.y );
			Add( x, y );
			this.x = x;
			this.y = y;
		}

		public void CurveTo( double x1, double y1, double x2, double y2, double x3, double y3 )
		{
			Add( x, y );
			Add( x3, y3 );
			AddExtremes( x, x1, x2, x3, true );
			AddExtremes( y, y1, y2, y3, false );
			x = x3;
			y = y3;
		}

		public void ClosePath()
		{
		}

		private void Add( double px, double py )
		{
			left = Math.Min( left, px );
			right = Math.Max( right, px );
			bottom = Math.Min( bottom, py );
			top = Math.Max( top, py );
		}

		/// <summary>
		/// Widens the box by the points where the cubic's derivative is zero inside the curve.
		/// </summary>
		private void AddExtremes( double p0, double p1, double p2, double p3, bool horizontal )
		{
			double a = -p0 + 3*p1 - 3*p2 + p3, b = 2*( p0 - 2*p1 + p2 ), c = p1 - p0;
			double[] roots = new double[2];
			int count = 0;
			if ( Math.Abs( a ) < 1e-12 )
			{
				if ( Math.Abs( b ) > 1e-12 )
					roots[count++] = -c/b;
			}
			else
			{
				double d = b*b - 4*a*c;
				if ( d >= 0 )
				{
					roots[count++] = ( -b + Math.Sqrt( d ) )/( 2*a );
					roots[count++] = ( -b - Math.Sqrt( d ) )/( 2*a );
				}
			}
			for ( int i = 0; i < count; i++ )
			{
				double t = roots[i];
				if ( t <= 0 || t >= 1 )
					continue;
				double u = 1 - t, v = u*u*u*p0 + 3*u*u*t*p1 + 3*u*t*t*p2 + t*t*t*p3;
				if ( horizontal )
				{
					left = Math.Min( left, v );
					right = Math.Max( right, v );
				}
				else
				{
					bottom = Math.Min( bottom, v );
					top = Math.Max( top, v );
				}
			}
		}
	}
}
