namespace App.Model
{
	/// <summary>
	/// An integer entry of a font dictionary, such as the glyph index of a CharStrings name.
	/// </summary>
	class IntDictEntry : IPrototype
	{
		private int value;

		public IntDictEntry( int value )
		{
			this.value = value;
		}

		public int IntValue
		{
			get { return value; }
		}

		public ValueType Type
		{
			get { return ValueType.Integer; }
		}

		public IPrototype Clone()
		{
			return new IntDictEntry( value );
		}

		public bool IsReadOnly
		{
			get { return true; }
		}
	}
}
