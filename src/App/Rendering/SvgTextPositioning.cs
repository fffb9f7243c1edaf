using System.Collections;
using System.Text;
using System.Xml;

namespace App.Rendering
{
	/// <summary>
	/// A text, tspan or textPath: its x, y, dx and dy lists (SvgLengthAttribute), its text
	/// properties and its children: SvgCharacterData, tspan, textPath, a and tref nodes, in
	/// document order. Blanks are collapsed as xml:space="default" asks.
	/// </summary>
	internal abstract class SvgTextPositioning : SvgNamedElement
	{
		protected ArrayList children = new ArrayList();

		public ArrayList X
		{
			get { return SvgLengthAttribute.ParseList(GetAttribute("x")); }
		}

		public ArrayList Y
		{
			get { return SvgLengthAttribute.ParseList(GetAttribute("y")); }
		}

		public ArrayList Dx
		{
			get { return SvgLengthAttribute.ParseList(GetAttribute("dx")); }
		}

		public ArrayList Dy
		{
			get { return SvgLengthAttribute.ParseList(GetAttribute("dy")); }
		}

		public ArrayList Children
		{
			get { return children; }
		}

		public SvgTextStyle TextStyle
		{
			get { return new SvgTextStyle(this); }
		}

		public SvgFontAttribute Font
		{
			get { return new SvgFontAttribute(this); }
		}

		public SvgPaint Color
		{
			get { return new SvgPaint(this); }
		}

		public SvgOpacity Opacity
		{
			get { return new SvgOpacity(this); }
		}

		public SvgClipAttribute Clip
		{
			get { return new SvgClipAttribute(this); }
		}

		public SvgDisplayAttribute Display
		{
			get { return new SvgDisplayAttribute(this); }
		}

		public SvgTransformAttribute Transform
		{
			get { return new SvgTransformAttribute(GetAttribute("transform")); }
		}

		internal override void Load(SvgParser parser, XmlElement element, SvgNode parent)
		{
			base.Load(parser, element, parent);
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
				{
					SvgNode node = parser.CreateNode((XmlElement)child, this);
					if (node != null)
						children.Add(node);
				}
				else if (child is XmlCharacterData && !(child is XmlComment))
					children.Add(new SvgCharacterData(child.Value));
			}
		}

		/// <summary>
		/// Drops line breaks, turns tabs into spaces and collapses runs of spaces, also across
		/// children; a space is dropped after one already written (or at the start, when
		/// spaceBefore is set). Returns whether the text written so far ends with a space.
		/// </summary>
		internal bool Collapse(bool spaceBefore)
		{
			for (int i = 0; i < children.Count; i++)
			{
				SvgCharacterData data = children[i] as SvgCharacterData;
				if (data != null)
				{
					StringBuilder text = new StringBuilder();
					foreach (char c in data.CDATA)
					{
						if (c == '\n' || c == '\r')
							continue;
						char character = c == '\t' ? ' ' : c;
						if (character == ' ' && spaceBefore)
							continue;
						text.Append(character);
						spaceBefore = character == ' ';
					}
					children[i] = new SvgCharacterData(text.ToString());
				}
				else if (children[i] is SvgTextPositioning)
					spaceBefore = ((SvgTextPositioning)children[i]).Collapse(spaceBefore);
			}
			return spaceBefore;
		}

		/// <summary>
		/// Drops the space at the end of the last characters; true once the last characters
		/// are found.
		/// </summary>
		internal bool TrimEnd()
		{
			for (int i = children.Count - 1; i >= 0; i--)
			{
				SvgCharacterData data = children[i] as SvgCharacterData;
				if (data != null)
				{
					if (data.CDATA.Length == 0)
						continue;
					children[i] = new SvgCharacterData(data.CDATA.TrimEnd(' '));
					return true;
				}
				if (children[i] is SvgTextPositioning && ((SvgTextPositioning)children[i]).TrimEnd())
					return true;
			}
			return false;
		}
	}
}
