using App.Drawing.Document;
using Reader.Drawing.Colors;

namespace Core.Model.Status
{
	/// <summary>
	/// How a shape is filled: v:fill (color, on) or the shape's fillcolor and filled. White when
	/// no colour is given, as VML fills.
	/// </summary>
	internal class FillStyle : ShapeStyle
	{
		private bool on = true;
		private RgbColor color = new RgbColor(1, 1, 1);

		public FillStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public FillStyle()
		{
		}

		public bool On
		{
			get { return on; }
		}

		public override void Bind(PresetShape shape)
		{
			base.Bind(shape);
			on = GetFlag("on", "filled", shape.Filled);
			color = GetColor(GetValue("color", "fillcolor"), new RgbColor(1, 1, 1));
		}

		public void RenderFill(DrawingContext context)
		{
			if (on)
			{
				context.SetFillColor(color);
			}
		}
	}
}
