using System;
using System.Globalization;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A whole number; text that is none is warned about and read as 0.
	/// </summary>
	internal class IntegerAttribute : XmlAttribute
	{
		private int value;

		public IntegerAttribute(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			value = 0;
		}

		protected override void Parse(string text)
		{
			if(!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				owner.AddWarning("Invalid integer", text);
		}

		public int Value
		{
			get { return value; }
		}
	}
}
