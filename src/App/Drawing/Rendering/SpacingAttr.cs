using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// The spaces between a table's rows or columns: one length for each gap, the last repeated
	/// for the gaps after it.
	/// </summary>
	internal class SpacingAttr : ListAttr
	{
		public SpacingAttr(XmlLoader owner) : base(owner)
		{
		}

		public SpacingAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		public double ToDouble(int index, double size, double em)
		{
			if(values.Count == 0)
				return 0;
			return ((Measure)values[Math.Min(Math.Max(index, 0), values.Count - 1)]).ToDouble(size, em, 0);
		}
	}
}
