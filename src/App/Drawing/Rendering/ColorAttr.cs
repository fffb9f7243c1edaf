using System;
using System.Globalization;
using Core.Xml;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A colour: #rgb, #rrggbb, a colour name or transparent. Without a value it is transparent,
	/// that is no colour: IsSet is false.
	/// </summary>
	internal class ColorAttr : XmlAttribute
	{
		private RgbColor color;

		public ColorAttr(XmlLoader owner) : base(owner)
		{
		}

		public ColorAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		/// <summary>
		/// The colour of a property of the element around the formula; its text is read as the
		/// attribute's, no value leaves it black.
		/// </summary>
		public ColorAttr(XmlLoader owner, IXmlAttribute value) : base(owner, value == null ? "black" : value.ToString())
		{
		}

		protected override void Initialize()
		{
			color = RgbColor.Transparent;
		}

		protected override void Parse(string text)
		{
			string value = text.Trim();
			if(value.Length == 0 || value == "transparent")
				return;
			if(value[0] == '#')
			{
				string hex = value.Substring(1);
				if(hex.Length == 3)
					hex = new string(new char[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
				int rgb;
				if(hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
				{
					color = new RgbColor(((rgb >> 16) & 255) / 255.0, ((rgb >> 8) & 255) / 255.0, (rgb & 255) / 255.0);
					return;
				}
			}
			else
			{
				System.Drawing.Color named = System.Drawing.Color.FromName(value);
				if(named.IsKnownColor)
				{
					color = (RgbColor)named;
					return;
				}
			}
			owner.AddWarning("Invalid colour", text);
		}

		public bool IsSet
		{
			get { return color.Alpha != 0; }
		}

		/// <summary>
		/// The colour to draw with.
		/// </summary>
		public IColor Resolve(XpsDrawingContext resources)
		{
			return color;
		}
	}
}
