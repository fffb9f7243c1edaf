/*
 * Represents a 2D affine transform as six doubles in the GDI+ Matrix layout {scaleX, shearY,
 * shearX, scaleY, offsetX, offsetY}, so a point maps as x' = x*m0 + y*m2 + m4 and y' = x*m1 + y*m3
 * + m5. The static array Multiply does the work for every Multiply, Rotate, Scale and Translate.
 * The instance forms overwrite this object's entries and return it, and the static and Create
 * forms build a new transform. Point, box and corner mapping all use that same formula, the
 * inverse is solved from the determinant, and implicit conversions link the class to
 * System.Drawing.Drawing2D.Matrix.
 */
using System;
using System.Xml.XPath;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Soap;  
using System.Drawing;
using App.Core;

namespace Reader.Drawing
{
	internal class AffineTransform
	{
		/// <summary>
		/// The values equal MatrixOrder.Append and MatrixOrder.Prepend, which is why the switch
		/// cases below can cast from MatrixOrder. Append applies the argument after this transform,
		/// and Prepend applies it before.
		/// </summary>
		public enum TransformOrder
		{
			Append = 1,
			Prepend = 0
		};
		/// <summary>
		/// Holds the six entries in the layout above. Elements returns this same array, so writing
		/// through it changes the transform.
		/// </summary>
		protected double[] elements;
		public AffineTransform() {
			elements = new double[] {1, 0, 0, 1, 0, 0};
		}
		public AffineTransform(double scaleX, double shearY, double shearX, double scaleY, double offsetX, double offsetY) {
			elements = new double[] {scaleX, shearY, shearX, scaleY, offsetX, offsetY};
		}
		/// <summary>
		/// Keeps the caller's array, not a copy, so later changes to values also change this
		/// transform. The array needs at least six entries.
		/// </summary>
		public AffineTransform(double[] values) {
			elements = values;
		}
		/// <summary>
		/// Copies source's values into this object's existing array, which must therefore be at
		/// least as long as source's.
		/// </summary>
		public void CopyFrom(Reader.Drawing.AffineTransform source) {
			source.elements.CopyTo(elements, 0);
		}
		public double ScaleX {get {return elements[0];} set {elements[0] = value;}}
		public double ShearY {get {return elements[1];} set {elements[1] = value;}}
		public double ShearX {get {return elements[2];} set {elements[2] = value;}}
		public double ScaleY {get {return elements[3];} set {elements[3] = value;}}
		/// <summary>
		/// Computed as ad - bc of the linear part. Zero means the transform has no inverse.
		/// </summary>
		public double Determinant {get {return ScaleX*ScaleY-ShearX*ShearY;}}
		public double OffsetX {get {return elements[4];} set {elements[4] = value;}}
		public double OffsetY {get {return elements[5];} set {elements[5] = value;}}
		public double[] Elements {get {return elements;}}
		#region Properties check(IsIdentity etc.)
		/// <summary>
		/// Возвращает value, указывающее, является ли данный объект Matrix объектом идентичности.
		/// </summary>
		public bool IsIdentity {get {return (elements[0] == 1 && elements[1] == 0 && elements[2] == 0 && elements[3] == 1 && elements[4] == 0 && elements[5] == 0);}}
		/// <summary>
		/// Checks only the 2x2 linear part with exact comparisons and ignores the offsets, so a
		/// pure translation counts as a linear identity.
		/// </summary>
		public bool IsLinearIdentity {get {return (elements[0] == 1 && elements[1] == 0 && elements[2] == 0 && elements[3] == 1);}}
		#endregion
		#region Methods
		public virtual void Reset() {
			ScaleX = 1; ShearY = 0; ShearX = 0;
			ScaleY = 1; OffsetX = OffsetY = 0;
		}
		#endregion
		
		#region Equality and conversions
		/// <summary>
		/// Compares all six entries exactly, so values that differ only by rounding are not equal.
		/// Null or any other type gives false.
		/// </summary>
		public override bool Equals(object obj) {
			Reader.Drawing.AffineTransform value = obj as Reader.Drawing.AffineTransform;
			if (value != null) {
				for (int i = 0; i < 6; i++) {
					if (value.Elements[i] != this.elements[i]) return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Equal transforms have equal entries and so equal entry hashes, which keeps the XOR
		/// consistent with Equals.
		/// </summary>
		public override int GetHashCode() {
			return ScaleX.GetHashCode()^ShearY.GetHashCode()^ShearX.GetHashCode()^ScaleY.GetHashCode()^OffsetX.GetHashCode()^OffsetY.GetHashCode();
		}
		/// <summary>
		/// Each entry is narrowed to float, so a round trip through Matrix can lose precision and
		/// need not equal the original.
		/// </summary>
		public static implicit operator Matrix(Reader.Drawing.AffineTransform transform) {return new Matrix((float)transform.ScaleX, (float)transform.ShearY, (float)transform.ShearX, (float)transform.ScaleY, (float)transform.OffsetX, (float)transform.OffsetY);}
		public static implicit operator Reader.Drawing.AffineTransform(Matrix matrix) {
			float[] matrixElements=matrix.Elements;
			return new AffineTransform((double)matrixElements[0], (double)matrixElements[1], (double)matrixElements[2], (double)matrixElements[3], (double)matrixElements[4], (double)matrixElements[5]);
		}
		/// <summary>
		/// Clones the array, so the copy and the original can change independently.
		/// </summary>
		public virtual Reader.Drawing.AffineTransform Clone() {return new Reader.Drawing.AffineTransform(this.elements.Clone() as double[]);}
		#endregion
		public bool IsInvertible {get {return ScaleX*ScaleY-ShearY*ShearX != 0;}}
		public Reader.Drawing.AffineTransform Invert() {
			double det = ScaleX*ScaleY-ShearY*ShearX;
			// Uses the closed-form inverse: the linear part is swapped and negated over det, and
			// the offsets are solved back. Example: scale 2 with offsetX 4 gives det 4, inverse
			// scaleX 0.5 and offsetX -(4*2)/4 = -2, so the point 4 maps back to 4*0.5-2 = 0. A
			// zero determinant returns null.
			if (det != 0) return new AffineTransform(ScaleY/det, -ShearY/det, -ShearX/det, ScaleX/det, -(OffsetX*ScaleY-OffsetY*ShearX)/det, -(OffsetY*ScaleX-OffsetX*ShearY)/det);
			return null;
		}
		/// <summary>
		/// Scales by the ratio of the widths and of the heights, with offsets chosen so source's
		/// left-bottom corner lands on target's. Example: source left 0 width 10 and target left 5
		/// width 20 give scaleX 2 and offsetX 5-0*2 = 5.
		/// </summary>
		public static Reader.Drawing.AffineTransform BetweenRects(App.Core.BoundingBox source, App.Core.BoundingBox target) {return new Reader.Drawing.AffineTransform(target.Width/source.Width, 0,0, target.Height/source.Height, target.Left-source.Left*(target.Width/source.Width), target.Bottom-source.Bottom*(target.Height/source.Height));}
		/// <summary>
		/// Returns A followed by B: a point is mapped by A, then by B. Example: translation
		/// {1,0,0,1,5,0} times scale {2,0,0,2,0,0} gives offsetX 5*2 = 10, so the shift is scaled
		/// too. Neither input array is modified.
		/// </summary>
		public static double[] Multiply(double[] A, double[] B) {
			double[] result = new double[6];
			result[0] = A[0]*B[0]+A[1]*B[2];
			result[1] = A[0]*B[1]+A[1]*B[3];
			result[2] = A[2]*B[0]+A[3]*B[2];
			result[3] = A[2]*B[1]+A[3]*B[3];
			result[4] = A[4]*B[0]+A[5]*B[2]+B[4];
			result[5] = A[4]*B[1]+A[5]*B[3]+B[5];
			return result;
		}
		public static Reader.Drawing.AffineTransform Multiply(Reader.Drawing.AffineTransform A, Reader.Drawing.AffineTransform B) {return new AffineTransform(Reader.Drawing.AffineTransform.Multiply(A.elements, B.elements));}
		public virtual Reader.Drawing.AffineTransform Multiply(Reader.Drawing.AffineTransform matrix, Reader.Drawing.AffineTransform.TransformOrder order) {
			switch (order) {
				// Append computes this*matrix, so the argument acts after the current transform.
				// The product goes into a fresh array first and is then copied back, so no input
				// is overwritten while it is still being read.
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Append: Reader.Drawing.AffineTransform.Multiply(elements, matrix.elements).CopyTo(elements, 0); return this;
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Prepend: Reader.Drawing.AffineTransform.Multiply(matrix.elements, elements).CopyTo(elements, 0); return this;
				// Any other order value leaves the transform unchanged.
				default: return this;
			}
		}
		/// <summary>
		/// The forms without an order use Prepend, so the new step acts before the existing
		/// transform.
		/// </summary>
		public Reader.Drawing.AffineTransform Multiply(Reader.Drawing.AffineTransform matrix) {return this.Multiply(matrix, AffineTransform.TransformOrder.Prepend);}
		public virtual Reader.Drawing.AffineTransform RotateAbout(double angle, double x, double y, Reader.Drawing.AffineTransform.TransformOrder order) {
			// The angle is in radians, as Math.Cos and Math.Sin expect.
			double cos = (double)Math.Cos(angle);
			double sin = (double)Math.Sin(angle);
			switch (order) {
				// The offsets x*(1-cos)-y*sin and y*(1-cos)+x*sin keep the pivot (x, y) fixed.
				// Example: angle pi/2 about (1,1) gives {0,-1,1,0,0,2}, which keeps (1,1) at (1,1)
				// and maps (2,1) to (1,0).
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Append: Reader.Drawing.AffineTransform.Multiply(elements, new double[] {cos, -sin, sin, cos, x*(1-cos)-y*sin,  y*(1-cos)+x*sin}).CopyTo(elements, 0); return this;
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Prepend: Reader.Drawing.AffineTransform.Multiply(new double[] {cos, -sin, sin, cos, x*(1-cos)-y*sin,  y*(1-cos)+x*sin}, elements).CopyTo(elements, 0); return this;
				default: return this;
			}
		}
		public static Reader.Drawing.AffineTransform RotateAbout(Reader.Drawing.AffineTransform source, double angle, double x, double y, Reader.Drawing.AffineTransform.TransformOrder order) {
			double cos = (double)Math.Cos(angle);
			double sin = (double)Math.Sin(angle);
			switch (order) {
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Append: return new Reader.Drawing.AffineTransform(Reader.Drawing.AffineTransform.Multiply(source.elements, new double[] {cos, -sin, sin, cos, x*(1-cos)-y*sin,  y*(1-cos)+x*sin}));
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Prepend: return new Reader.Drawing.AffineTransform(Reader.Drawing.AffineTransform.Multiply(new double[] {cos, -sin, sin, cos, x*(1-cos)-y*sin,  y*(1-cos)+x*sin}, source.elements));
				// Unlike the instance overload, an unknown order returns null rather than the
				// source.
				default: return null;
			}
		}
		public static Reader.Drawing.AffineTransform CreateRotationAbout(double angle, double x, double y) {
			double cos = (double)Math.Cos(angle);
			double sin = (double)Math.Sin(angle);
			return new AffineTransform(new double[] {cos, -sin, sin, cos, x*(1-cos)-y*sin,  y*(1-cos)+x*sin});
		}
		public Reader.Drawing.AffineTransform RotateAbout(double angle, double x, double y) {return this.RotateAbout(angle, x, y, AffineTransform.TransformOrder.Prepend);}
		public Reader.Drawing.AffineTransform Rotate(double angle, Reader.Drawing.AffineTransform.TransformOrder order) {return this.RotateAbout(angle, 0, 0, order);}
		public Reader.Drawing.AffineTransform Rotate(double angle) {return this.RotateAbout(angle, 0, 0, AffineTransform.TransformOrder.Prepend);}
		public virtual Reader.Drawing.AffineTransform Scale(double scaleX, double scaleY, Reader.Drawing.AffineTransform.TransformOrder order) {
			switch (order) {
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Append: Reader.Drawing.AffineTransform.Multiply(elements, new double[] {scaleX,0,0,scaleY,0,0}).CopyTo(elements, 0); return this;
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Prepend: Reader.Drawing.AffineTransform.Multiply(new double[] {scaleX,0,0,scaleY,0,0}, elements).CopyTo(elements, 0); return this;
				default: return this;
			}
		}
		public static Reader.Drawing.AffineTransform CreateScale(double scaleX, double scaleY) {return new AffineTransform(new double[] {scaleX,0,0,scaleY,0,0});}
		public virtual Reader.Drawing.AffineTransform Scale(double scale, Reader.Drawing.AffineTransform.TransformOrder order) {return this.Scale(scale, scale, order);}
		public virtual Reader.Drawing.AffineTransform Scale(double scaleX, double scaleY) {return this.Scale(scaleX, scaleY, AffineTransform.TransformOrder.Prepend);}
		public virtual Reader.Drawing.AffineTransform Translate(double dx, double dy, Reader.Drawing.AffineTransform.TransformOrder order) {
			switch (order) {
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Append: Reader.Drawing.AffineTransform.Multiply(elements, new double[] {1,0,0,1,dx,dy}).CopyTo(elements, 0); return this;
				case (Reader.Drawing.AffineTransform.TransformOrder)MatrixOrder.Prepend: Reader.Drawing.AffineTransform.Multiply(new double[] {1,0,0,1,dx,dy}, elements).CopyTo(elements, 0); return this;
				default: return this;
			}
		}
		public static Reader.Drawing.AffineTransform CreateTranslation(double dx, double dy) {return new AffineTransform(new double[] {1,0,0,1,dx,dy});}
		public Reader.Drawing.AffineTransform Translate(double dx, double dy) {return Translate(dx, dy, AffineTransform.TransformOrder.Prepend);}
		/// <summary>
		/// Builds the same inverse entries as Invert on each call and maps x and y back through
		/// them in place.
		/// </summary>
		public void InverseTransform(ref double x, ref double y) {double det = ScaleX*ScaleY-ShearY*ShearX;ApplyElements(ref x, ref y, new double[] {ScaleY/det, -ShearY/det, -ShearX/det, ScaleX/det, -(OffsetX*ScaleY-OffsetY*ShearX)/det, -(OffsetY*ScaleX-OffsetX*ShearY)/det});}
		public App.Core.DoublePoint InverseTransform(App.Core.DoublePoint point) {double det = ScaleX*ScaleY-ShearY*ShearX;ApplyElements(ref point.X, ref point.Y, new double[] {ScaleY/det, -ShearY/det, -ShearX/det, ScaleX/det, -(OffsetX*ScaleY-OffsetY*ShearX)/det, -(OffsetY*ScaleX-OffsetX*ShearY)/det});return point;}
		public static App.Core.DoublePoint ApplyElements(App.Core.DoublePoint point, double[] matrix) {return new App.Core.DoublePoint(point.X*matrix[0]+point.Y*matrix[2]+matrix[4],  point.X*matrix[1]+point.Y*matrix[3]+matrix[5]);}
		public static void ApplyElements(ref double x, ref double y, double[] matrix) {
			// newX is held aside because y must be computed from the original x.
			double newX = x*matrix[0]+y*matrix[2]+matrix[4];
			y = x*matrix[1]+y*matrix[3]+matrix[5];
			x = newX;
		}
		public void Transform(ref double x, ref double y) {ApplyElements(ref x, ref y, this.elements);}
		public App.Core.DoublePoint Transform(App.Core.DoublePoint point) {
			return(new App.Core.DoublePoint(ScaleX*point.X + ShearX*point.Y + OffsetX, ShearY*point.X + ScaleY*point.Y + OffsetY));
		}
		public App.Core.Point Transform(App.Core.Point point) {
			return(new App.Core.Point(ScaleX*point.PosX + ShearX*point.PosY + OffsetX, ShearY*point.PosX + ScaleY*point.PosY + OffsetY));
		}
		/// <summary>
		/// Maps only the two stored corners (X1,Y1) and (X2,Y2) and builds the new box from them.
		/// The BoundsTransform overload below maps four corners.
		/// </summary>
		public App.Core.BoundingBox Transform(App.Core.BoundingBox box) {
			return new App.Core.BoundingBox(ScaleX*box.X1 + ShearX*box.Y1 + OffsetX, ShearY*box.X1 + ScaleY*box.Y1 + OffsetY, ScaleX*box.X2 + ShearX*box.Y2 + OffsetX, ShearY*box.X2 + ScaleY*box.Y2 + OffsetY);
		}
		/// <summary>
		/// Maps each of the four corners in place with the same formula.
		/// </summary>
		public App.Core.BoundsTransform Transform(App.Core.BoundsTransform bounds) {
			ApplyElements(ref bounds.X1, ref bounds.Y1, this.elements);
			ApplyElements(ref bounds.X2, ref bounds.Y2, this.elements);
			ApplyElements(ref bounds.X3, ref bounds.Y3, this.elements);
			ApplyElements(ref bounds.X4, ref bounds.Y4, this.elements);
			return bounds;
		}
	}
}
