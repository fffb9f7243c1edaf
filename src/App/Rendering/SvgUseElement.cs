using System.Collections;

namespace App.Rendering
{
	/// <summary>
	/// A use element: draws the element Href names at X, Y; a symbol or svg is scaled to Width
	/// and Height.
	/// </summary>
	internal class SvgUseElement : SvgReferenceElement
	{
		public override int Type
		{
			get { return 21; }
		}

		public SvgStringAttribute Href
		{
			get { return new SvgStringAttribute(GetAttribute("href")); }
		}

		public SvgLengthAttribute X { get { return new SvgLengthAttribute(GetAttribute("x"), 0); } }
		public SvgLengthAttribute Y { get { return new SvgLengthAttribute(GetAttribute("y"), 0); } }
		public SvgLengthAttribute Width { get { return new SvgSizeAttribute(GetAttribute("width"), 0); } }
		public SvgLengthAttribute Height { get { return new SvgSizeAttribute(GetAttribute("height"), 0); } }

		public SvgDisplayAttribute Display
		{
			get { return new SvgDisplayAttribute(this); }
		}

		public SvgTransformAttribute Transform
		{
			get { return new SvgTransformAttribute(GetAttribute("transform")); }
		}

		public SvgMaskingAttribute Masking
		{
			get { return new SvgMaskingAttribute(this); }
		}

		/// <summary>
		/// The element referred to, alone in a list; empty when the id names nothing.
		/// </summary>
		public ArrayList Contents
		{
			get
			{
				ArrayList contents = new ArrayList();
				object target = OwnerRoot == null ? null : OwnerRoot.FindById(Href.Value);
				if (target != null)
					contents.Add(target);
				return contents;
			}
		}
	}
}
