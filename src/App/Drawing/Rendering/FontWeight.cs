using System;
using System.Globalization;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// fontweight: normal (400), bold (700) or a number; the default is normal.
	/// </summary>
	internal class FontWeight : XmlAttribute
	{
		private int value;

		public FontWeight(XmlLoader owner) : base(owner)
		{
		}

		public FontWeight(XmlLoader owner, string value) : base(owner, value)
		{
		}

		/// <summary>
		/// The weight of the element around the formula, by its text; none leaves it normal.
		/// </summary>
		public FontWeight(XmlLoader owner, IXmlAttribute value) : base(owner, value == null ? "normal" : value.ToString())
		{
		}

		protected override void Initialize()
		{
			value = 400;
		}

		protected override void Parse(string text)
		{
			switch(text.Trim())
			{
				case "normal": value = 400; break;
				case "bold": value = 700; break;
				default:
					if(!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
					{
						value = 400;
						owner.AddWarning("Invalid font weight", text);
					}
					break;
			}
		}

		public int Value
		{
			get { return value; }
		}
	}
}
