using System;
using App.Core;
using Core.Xml;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// The four edges of an area, kept by their absolute sides; Start, End, Before and After name
	/// the same edges by the writing mode the set was made for.
	/// </summary>
	internal class RegionSet
	{
		private BidiDirection direction;
		private Edge left = Edge.None;
		private Edge right = Edge.None;
		private Edge top = Edge.None;
		private Edge bottom = Edge.None;

		public RegionSet(BidiDirection direction)
		{
			this.direction = direction;
		}

		/// <summary>
		/// The page or region margins the element gives (margin-left, -right, -top, -bottom),
		/// each to be resolved.
		/// </summary>
		public RegionSet(BidiDirection direction, IXmlElement element)
		{
			this.direction = direction;
			IXmlAttributeCollection attributes = element == null ? null : element.Attributes;
			left = Edge.Create(attributes == null ? null : attributes[attributes.Names["margin-left"]]);
			right = Edge.Create(attributes == null ? null : attributes[attributes.Names["margin-right"]]);
			top = Edge.Create(attributes == null ? null : attributes[attributes.Names["margin-top"]]);
			bottom = Edge.Create(attributes == null ? null : attributes[attributes.Names["margin-bottom"]]);
		}

		public BidiDirection Direction
		{
			get { return direction; }
		}

		public Edge Left
		{
			get { return left; }
			set { left = value; }
		}

		public Edge Right
		{
			get { return right; }
			set { right = value; }
		}

		public Edge Top
		{
			get { return top; }
			set { top = value; }
		}

		public Edge Bottom
		{
			get { return bottom; }
			set { bottom = value; }
		}

		public Edge Start
		{
			get { return Get(direction.Kind, false); }
			set { Set(direction.Kind, false, value); }
		}

		public Edge End
		{
			get { return Get(direction.Kind, true); }
			set { Set(direction.Kind, true, value); }
		}

		public Edge Before
		{
			get { return Get(direction.Base, false); }
			set { Set(direction.Base, false, value); }
		}

		public Edge After
		{
			get { return Get(direction.Base, true); }
			set { Set(direction.Base, true, value); }
		}

		/// <summary>
		/// The edge a progression starts from (or, with opposite, ends at): left-to-right starts at
		/// the left, right-to-left at the right, top-to-bottom at the top, bottom-to-top at the
		/// bottom.
		/// </summary>
		private Edge Get(Alignment2 progression, bool opposite)
		{
			switch(progression)
			{
				case Alignment2.Center: return opposite ? left : right;
				case Alignment2.End: return opposite ? bottom : top;
				case Alignment2.Justify: return opposite ? top : bottom;
				default: return opposite ? right : left;
			}
		}

		private void Set(Alignment2 progression, bool opposite, Edge edge)
		{
			switch(progression)
			{
				case Alignment2.Center: if(opposite) left = edge; else right = edge; break;
				case Alignment2.End: if(opposite) bottom = edge; else top = edge; break;
				case Alignment2.Justify: if(opposite) top = edge; else bottom = edge; break;
				default: if(opposite) right = edge; else left = edge; break;
			}
		}
	}
}
