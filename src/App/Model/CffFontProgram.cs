/*
 * Interprets one glyph's Type 2 charstring. Operands are decoded onto a stack, and path operators
 * become relative moves, lines and curves that Apply maps through an affine matrix into an
 * OutlineSink. Render resets the per-run fields, runs the bytes through Run, which recurses into
 * local or global subroutines, and closes any open subpath. Only a top-level render records bounds
 * and counts a use. An endchar with four operands draws two other glyphs, or only lists them for
 * ListGlyphs.
 */
using System;
using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// The Type 2 charstring of one CFF glyph. Render runs it: the path goes to the sink through
	/// the matrix, the width (nominal width plus the optional first operand, or the default width)
	/// is set on the sink, and a top-level render keeps the outline's bounds and counts the use.
	/// The accented characters of seac (endchar with four operands) draw their base and accent
	/// glyphs nested.
	/// </summary>
	class CffFontProgram : FontProgram
	{
		private byte[] data;
		private int usageCount;

		// The state of one run.
		private double[] stack = new double[48];
		/// <summary>
		/// count is the number of operands on the stack and stems the hint count that sizes
		/// hintmask bytes. depth is the subroutine nesting, which endchar sets to -1 so that every
		/// level unwinds.
		/// </summary>
		private int count, stems, depth;
		private bool widthRead, open;
		private double x, y;
		private double[] transform;
		private OutlineSink target;
		private GlyphCollection collection;
		private int fontDict;
		/// <summary>
		/// Non-null only during ListGlyphs, when seac records glyph indices here instead of
		/// drawing.
		/// </summary>
		private ArrayList components;

		public CffFontProgram( Stream stream )
		{
			baseStream = stream;
			data = new byte[stream.Length];
			stream.Position = 0;
			stream.Read( data, 0, data.Length );
		}

		public override bool IsValid
		{
			get { return data.Length > 0; }
		}

		public override int UsageCount
		{
			get { return usageCount; }
		}

		public override int Length
		{
			get { return data.Length; }
		}

		public override bool IsEmbeddable
		{
			get { return true; }
		}

		internal override void Render( OutlineSink sink, GlyphCollection glyphs, int index, double[] matrix, bool nested )
		{
			// The run state lives in fields, so the lock keeps two renders of this program from
			// sharing it. The lock is reentrant, which lets ListGlyphs call in while it holds the
			// lock.
			lock ( this )
			{
				target = sink;
				collection = glyphs;
				transform = matrix;
				fontDict = hasExplicitIndex ? explicitIndex : glyphs.GetFontDict( index );
				count = stems = depth = 0;
				widthRead = open = false;
				x = y = 0;
				Run( data );
				// Closes a subpath left open by a charstring that ended without endchar.
				if ( open )
					sink.ClosePath();
				// Nested renders draw into a caller's sink, so the bounds and the usage count are
				// left to the top-level render.
				if ( nested )
					return;
				bounds = sink.Bounds;
				usageCount++;
			}
		}

		internal override void WriteGlyphPath( OutlineSink sink, TrueTypeReader reader, int x, int y )
		{
			Render( sink, reader.Glyphs, reader.Glyphs.IndexOf( this ), new double[] { 1, 0, 0, 1, x, y }, false );
		}

		/// <summary>
		/// The glyphs that seac draws into this one (base, then accent).
		/// </summary>
		public override ArrayList ListGlyphs( GlyphCollection glyphs, double[] matrix )
		{
			lock ( this )
			{
				components = new ArrayList();
				try
				{
					// A scratch sink takes the drawing; only the component indices matter here.
					Render( new OutlineSink(), glyphs, glyphs.IndexOf( this ), matrix, true );
					return components;
				}
				finally
				{
					components = null;
				}
			}
		}

		private void Run( byte[] code )
		{
			if ( ++depth > 10 )
				throw new InvalidDataException( "Charstring subroutines nested too deep" );
			int at = 0;
			while ( at < code.Length )
			{
				int b0 = code[at++];
				// Bytes 32 to 255 and byte 28 are operands; bytes 0 to 31 other than 28 are
				// operators.
				if ( b0 >= 32 || b0 == 28 )
				{
					if ( count == stack.Length )
						throw new InvalidDataException( "Charstring stack overflow" );
					if ( b0 == 28 )
					{
						Need( code, at, 2 );
						stack[count++] = (short)( ( code[at] << 8 ) | code[at + 1] );
						at += 2;
					}
					else if ( b0 <= 246 )
						stack[count++] = b0 - 139;
					else if ( b0 <= 250 )
					{
						Need( code, at, 1 );
						// Bytes 247 to 250 with the next byte give 108 to 1131: 247, 0 gives 108
						// and 250, 255 gives 1131. Single bytes 32 to 246 give -107 to 107, and
						// 251 to 254 mirror this range negatively.
						stack[count++] = ( b0 - 247 )*256 + code[at++] + 108;
					}
					else if ( b0 <= 254 )
					{
						Need( code, at, 1 );
						stack[count++] = -( b0 - 251 )*256 - code[at++] - 108;
					}
					else
					{
						Need( code, at, 4 );
						stack[count++] = ( ( code[at] << 24 ) | ( code[at + 1] << 16 ) | ( code[at + 2] << 8 ) | code[at + 3] )/65536.0;
						at += 4;
					}
					continue;
				}
				switch ( b0 )
				{
					case 1: case 3: case 18: case 23:
						// Stem hints take pairs, so an odd count means a width sits at the bottom
						// of the stack.
						Width( count % 2 == 1 );
						stems += count/2;
						count = 0;
						break;
					case 19: case 20:
						Width( count % 2 == 1 );
						stems += count/2;
						count = 0;
						// hintmask and cntrmask are followed by one mask bit per stem, rounded up
						// to whole bytes, so 12 stems skip 2 bytes. Operands just before them
						// count as stems first.
						at += ( stems + 7 )/8;
						break;
					case 21:
						Width( count > 2 );
						MoveBy( stack[count - 2], stack[count - 1] );
						break;
					case 22:
						Width( count > 1 );
						MoveBy( stack[count - 1], 0 );
						break;
					case 4:
						Width( count > 1 );
						MoveBy( 0, stack[count - 1] );
						break;
					case 5:
						for ( int i = 0; i + 1 < count; i += 2 )
							LineBy( stack[i], stack[i + 1] );
						count = 0;
						break;
					case 6: case 7:
						// hlineto (6) starts horizontal and vlineto (7) starts vertical, then they
						// alternate: hlineto 10 20 30 goes right 10, up 20, then right 30.
						for ( int i = 0; i < count; i++ )
						{
							if ( ( i % 2 == 0 ) == ( b0 == 6 ) )
								LineBy( stack[i], 0 );
							else
								LineBy( 0, stack[i] );
						}
						count = 0;
						break;
					case 8:
						for ( int i = 0; i + 5 < count; i += 6 )
							CurveBy( stack[i], stack[i + 1], stack[i + 2], stack[i + 3], stack[i + 4], stack[i + 5] );
						count = 0;
						break;
					case 24:
					{
						int i = 0;
						// rcurveline draws curves while at least 8 operands remain, leaving the
						// last 2 for the line, so 8 operands give one curve and one line.
						for ( ; i + 7 < count; i += 6 )
							CurveBy( stack[i], stack[i + 1], stack[i + 2], stack[i + 3], stack[i + 4], stack[i + 5] );
						if ( i + 1 < count )
							LineBy( stack[i], stack[i + 1] );
						count = 0;
						break;
					}
					case 25:
					{
						int i = 0;
						// rlinecurve draws lines while at least 8 operands remain, leaving 6 for
						// the curve, so 10 operands give two lines and one curve.
						for ( ; i + 7 < count; i += 2 )
							LineBy( stack[i], stack[i + 1] );
						if ( i + 5 < count )
							CurveBy( stack[i], stack[i + 1], stack[i + 2], stack[i + 3], stack[i + 4], stack[i + 5] );
						count = 0;
						break;
					}
					case 26: case 27:
					{
						// vvcurveto and hhcurveto: an odd count starts with the other direction's
						// first delta.
						int i = 0;
						double first = 0;
						if ( count % 2 == 1 )
							first = stack[i++];
						for ( ; i + 3 < count; i += 4 )
						{
							if ( b0 == 26 )
								CurveBy( first, stack[i], stack[i + 1], stack[i + 2], 0, stack[i + 3] );
							else
								CurveBy( stack[i], first, stack[i + 1], stack[i + 2], stack[i + 3], 0 );
							first = 0;
						}
						count = 0;
						break;
					}
					case 30: case 31:
					{
						// vhcurveto and hvcurveto: the curves alternate between starting
						// vertically and horizontally; a fifth operand ends the last one off-axis.
						bool horizontal = b0 == 31;
						for ( int i = 0; i + 3 < count; i += 4 )
						{
							// Only the final curve, with exactly 5 operands left, gets the
							// off-axis end delta.
							double last = count - i == 5 ? stack[i + 4] : 0;
							if ( horizontal )
								CurveBy( stack[i], 0, stack[i + 1], stack[i + 2], last, stack[i + 3] );
							else
								CurveBy( 0, stack[i], stack[i + 1], stack[i + 2], stack[i + 3], last );
							horizontal = !horizontal;
						}
						count = 0;
						break;
					}
					case 10: case 29:
					{
						if ( count == 0 )
							throw new InvalidDataException( "Charstring subroutine call without a number" );
						byte[][] subrs = b0 == 10 ? collection.GetLocalSubrs( fontDict ) : collection.GlobalSubrs;
						// The subroutine count picks the bias: with 100 subroutines the bias is
						// 107, so operand -107 calls subroutine 0.
						int bias = subrs.Length < 1240 ? 107 : subrs.Length < 33900 ? 1131 : 32768;
						int number = (int)stack[--count] + bias;
						if ( number < 0 || number >= subrs.Length )
							throw new InvalidDataException( "Charstring calls a missing subroutine" );
						Run( subrs[number] );
						// An endchar inside the subroutine set depth to -1; returning here passes
						// that up through every level.
						if ( depth < 0 )
							return;
						break;
					}
					case 11:
						depth--;
						return;
					case 14:
						// endchar with 1 or 5 operands holds a width. The 4 operands left after
						// that are seac's adx, ady, base code and accent code.
						Width( count == 1 || count == 5 );
						if ( count == 4 )
							Accented( stack[0], stack[1], (int)stack[2], (int)stack[3] );
						if ( open )
							target.ClosePath();
						open = false;
						count = 0;
						// Ends the glyph, from within subroutines too.
						depth = -1;
						return;
					case 12:
						Need( code, at, 1 );
						Escaped( code[at++] );
						break;
					default:
						count = 0;
						break;
				}
			}
			depth--;
		}

		private void Escaped( int op )
		{
			switch ( op )
			{
				// flex draws two curves from the first 12 operands; a thirteenth is ignored.
				case 35:
					if ( count >= 12 )
					{
						CurveBy( stack[0], stack[1], stack[2], stack[3], stack[4], stack[5] );
						CurveBy( stack[6], stack[7], stack[8], stack[9], stack[10], stack[11] );
					}
					break;
				case 34:
					if ( count >= 7 )
					{
						CurveBy( stack[0], 0, stack[1], stack[2], stack[3], 0 );
						// In hflex, the second curve's -dy2 cancels the first curve's dy2, so the
						// path ends at its starting height.
						CurveBy( stack[4], 0, stack[5], -stack[2], stack[6], 0 );
					}
					break;
				case 36:
					if ( count >= 9 )
					{
						CurveBy( stack[0], stack[1], stack[2], stack[3], stack[4], 0 );
						// In hflex1, the last dy cancels dy1, dy2 and dy5, so the path ends at its
						// starting height.
						CurveBy( stack[5], 0, stack[6], stack[7], stack[8], -( stack[1] + stack[3] + stack[7] ) );
					}
					break;
				case 37:
					if ( count >= 11 )
					{
						double dx = 0, dy = 0;
						for ( int i = 0; i < 10; i += 2 )
						{
							dx += stack[i];
							dy += stack[i + 1];
						}
						CurveBy( stack[0], stack[1], stack[2], stack[3], stack[4], stack[5] );
						// In flex1, dx and dy are the sums of the first five deltas. The last
						// operand moves along the axis with the larger sum, and the other axis
						// returns to the start: sums of 300 and 20 end with dy -20.
						if ( Math.Abs( dx ) > Math.Abs( dy ) )
							CurveBy( stack[6], stack[7], stack[8], stack[9], stack[10], -dy );
						else
							CurveBy( stack[6], stack[7], stack[8], stack[9], -dx, stack[10] );
					}
					break;
				case 9:
					if ( count > 0 ) stack[count - 1] = Math.Abs( stack[count - 1] );
					return;
				case 14:
					if ( count > 0 ) stack[count - 1] = -stack[count - 1];
					return;
				case 10: case 11: case 12: case 24:
					if ( count > 1 )
					{
						double a = stack[count - 2], b = stack[count - 1];
						// These operators replace the top two values with one result: 6 3 sub
						// gives 3, and 6 3 div gives 2.
						stack[count - 2] = op == 10 ? a + b : op == 11 ? a - b : op == 12 ? a/b : a*b;
						count--;
					}
					return;
				case 18:
					if ( count > 0 ) count--;
					return;
				case 27:
					if ( count > 0 && count < stack.Length ) stack[count] = stack[count++ - 1];
					return;
				case 28:
					if ( count > 1 )
					{
						double top = stack[count - 1];
						stack[count - 1] = stack[count - 2];
						stack[count - 2] = top;
					}
					return;
			}
			count = 0;
		}

		private static void Need( byte[] code, int at, int size )
		{
			if ( at + size > code.Length )
				throw new InvalidDataException( "Charstring cut short" );
		}

		/// <summary>
		/// At the first stack-clearing operator, takes the width from the bottom of the stack when
		/// there is one there, otherwise the default width.
		/// </summary>
		private void Width( bool present )
		{
			if ( widthRead )
				return;
			widthRead = true;
			if ( present )
			{
				// The width is nominalWidthX plus the operand, so nominal 500 and operand 20 give
				// 520. The copy then drops the operand, so path operators find theirs from index
				// 0.
				target.Width = collection.GetNominalWidth( fontDict ) + stack[0];
				Array.Copy( stack, 1, stack, 0, --count );
			}
			else
				target.Width = collection.GetDefaultWidth( fontDict );
		}

		/// <summary>
		/// seac: the base glyph, then the accent moved by (adx, ady).
		/// </summary>
		private void Accented( double adx, double ady, int baseCode, int accentCode )
		{
			int baseGlyph = collection.GetStandardGlyph( baseCode ), accentGlyph = collection.GetStandardGlyph( accentCode );
			if ( components != null )
			{
				components.Add( baseGlyph );
				components.Add( accentGlyph );
				return;
			}
			double[] matrix = transform == null ? new double[] { 1, 0, 0, 1, 0, 0 } : transform;
			// The accent's offset goes through the matrix's linear part: with the identity, adx
			// 100 and ady 50 move the accent by (100, 50).
			double[] moved = new double[] { matrix[0], matrix[1], matrix[2], matrix[3], matrix[0]*adx + matrix[2]*ady + matrix[4], matrix[1]*adx + matrix[3]*ady + matrix[5] };
			// The nested renders set the sink's width from their own glyphs, so this glyph's width
			// is put back after them.
			double width = target.Width;
			OutlineSink sink = target;
			GlyphCollection glyphs = collection;
			glyphs.Get( baseGlyph ).Render( sink, glyphs, baseGlyph, matrix, true );
			glyphs.Get( accentGlyph ).Render( sink, glyphs, accentGlyph, moved, true );
			sink.Width = width;
		}

		private void MoveBy( double dx, double dy )
		{
			if ( open )
				target.ClosePath();
			x += dx;
			y += dy;
			double tx, ty;
			Apply( x, y, out tx, out ty );
			target.MoveTo( tx, ty );
			open = true;
			count = 0;
		}

		private void LineBy( double dx, double dy )
		{
			x += dx;
			y += dy;
			double tx, ty;
			Apply( x, y, out tx, out ty );
			target.LineTo( tx, ty );
		}

		private void CurveBy( double dx1, double dy1, double dx2, double dy2, double dx3, double dy3 )
		{
			// Each delta is relative to the point before it. From (0,0), deltas 10 0 10 10 0 10
			// give controls (10,0) and (20,10) and end point (20,20).
			double x1 = x + dx1, y1 = y + dy1, x2 = x1 + dx2, y2 = y1 + dy2;
			x = x2 + dx3;
			y = y2 + dy3;
			double ax, ay, bx, by, cx, cy;
			Apply( x1, y1, out ax, out ay );
			Apply( x2, y2, out bx, out by );
			Apply( x, y, out cx, out cy );
			target.CurveTo( ax, ay, bx, by, cx, cy );
		}

		private void Apply( double px, double py, out double tx, out double ty )
		{
			if ( transform == null )
			{
				tx = px;
				ty = py;
				return;
			}
			tx = transform[0]*px + transform[2]*py + transform[4];
			ty = transform[1]*px + transform[3]*py + transform[5];
		}
	}
}
