using App.Drawing.Document;

namespace Core.Model.Status
{
	/// <summary>
	/// A part of a shape given by a child element or by the shape's own attributes (fill,
	/// stroke, path, text box, handles). Bind ties it to its shape before the shape renders.
	/// </summary>
	internal class ShapeStyle : DrawingElement
	{
		private PresetShape shape;

		public ShapeStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public ShapeStyle()
		{
		}

		public PresetShape Shape
		{
			get { return shape; }
			set { shape = value; }
		}

		public virtual void Bind(PresetShape shape)
		{
			this.shape = shape;
		}

		/// <summary>
		/// Draws nothing: handles, connection sites and the text rectangle only serve editing
		/// and text layout.
		/// </summary>
		public virtual void Render(DrawingContext context)
		{
		}

		/// <summary>
		/// The value of the element's own attribute, else of the shape's attribute merged into
		/// it (as fillcolor into the fill).
		/// </summary>
		protected CssValue GetValue(string own, string merged)
		{
			CssValue value = Attributes[AttributeNames.Attribute(own)];
			return value != null ? value : Attributes[AttributeNames.Attribute(merged)];
		}

		/// <summary>
		/// A t/f flag of the element (on) or of the shape (filled, stroked); the shape's field
		/// when neither is set.
		/// </summary>
		protected bool GetFlag(string own, string merged, bool shapeValue)
		{
			KeywordValue flag = GetValue(own, merged) as KeywordValue;
			return flag == null ? shapeValue : flag.Type == BooleanLookup.TrueId;
		}

		protected static Reader.Drawing.Colors.RgbColor GetColor(CssValue value, Reader.Drawing.Colors.RgbColor color)
		{
			ColorValue given = value as ColorValue;
			return given == null ? color : (Reader.Drawing.Colors.RgbColor)given.Color;
		}
	}
}
