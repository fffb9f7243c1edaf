using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A link (href) or its target, kept as written.
	/// </summary>
	internal class LinkAttr : StringAttribute
	{
		public LinkAttr(XmlLoader owner) : base(owner)
		{
		}

		public LinkAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}
	}
}
