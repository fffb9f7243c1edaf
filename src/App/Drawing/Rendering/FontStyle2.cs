using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// fontstyle: normal (0) or italic (1); oblique counts as italic. The default is normal.
	/// </summary>
	internal class FontStyle2 : XmlAttribute
	{
		private int value;

		public FontStyle2(XmlLoader owner) : base(owner)
		{
		}

		public FontStyle2(XmlLoader owner, string value) : base(owner, value)
		{
		}

		/// <summary>
		/// The style of the element around the formula, by its text; none leaves it normal.
		/// </summary>
		public FontStyle2(XmlLoader owner, IXmlAttribute value) : base(owner, value == null ? "normal" : value.ToString())
		{
		}

		protected override void Initialize()
		{
			value = 0;
		}

		protected override void Parse(string text)
		{
			switch(text.Trim())
			{
				case "normal": value = 0; break;
				case "italic":
				case "oblique": value = 1; break;
				default: owner.AddWarning("Invalid font style", text); break;
			}
		}

		public int Value
		{
			get { return value; }
		}
	}
}
