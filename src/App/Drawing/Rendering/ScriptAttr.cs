using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// The script shift attributes (subscriptshift, superscriptshift), kept as written.
	/// </summary>
	internal class ScriptAttr : StringAttribute
	{
		public ScriptAttr(XmlLoader owner) : base(owner)
		{
		}

		public ScriptAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}
	}
}
