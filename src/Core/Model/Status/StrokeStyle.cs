using App.Drawing.Document;
using Reader.Drawing.Colors;

namespace Core.Model.Status
{
	/// <summary>
	/// How a shape's outline is drawn: v:stroke (color, weight, on) or the shape's strokecolor,
	/// strokeweight and stroked. Black and 0.75pt when not given, as VML strokes.
	/// </summary>
	internal class StrokeStyle : ShapeStyle
	{
		private bool on = true;
		private RgbColor color = new RgbColor(0, 0, 0);
		private double weight = 0.75;

		public StrokeStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public StrokeStyle()
		{
		}

		public bool On
		{
			get { return on; }
		}

		public override void Bind(PresetShape shape)
		{
			base.Bind(shape);
			on = GetFlag("on", "stroked", shape.Stroked);
			color = GetColor(GetValue("color", "strokecolor"), new RgbColor(0, 0, 0));
			ILengthValue width = GetValue("weight", "strokeweight") as ILengthValue;
			// A bare number is in points.
			weight = width == null ? 0.75 : width.Unit == LengthUnit.None ? width.Number : width.GetLength(LengthUnit.Point, null);
		}

		public void RenderStroke(DrawingContext context)
		{
			if (on)
			{
				context.SetStrokeColor(color).SetLineWidth(weight);
			}
		}
	}
}
