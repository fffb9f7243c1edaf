using System;
using App.Core;
using Core.Xml;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// One edge of an area: the space or margin kept on that side, and its resolved length. A
	/// margin edge holds the value its element gives; Resolve turns it into a length.
	/// </summary>
	internal class Edge
	{
		/// <summary>
		/// An edge that keeps no space.
		/// </summary>
		public static readonly Edge None = new Edge(ExtentRange.None);

		private ExtentRange space;
		private IXmlAttribute value;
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

		/// <summary>
		/// A margin edge with the given value, or with none when the element gives none.
		/// </summary>
		public static Edge Create(IXmlAttribute value)
		{
			Edge edge = new Edge(ExtentRange.None);
			edge.value = value;
			return edge;
		}

		/// <summary>
		/// Resolves the margin against the reference length (for percentages) in the context;
		/// without a value the edge takes the fallback, and a value that gives no length is
		/// reported at the context's element and also takes the fallback.
		/// </summary>
		public void Resolve(IXmlContext context, double reference, double fallback, Recorder recorder)
		{
			length = fallback;
			if(value == null)
				return;
			double resolved = value.Apply(context, reference).Measure();
			if(double.IsNaN(resolved))
				recorder.Messages.Add(new Warning("Invalid margin " + value + " specified.", "FO", context == null ? null : context.GetValue()));
			else
				length = resolved;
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
