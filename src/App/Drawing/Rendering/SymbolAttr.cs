using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// The character of an mglyph or the symbol an element stands for, kept as written.
	/// </summary>
	internal class SymbolAttr : StringAttribute
	{
		public SymbolAttr(XmlLoader owner) : base(owner)
		{
		}

		public SymbolAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}
	}
}
