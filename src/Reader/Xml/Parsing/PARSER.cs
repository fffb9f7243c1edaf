/*
 * Declares parse option bit flags and a byte-sized element filter.
 */
using Reader.Xml.Parsing.Elements;
namespace Reader.Xml.Parsing
{
	/// <summary>
	/// Single bits 1 to 8 with no zero member; a zero value means no option is set.
	/// </summary>
	[System.Flags]
	internal enum ParseOptions
	{
		Compact = 1,
		Strict = 2,
		Preserve = 4,
		Ordered = 8
	}

	namespace Elements
	{
		internal enum Filter : byte
		{
			None,
			Text,
			Image,
			Comment,
			Entity
		}
	}
}
