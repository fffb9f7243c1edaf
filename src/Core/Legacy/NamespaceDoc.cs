/*
 * An empty internal class with no members, state or behaviour.
 */
namespace Core.Legacy{
    internal class NamespaceDoc {}
}
