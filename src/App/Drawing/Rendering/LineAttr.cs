using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A rule's thickness: a length, or (Unit 0) a multiple of the default rule, which thin,
	/// medium and thick give as 0.5, 1 and 2. The default is one default rule.
	/// </summary>
	internal class LineAttr : LengthAttribute
	{
		public LineAttr(XmlLoader owner) : base(owner)
		{
		}

		public LineAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			measure = new Measure("1", null);
		}

		protected override void Parse(string value)
		{
			switch(value.Trim())
			{
				case "thin": measure = new Measure("0.5", null); break;
				case "medium": measure = new Measure("1", null); break;
				case "thick": measure = new Measure("2", null); break;
				default:
					base.Parse(value);
					if(measure.IsRelative)
						measure = new Measure((measure.Value / 100).ToString(System.Globalization.CultureInfo.InvariantCulture), null);
					break;
			}
		}

		public int Unit
		{
			get { return (int)measure.Unit; }
		}

		public new double Value
		{
			get { return measure.Value; }
		}
	}
}
