using System;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A whitespace-separated list of lengths (Measure objects), such as a table's column widths.
	/// </summary>
	internal class ListAttr : XmlAttribute
	{
		protected ArrayList values;

		public ListAttr(XmlLoader owner) : base(owner)
		{
		}

		public ListAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			values = new ArrayList();
		}

		protected override void Parse(string text)
		{
			foreach(string item in text.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
				values.Add(new Measure(item, owner));
		}

		public IList Values
		{
			get { return values; }
		}
	}
}
