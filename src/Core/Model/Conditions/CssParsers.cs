/*
 * Gathers three other parser classes' handler delegates in one class; initializing it reads each
 * source field, running that class's static setup first.
 */
namespace Core.Model.Conditions
{
	internal class CssParsers 
	{
		public static readonly ParseTypes.ParseHandler ReferencedParser = ReferencedValueParser.Parser;

		public static readonly ParseTypes.ParseHandler NumericParser = NumericValueParser.Parser;

		public static readonly ParseTypes.ParseHandler AutoInheritParserField = AutoInheritParser.Parser;
	}
}
