namespace App.Model
{
	/// <summary>
	/// A number entry of a font dictionary (a CFF DICT operand, integer or real).
	/// </summary>
	class RealDictEntry : IPrototype
	{
		private double number;

		public RealDictEntry( double number )
		{
			this.number = number;
		}

		public double Number
		{
			get { return number; }
		}

		public ValueType Type
		{
			get { return ValueType.Decimal; }
		}

		public IPrototype Clone()
		{
			return new RealDictEntry( number );
		}

		public bool IsReadOnly
		{
			get { return true; }
		}
	}
}
