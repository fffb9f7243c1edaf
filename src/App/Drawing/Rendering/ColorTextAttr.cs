using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A colour written as text for output that names colours, kept as written.
	/// </summary>
	internal class ColorTextAttr : StringAttribute
	{
		public ColorTextAttr(XmlLoader owner) : base(owner)
		{
		}

		public ColorTextAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}
	}
}
