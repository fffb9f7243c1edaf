using System.Drawing.Drawing2D;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document
{
	/// <summary>
	/// The graphics state of a drawing context: colours, line style, transform and text state.
	/// Clone copies it for a saved state.
	/// </summary>
	internal class ColorReference
	{
		public IColor StrokeColor;
		public IColor FillColor;
		public double LineWidth;
		public AffineTransform Transform;
		public LineCap LineCap;
		public LineJoin LineJoin;
		public double[] DashPattern;
		public double DashPhase;
		public double MiterLimit;
		public TextState Text = new TextState();

		/// <summary>
		/// The current transform under its other name.
		/// </summary>
		public AffineTransform Matrix
		{
			get { return Transform; }
			set { Transform = value; }
		}

		public ColorReference Clone()
		{
			ColorReference copy = (ColorReference)MemberwiseClone();
			copy.Transform = Transform.Clone();
			copy.Text = new TextState();
			copy.Text.Scale = Text.Scale;
			copy.Text.Mode = Text.Mode;
			copy.Text.Matrix = Text.Matrix == null ? null : Text.Matrix.Clone();
			return copy;
		}

		internal class TextState
		{
			public double Scale;
			public PageOptions2 Mode;
			public AffineTransform Matrix;
		}
	}
}
