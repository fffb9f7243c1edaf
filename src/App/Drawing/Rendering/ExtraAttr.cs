using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// Attributes of other markup carried along (other), kept as written.
	/// </summary>
	internal class ExtraAttr : StringAttribute
	{
		public ExtraAttr(XmlLoader owner) : base(owner)
		{
		}

		public ExtraAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}
	}
}
