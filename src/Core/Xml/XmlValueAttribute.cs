using System;
using System.Globalization;

using App.Core;
using Core.Model;

namespace Core.Xml
{
	/// <summary>
	/// An attribute holding a length, written as a length or an arithmetic expression of lengths
	/// ("595pt - 200pt + 10pt*0.7443"); it is measured in points. A value that is no length keeps
	/// its text, after ResetToMedium lets a subclass fall back to its default.
	/// </summary>
	internal class XmlValueAttribute : XmlAttribute
	{
		private string text = "";
		private double points = double.NaN;

		public XmlValueAttribute(XmlLoader loader) : base(loader)
		{
		}

		public XmlValueAttribute(XmlLoader loader, string value) : base(loader, value)
		{
		}

		public XmlValueAttribute(XmlLoader loader, string value, bool flag) : base(loader, value, flag)
		{
		}

		protected override void Initialize()
		{
		}

		protected override void Parse(string value)
		{
			text = value == null ? "" : value;
			int k = 0;
			ParsedValue length = CssParser.ParseExpression((CssString)text, ref k);
			points = length == null ? double.NaN : length.GetLength(LengthUnit.Point, null);
			if (double.IsNaN(points))
			{
				ResetToMedium();
			}
		}

		/// <summary>
		/// The length in points; NaN when the value is no length.
		/// </summary>
		public double Points
		{
			get
			{
				return points;
			}
		}

		/// <summary>
		/// Called when the value is no length; the text stays as it was written.
		/// </summary>
		protected virtual void ResetToMedium()
		{
		}

		public override string ToString()
		{
			return double.IsNaN(points) ? text : points.ToString(CultureInfo.InvariantCulture) + "pt";
		}
	}
}
