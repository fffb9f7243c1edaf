using System;

namespace Core.Model
{
	/// <summary>
	/// The handler every style property is parsed with: it reads the token's value and adds the
	/// typed values to the target's attributes, or reports the value as invalid.
	/// </summary>
	internal abstract class ParseTypes
	{
		public delegate void ParseHandler(XmlTokenReader token, AttributeParser parser, StyleTarget target);
	}
}
