/*
 * Holds a pattern's settings, each read fresh from its raw attribute text on every call, since
 * nothing is cached. The IsDefault tests report only whether an attribute is absent, so a caller
 * following Href can take each missing value from the pattern named there. SetContents is how
 * children from elsewhere are put into this pattern.
 */
using System.Collections;
using App.Core;

namespace App.Rendering
{
	/// <summary>
	/// A pattern paint server. The IsDefault members tell which attributes it leaves to the
	/// pattern its href names.
	/// </summary>
	internal class SvgPatternElement : SvgContainer
	{
		/// <summary>
		/// X and Y may be negative, but Width and Height are sizes, so width="-5" falls back to the
		/// default 0.
		/// </summary>
		public SvgLengthAttribute X { get { return new SvgLengthAttribute(GetAttribute("x"), 0); } }
		public SvgLengthAttribute Y { get { return new SvgLengthAttribute(GetAttribute("y"), 0); } }
		public SvgSizeAttribute Width { get { return new SvgSizeAttribute(GetAttribute("width"), 0); } }
		public SvgSizeAttribute Height { get { return new SvgSizeAttribute(GetAttribute("height"), 0); } }

		public SvgUnitsAttribute PatternUnits
		{
			// The default unit code differs between the two units attributes: 1 here, 0 for
			// content units.
			get { return new SvgUnitsAttribute(GetAttribute("patternUnits"), 1); }
		}

		public SvgUnitsAttribute PatternContentUnits
		{
			get { return new SvgUnitsAttribute(GetAttribute("patternContentUnits"), 0); }
		}

		public SvgTransformAttribute PatternTransform
		{
			get { return new SvgTransformAttribute(GetAttribute("patternTransform")); }
		}

		public SvgLinkAttribute Href
		{
			get { return new SvgLinkAttribute(GetAttribute("href")); }
		}

		/// <summary>
		/// The viewBox, or null when it has none.
		/// </summary>
		public BoundingBox ViewBox
		{
			get
			{
				SvgViewBox viewBox = new SvgViewBox(GetAttribute("viewBox"));
				// An empty viewBox gives null rather than a box, so callers must check for null.
				return viewBox.IsEmpty ? null : viewBox.Box;
			}
		}

		public bool IsDefaultX { get { return GetAttribute("x") == null; } }
		public bool IsDefaultY { get { return GetAttribute("y") == null; } }
		public bool IsDefaultWidth { get { return GetAttribute("width") == null; } }
		public bool IsDefaultHeight { get { return GetAttribute("height") == null; } }
		public bool IsDefaultPatternUnits { get { return GetAttribute("patternUnits") == null; } }
		public bool IsDefaultContentUnits { get { return GetAttribute("patternContentUnits") == null; } }
		public bool IsDefaultTransform { get { return GetAttribute("patternTransform") == null; } }

		public bool IsDefaultContents
		{
			// With no children of its own, the pattern is expected to take its contents from its
			// href target.
			get { return children.Count == 0; }
		}

		/// <summary>
		/// Replaces the children with those contents enumerates.
		/// </summary>
		public void SetContents(IEnumerator contents)
		{
			// The items are copied into a new list before the children are replaced, so contents
			// may even enumerate this element's own children.
			ArrayList copy = new ArrayList();
			while (contents.MoveNext())
				copy.Add(contents.Current);
			children = copy;
		}
	}
}
