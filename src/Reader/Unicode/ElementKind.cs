/*
 * Names five element kinds, from Empty through Custom.
 */
namespace Reader.Unicode
{
	internal enum ElementKind
	{
		Empty,
		Text,
		Container,
		Image,
		Custom,
	}
}
