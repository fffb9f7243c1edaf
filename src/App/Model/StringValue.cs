namespace App.Model
{
	/// <summary>
	/// A string entry of a font dictionary.
	/// </summary>
	class StringValue : IPrototype
	{
		private string value;

		public StringValue( string value )
		{
			this.value = value;
		}

		public string Value
		{
			get { return value; }
		}

		public ValueType Type
		{
			get { return ValueType.Text; }
		}

		public IPrototype Clone()
		{
			return new StringValue( value );
		}

		public bool IsReadOnly
		{
			get { return true; }
		}
	}
}
