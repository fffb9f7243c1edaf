using System.Collections;
using System.Xml;

namespace App.Rendering
{
	/// <summary>
	/// An element with child elements. Contents enumerates them (its Reset starts over); a
	/// group (IsGroup) is painted as one with its own transform, opacity and clip.
	/// </summary>
	internal abstract class SvgContainer : SvgNamedElement
	{
		protected ArrayList children = new ArrayList();

		public virtual bool IsGroup
		{
			get { return false; }
		}

		public virtual IEnumerator Contents
		{
			get { return children.GetEnumerator(); }
		}

		public IList Children
		{
			get { return children; }
		}

		internal override void Load(SvgParser parser, XmlElement element, SvgNode parent)
		{
			base.Load(parser, element, parent);
			parser.LoadChildren(this, element, children);
		}
	}
}
