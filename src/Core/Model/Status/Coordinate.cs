namespace Core.Model.Status
{
	/// <summary>
	/// A number in a shape's coordinate space, as the built-in paths of arcs, curves and ovals
	/// give their points.
	/// </summary>
	internal class Coordinate : ParsedValue
	{
		private double value;

		public Coordinate(double value)
		{
			this.value = value;
		}

		public int Type
		{
			get { return ValueTypes.Number; }
		}

		public double GetLength(LengthUnit unit, IMeasureContext context)
		{
			return value;
		}

		public double Evaluate(out LengthUnit unit, IMeasureContext context)
		{
			unit = LengthUnit.None;
			return value;
		}

		public override string ToString()
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
