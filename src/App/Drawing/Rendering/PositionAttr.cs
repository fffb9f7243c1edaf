using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A horizontal and a vertical length given as a pair, such as a table's frame spacing; one
	/// value stands for both.
	/// </summary>
	internal class PositionAttr : XmlAttribute
	{
		private SizeAttr horizontal;
		private SizeAttr vertical;

		public PositionAttr(XmlLoader owner) : base(owner)
		{
		}

		public PositionAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			horizontal = new SizeAttr(owner, "0");
			vertical = new SizeAttr(owner, "0");
		}

		protected override void Parse(string text)
		{
			string[] items = text.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			if(items.Length == 0)
				return;
			horizontal = new SizeAttr(owner, items[0]);
			vertical = new SizeAttr(owner, items[items.Length > 1 ? 1 : 0]);
		}

		public SizeAttr Horizontal
		{
			get { return horizontal; }
		}

		public SizeAttr Vertical
		{
			get { return vertical; }
		}
	}
}
