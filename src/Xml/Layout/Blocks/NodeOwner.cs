using System;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// What a layout node belongs to beyond its parent in the flow (none for inline text).
	/// </summary>
	internal class NodeOwner
	{
	}
}
