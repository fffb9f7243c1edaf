using System;
using App.Core;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// msline in a table row: a rule as high as its thickness (its mslinethickness in points,
	/// one point by default) that makes the row's separator run cell by cell.
	/// </summary>
	internal class RuleElement : ElementBase
	{
		private double thickness = 1;

		public RuleElement(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
		}

		protected override void ReadAttribute(string name, string value)
		{
			if(name == "mslinethickness")
				thickness = new Measure(value, Loader).ToDouble(10, 10, 1);
		}

		public BoundingBox Bounds
		{
			get { return new BoundingBox(0, 0, 0, thickness); }
		}
	}
}
