/*
 * Parses the transform text once, in the constructor, item by item from left to right, multiplying
 * each item's matrix into the result. Matrix and IsValid then only report that result.
 */
using System;
using System.Collections;
using Reader.Drawing;

namespace App.Rendering
{
	/// <summary>
	/// A transform list (matrix, translate, scale, rotate, skewX, skewY) as one matrix; the
	/// rightmost item acts first. No transform, or one that does not parse, is the identity.
	/// </summary>
	internal class SvgTransformAttribute
	{
		private AffineTransform matrix = new AffineTransform();
		private bool isValid = true;

		public SvgTransformAttribute(string text)
		{
			if (text == null)
				return;
			int position = 0;
			while (position < text.Length)
			{
				// An item is the name before '(' and the numbers up to the next ')'.
				int open = text.IndexOf('(', position);
				if (open < 0)
				{
					// Text with no further '(' is valid only if it holds nothing but blanks and
					// commas, so "translate(5) ," passes.
					isValid = text.Substring(position).Trim(' ', ',', '\t', '\r', '\n').Length == 0;
					break;
				}
				int close = text.IndexOf(')', open);
				if (close < 0)
				{
					// A missing ')' marks the list invalid but leaves the items already multiplied
					// in the matrix.
					isValid = false;
					break;
				}
				string name = text.Substring(position, open - position).Trim(' ', ',', '\t', '\r', '\n');
				ArrayList numbers = SvgNode.ParseNumbers(text.Substring(open + 1, close - open - 1));
				AffineTransform item = Create(name, numbers);
				if (item == null)
				{
					isValid = false;
					// An unknown name or a wrong count, such as translate(1,2,3), resets the whole
					// matrix to the identity.
					matrix = new AffineTransform();
					break;
				}
				matrix.Multiply(item);
				position = close + 1;
			}
		}

		public AffineTransform Matrix
		{
			get { return matrix; }
		}

		public bool IsValid
		{
			get { return isValid; }
		}

		private static AffineTransform Create(string name, ArrayList n)
		{
			int count = n.Count;
			switch (name)
			{
				case "matrix":
					if (count == 6)
						return new AffineTransform((double)n[0], (double)n[1], (double)n[2], (double)n[3], (double)n[4], (double)n[5]);
					break;
				case "translate":
					if (count == 1 || count == 2)
						return new AffineTransform(1, 0, 0, 1, (double)n[0], count == 2 ? (double)n[1] : 0);
					break;
				case "scale":
					if (count == 1 || count == 2)
						return new AffineTransform((double)n[0], 0, 0, count == 2 ? (double)n[1] : (double)n[0], 0, 0);
					break;
				case "rotate":
					if (count == 1 || count == 3)
					{
						// Angles are given in degrees and turned into radians.
						double angle = (double)n[0] * Math.PI / 180;
						double cos = Math.Cos(angle), sin = Math.Sin(angle);
						double cx = count == 3 ? (double)n[1] : 0, cy = count == 3 ? (double)n[2] : 0;
						// The translation keeps the centre fixed; for rotate(90,10,0), cos is 0,
						// sin is 1, e is 10 and f is -10, so (10,0) maps to itself.
						return new AffineTransform(cos, sin, -sin, cos, cx - cos * cx + sin * cy, cy - sin * cx - cos * cy);
					}
					break;
				case "skewX":
					if (count == 1)
						return new AffineTransform(1, 0, Math.Tan((double)n[0] * Math.PI / 180), 1, 0, 0);
					break;
				case "skewY":
					if (count == 1)
						return new AffineTransform(1, Math.Tan((double)n[0] * Math.PI / 180), 0, 1, 0, 0);
					break;
			}
			return null;
		}
	}
}
