using System;

namespace Core.Model.Conditions
{
	/// <summary>
	/// A link a SortKey holds in each direction.
	/// </summary>
	internal class SortLink
	{
	}
}
