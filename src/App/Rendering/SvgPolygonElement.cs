using System.Collections;

namespace App.Rendering
{
	internal class SvgPolygonElement : SvgShapeElement
	{
		public override int ShapeType
		{
			get { return 5; }
		}

		/// <summary>
		/// The points, as SvgPointAttribute; the painter closes the outline.
		/// </summary>
		public ArrayList GetPoints()
		{
			return SvgPointAttribute.ParseList(GetAttribute("points"));
		}
	}
}
