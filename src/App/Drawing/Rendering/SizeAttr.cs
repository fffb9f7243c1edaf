using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A length that may be auto (the default), such as a table's width.
	/// </summary>
	internal class SizeAttr : LengthAttribute
	{
		public SizeAttr(XmlLoader owner) : base(owner)
		{
		}

		public SizeAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			measure = new Measure("auto", null);
		}
	}
}
