using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// Markup text of the element (its class, id or style), kept as written.
	/// </summary>
	internal class MarkupAttr : StringAttribute
	{
		public MarkupAttr(XmlLoader owner) : base(owner)
		{
		}

		public MarkupAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}
	}
}
