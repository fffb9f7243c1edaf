using System;
using System.Collections;
using System.Globalization;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// Alignments, one for each row or column with the last repeated. Across: left 0, center 1,
	/// right 2. Down (rowalign, align): top 0, bottom 1, center 2, baseline 3, axis 4; the
	/// table's align may name a row after it (RowNumber, negative from the end, 0 for none).
	/// IsSet tells an alignment written in the markup from a default.
	/// </summary>
	internal class AlignAttr : XmlAttribute
	{
		private static readonly string[] across = { "left", "center", "right" };
		private static readonly string[] down = { "top", "bottom", "center", "baseline", "axis" };

		private ArrayList values;
		private int rowNumber;
		private bool isSet;

		public AlignAttr(XmlLoader owner) : base(owner)
		{
		}

		public AlignAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		public AlignAttr(XmlLoader owner, string value, string name) : base(owner, value, name)
		{
		}

		protected override void Initialize()
		{
			values = new ArrayList();
			rowNumber = 0;
			isSet = false;
		}

		protected override void Parse(string text)
		{
			string[] keywords = label == "rowalign" || label == "align" ? down : across;
			foreach(string item in text.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int code = Array.IndexOf(keywords, item);
				if(code >= 0)
					values.Add(code);
				else if(label == "align" && values.Count == 1 && int.TryParse(item, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out rowNumber))
					continue;
				else
					owner.AddWarning("Invalid alignment", item);
			}
			isSet = values.Count > 0;
		}

		public int Value
		{
			get { return GetValue(0); }
		}

		public int GetValue(int index)
		{
			if(values.Count == 0)
				return label == "rowalign" ? 3 : label == "align" ? 4 : 1;
			return (int)values[Math.Min(Math.Max(index, 0), values.Count - 1)];
		}

		public int RowNumber
		{
			get { return rowNumber; }
		}

		public bool IsSet
		{
			get { return isSet; }
			set { isSet = value; }
		}
	}
}
