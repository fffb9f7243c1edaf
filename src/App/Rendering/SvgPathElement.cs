using System.Xml;

namespace App.Rendering
{
	/// <summary>
	/// A path. Path data with an error is drawn up to the error, with a warning.
	/// </summary>
	internal class SvgPathElement : SvgShapeElement
	{
		public override int ShapeType
		{
			get { return 7; }
		}

		public SvgStringAttribute GetData()
		{
			return new SvgStringAttribute(GetAttribute("d"));
		}

		public SvgMarkers Markers
		{
			get { return new SvgMarkers(this); }
		}

		internal override void Load(SvgParser parser, XmlElement element, SvgNode parent)
		{
			base.Load(parser, element, parent);
			string data = GetAttribute("d");
			int error = data == null ? -1 : SvgPathBuilder.FindError(data);
			if (error >= 0)
				parser.Warn(string.Format("Error in the path data at position {0}: the path is drawn up to there.", error), this);
		}
	}
}
