using System;
using System.Collections;
using Reader.Drawing;
using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt.Graphics
{
	/// <summary>
	/// A nested state of a builder's recording: what it sets (Flags, see AltGraphicsBuilder: save,
	/// marked content, matrix, clip, pattern) applies to its Elements only.
	/// </summary>
	internal class GraphicsState : IGraphicsProcessor
	{
		private ArrayList elements = new ArrayList ();
		private int flags;
		private PathElement.PathData clipPath;
		private AffineTransform matrix;
		private TextResource marker;
		private ImageRefResource pattern;

		public GraphicsState ()
		{
		}

		public ArrayList Elements
		{
			get {return elements;}
			set {elements = value;}
		}

		public int Flags
		{
			get {return flags;}
			set {flags = value;}
		}

		public PathElement.PathData ClipPath
		{
			get {return clipPath;}
			set {clipPath = value;}
		}

		public AffineTransform Matrix
		{
			get {return matrix;}
			set {matrix = value;}
		}

		public TextResource Marker
		{
			get {return marker;}
			set {marker = value;}
		}

		public ImageRefResource Pattern
		{
			get {return pattern;}
			set {pattern = value;}
		}

		public void Process (DocumentWriter writer)
		{
			writer.ProcessState (this);
		}

		/// <summary>
		/// An empty state adds nothing. A state that sets nothing but a save hands its elements up
		/// in its place; any other state keeps its (flattened) elements and adds itself.
		/// </summary>
		public void RenderAll (ArrayList items)
		{
			if (elements.Count == 0)
				return;

			ArrayList flattened = new ArrayList ();
			foreach (IGraphicsProcessor element in elements)
				element.RenderAll (flattened);

			if ((flags & ~AltGraphicsBuilder.SaveStateFlag) == 0)
				items.AddRange (flattened);
			else if (flattened.Count > 0)
			{
				elements = flattened;
				items.Add (this);
			}
		}

		public void Dispose ()
		{
			foreach (IGraphicsProcessor element in elements)
				element.Dispose ();
			elements.Clear ();
		}
	}
}
