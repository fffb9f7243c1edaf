using System;

namespace Xml.Layout.Formatting
{
	/// <summary>
	/// The pass that clears the areas of laid-out nodes before they are drawn again; each node
	/// takes it in Clear2 with its origin.
	/// </summary>
	internal class ClearancePainter
	{
	}
}
