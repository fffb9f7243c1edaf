using System;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// Line styles (none, solid, dashed): a table's frame, or its row and column lines, one for
	/// each gap with the last repeated. Value is the first.
	/// </summary>
	internal class BorderAttr : XmlAttribute
	{
		private ArrayList values;

		public BorderAttr(XmlLoader owner) : base(owner)
		{
		}

		public BorderAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			values = new ArrayList();
		}

		protected override void Parse(string text)
		{
			foreach(string item in text.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
			{
				switch(item)
				{
					case "none": values.Add(LineStyle.None); break;
					case "solid": values.Add(LineStyle.Solid); break;
					case "dashed": values.Add(LineStyle.Dashed); break;
					default: owner.AddWarning("Invalid line style", item); break;
				}
			}
		}

		public LineStyle Value
		{
			get { return values.Count == 0 ? LineStyle.None : (LineStyle)values[0]; }
		}

		public IList Values
		{
			get { return values; }
		}

		/// <summary>
		/// The style of the gap at index, alone.
		/// </summary>
		public BorderAttr GetItem(int index)
		{
			BorderAttr item = new BorderAttr(owner);
			if(values.Count > 0)
				item.values.Add(values[Math.Min(Math.Max(index, 0), values.Count - 1)]);
			return item;
		}
	}
}
