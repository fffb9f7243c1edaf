using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// mathvariant, as the index of its keyword (normal 0, bold 1, italic 2, bold-italic 3,
	/// double-struck 4, bold-fraktur 5, script 6, bold-script 7, fraktur 8, sans-serif 9,
	/// bold-sans-serif 10, sans-serif-italic 11, sans-serif-bold-italic 12, monospace 13), or -1
	/// when none is given. A variant made italic or bold by the older fontstyle and fontweight
	/// attributes leaves the style or weight to them (OverridesStyle, OverridesWeight).
	/// </summary>
	internal class MathVariant : XmlAttribute
	{
		private static readonly string[] names = {
			"normal", "bold", "italic", "bold-italic", "double-struck", "bold-fraktur", "script",
			"bold-script", "fraktur", "sans-serif", "bold-sans-serif", "sans-serif-italic",
			"sans-serif-bold-italic", "monospace" };

		private int value;
		private bool overridesStyle;
		private bool overridesWeight;

		public MathVariant(XmlLoader owner) : base(owner)
		{
		}

		public MathVariant(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			value = -1;
		}

		protected override void Parse(string text)
		{
			value = Array.IndexOf(names, text.Trim());
			if(value < 0)
				owner.AddWarning("Invalid mathvariant", text);
		}

		public int Value
		{
			get { return value; }
		}

		public bool IsItalic
		{
			get { return value == 2 || value == 3 || value == 11 || value == 12; }
			set
			{
				if(!value || IsItalic)
					return;
				switch(this.value)
				{
					case 1: this.value = 3; break;
					case 9: this.value = 11; break;
					case 10: this.value = 12; break;
					default: this.value = 2; break;
				}
				overridesStyle = true;
			}
		}

		public bool IsBold
		{
			get { return value == 1 || value == 3 || value == 5 || value == 7 || value == 10 || value == 12; }
			set
			{
				if(!value || IsBold)
					return;
				switch(this.value)
				{
					case 2: this.value = 3; break;
					case 6: this.value = 7; break;
					case 8: this.value = 5; break;
					case 9: this.value = 10; break;
					case 11: this.value = 12; break;
					default: this.value = 1; break;
				}
				overridesWeight = true;
			}
		}

		public bool OverridesStyle
		{
			get { return overridesStyle; }
		}

		public bool OverridesWeight
		{
			get { return overridesWeight; }
		}
	}
}
