using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// How the formula is set: inline (0, the default) or as a block (1), from display="block" or
	/// the older mode="display".
	/// </summary>
	internal class MathDisplay : XmlAttribute
	{
		private int value;

		public MathDisplay(XmlLoader owner) : base(owner)
		{
		}

		public MathDisplay(XmlLoader owner, string value) : base(owner, value)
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
				case "block":
				case "display":
					value = 1;
					break;
				case "inline":
				case "":
					value = 0;
					break;
				default:
					owner.AddWarning("Invalid display", text);
					break;
			}
		}

		public int Value
		{
			get { return value; }
		}
	}
}
