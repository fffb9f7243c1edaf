/*
 * A polyline shape (ShapeType 4) whose points are parsed from its points attribute on every
 * GetPoints call.
 */
using System.Collections;

namespace App.Rendering
{
	internal class SvgPolylineElement : SvgShapeElement
	{
		public override int ShapeType
		{
			get { return 4; }
		}

		/// <summary>
		/// The points, as SvgPointAttribute.
		/// </summary>
		public ArrayList GetPoints()
		{
			return SvgPointAttribute.ParseList(GetAttribute("points"));
		}
	}
}
