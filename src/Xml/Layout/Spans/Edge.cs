using System;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// One edge of an area: the space or margin kept on that side, and its resolved length.
	/// </summary>
	internal class Edge
	{
		/// <summary>
		/// An edge that keeps no space.
		/// </summary>
		public static readonly Edge None = new Edge(ExtentRange.None);

		private ExtentRange space;
		private double length;

		private Edge(ExtentRange space)
		{
			this.space = space;
			this.length = space.Optimum;
		}

		/// <summary>
		/// An edge keeping the given space, resolved to its optimum length.
		/// </summary>
		public static Edge Create(ExtentRange space)
		{
			return new Edge(space == null ? ExtentRange.None : space);
		}

		public ExtentRange Space
		{
			get { return space; }
		}

		public double Length
		{
			get { return length; }
		}
	}
}
