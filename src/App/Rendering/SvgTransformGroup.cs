using System.Collections;

namespace App.Rendering
{
	/// <summary>
	/// A switch element: a group of which only the first child element is painted.
	/// </summary>
	internal class SvgTransformGroup : SvgContainer
	{
		public override bool IsGroup
		{
			get { return true; }
		}

		public SvgTransformAttribute Transform
		{
			get { return new SvgTransformAttribute(GetAttribute("transform")); }
		}

		public override IEnumerator Contents
		{
			get
			{
				ArrayList first = new ArrayList();
				if (children.Count > 0)
					first.Add(children[0]);
				return first.GetEnumerator();
			}
		}
	}
}
