using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A shift of the content (voffset), kept as written.
	/// </summary>
	internal class OffsetAttr : StringAttribute
	{
		public OffsetAttr(XmlLoader owner) : base(owner)
		{
		}

		public OffsetAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}
	}
}
