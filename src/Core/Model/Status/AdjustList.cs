using System.Collections;

namespace Core.Model.Status
{
	/// <summary>
	/// The adj attribute: the values a shape gives its type's formulas as #0, #1, ….
	/// </summary>
	internal class AdjustList : ValueList
	{
		public AdjustList(ArrayList values) : base(values)
		{
		}
	}
}
