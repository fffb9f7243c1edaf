/*
 * Records drawing calls as a tree of GraphicsState nodes instead of drawing them. currentState is
 * the node that receives new elements, and stack holds its ancestors. Each state-opening call adds
 * a new child to the current node's Elements, pushes the current node and makes the child current,
 * so an open child is always its parent's last element. Path calls accumulate into path until
 * PaintPath turns it into a drawn element, a clip, or both, and then starts a fresh path.
 * DocumentWriter later walks each builder's currentState, so saves, restores and marked content
 * must be balanced before writing.
 */
using System;
using System.Collections;

using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Layout;
using Reader.Drawing;
using Core.Drawing.Document.Alt.Graphics; using Core.Drawing.Document.Alt.Resources;
using Toolkit.Drawing.Images;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Summary description for AltGraphicsBuilder.
	/// </summary>
	internal class AltGraphicsBuilder : DrawingContext
	{
		//this fields include bit masks for objects
		internal const int SaveStateFlag		= 0x01;
		/// <summary>
		/// A GraphicsState's Flags combine these bits: SaveState sets 0x01, BeginMarkedContent
		/// 0x02, SetTransform 0x04, a clipping PaintPath 0x08 and SetPattern 0x10. The methods
		/// below write the literal values.
		/// </summary>
		internal const int ContentMarkerFlag	= 0x02;
		internal const int MatrixFlag	= 0x04;
		internal const int ClipFlag	= 0x08;
		internal const int ImageFlag	= 0x10;

		public AltGraphicsBuilder (DocumentObject owner, PageOptions options, ResourceSet resources) : base (owner, options)
		{
			currentState = new GraphicsState ();
			path = new PathElement.PathData ();
			stack = new Stack ();
			this.resources = resources;
		}

		#region Path Methods
		public override DrawingContext MoveTo (double x, double y)
		{
			path.MoveTo (x, y);
			return this;
		}

		public override DrawingContext LineTo (double x, double y)
		{
			path.LineTo (x, y);
			return this;
		}

		public override DrawingContext AppendCurve (double x1, double y1, double x2, double y2)
		{
			path.AppendCurve (x1, y1, x2, y2);
			return this;
		}

		public override DrawingContext AppendCurve (DoublePoint control, DoublePoint end)
		{
			path.AppendCurve (control.X, control.Y, end.X, end.Y);
			return this;
		}

		public DrawingContext AppendCurve (Point control, Point end)
		{
			path.AppendCurve (control.PosX, control.PosY, end.PosX, end.PosY);
			return this;
		}

		public DrawingContext AppendRaw (params double[] values)
		{
			path.AppendRaw (values);
			return this;
		}

		public override DrawingContext AddRectangle (double x, double y, double width, double height)
		{
			path.AddRectangle (x, y, width, height);
			return this;
		}

		public override DrawingContext AppendCubicCurve (double x1, double y1, double x2, double y2, double x3, double y3)
		{
			path.AppendCubicCurve (x1, y1, x2, y2, x3, y3);
			return this;
		}

		public override DrawingContext AddEllipse (double x, double y, double width, double height)
		{
			path.AddEllipse (x, y, width, height);
			return this;
		}

		public override DrawingContext AddCircle (double x, double y, double radius)
		{
			path.AddCircle (x, y, radius);
			return this;
		}

		public override DrawingContext ClosePath ()
		{
			path.ClosePath ();
			return this;
		}

		/// <summary>
		/// The mode bits are tested independently, so one call can both add the path as a drawn
		/// element (Interactive) and make it the clip (Frozen).
		/// </summary>
		public override DrawingContext PaintPath (PageOptions2 mode)
		{
			if ((mode & PageOptions2.Interactive) != 0)
			{
				Graphics.PathElement element = Graphics.PathElement.Create (Owner, path, mode, resources);
				if (element != null) currentState.Elements.Add (element);
			}

			if ((mode & PageOptions2.Frozen) != 0)
			{
				// A new clip node is opened unless the current one is a bare save state with
				// nothing drawn and no clip yet. Either way, the clip sits in a node that
				// RestoreState will close.
				if (currentState.Elements.Count > 0 || currentState.Flags != 1 || currentState.ClipPath != null)
				{
					GraphicsState state = new GraphicsState ();
					
					currentState.Elements.Add (state);
					this.stack.Push (currentState);
					
					currentState = state;
				}
				
				// The test is true when Editable is set and exactly one of Readonly and Locked is
				// set. Editable|Readonly clones the path and leaves the clone open;
				// Editable|Locked clones the path and completes the clone. In every other case the
				// clip shares the path object itself, so the Readonly step below also completes
				// the clip.
				if ((mode & PageOptions2.Editable) != 0 && (((mode & PageOptions2.Readonly) == 0) ^ ((mode & PageOptions2.Locked) == 0)))
				{
					currentState.ClipPath = path.Clone ();
					if ((mode & PageOptions2.Locked) != 0)
					{
						currentState.ClipPath.Complete ();
					}
				}
				else
				{	
					currentState.ClipPath = path;
				}
				currentState.Flags |= 8;
			}
			
			if ((mode & PageOptions2.Readonly) != 0)
			{
				path.Complete ();
			}
			
			// A fresh path is started so the painted or clipping path object is never extended by
			// later path calls.
			path = new PathElement.PathData ();
			
			return this;
		}

		public override DrawingContext SaveState()
		{	
			GraphicsState state = new GraphicsState ();
			// The save bit marks the node at which RestoreState stops popping.
			state.Flags |= 0x01;
			currentState.Elements.Add (state);
			this.stack.Push (currentState);
			currentState = state;
			return base.SaveState();
		}
         
		/// <summary>
		/// Pops nodes up to and including the nearest one with the save bit, so matrix and clip
		/// nodes opened since SaveState close along with it. A popped node with no elements is
		/// removed from its parent. A node whose Flags are exactly 0x01 is replaced in the parent
		/// by its own elements. Example: SaveState, a path, SetTransform(m), a path, RestoreState
		/// first pops the matrix node, which is kept because it has content. It then pops the save
		/// node, which is plain and non-empty, so its path and the matrix node move up into the
		/// parent.
		/// </summary>
		public override DrawingContext RestoreState()
		{
			GraphicsState state;
			do
			{
				state = currentState;
				currentState = this.stack.Pop () as GraphicsState;

				if (state.Elements.Count == 0)
				{
					// The popped node is the parent's last element, because nothing else is added
					// to the parent while the child is open.
					currentState.Elements.RemoveAt (currentState.Elements.Count - 1);
				}
				else if (state.Flags == 0x01)
				{
					currentState.Elements.RemoveAt (currentState.Elements.Count - 1);
					currentState.Elements.AddRange (state.Elements);
				}
			} while ((state.Flags & 0x01) == 0);

			return base.RestoreState();
		}

		public override DrawingContext BeginMarkedContent(IVisibilityRule rule)
		{	
			GraphicsState state = new GraphicsState ();
			// The rule is looked up in the shared resource set and stored as this node's marker.
			state.Marker = resources[rule];
			state.Flags |= 0x02;
			
			currentState.Elements.Add (state);
			this.stack.Push (currentState);
			currentState = state;
			return base.BeginMarkedContent(rule);
		}

		public override DrawingContext EndMarkedContent(IVisibilityRule rule)
		{	
			// Closes the innermost open marker node whatever rule is passed. Nodes opened inside
			// it are dropped from the stack as they are, without the empty-node removal and
			// inlining that RestoreState does.
			while ((currentState.Flags & 0x02) == 0)
			{
				currentState = this.stack.Pop () as GraphicsState;
			}
			currentState = this.stack.Pop () as GraphicsState;
			return base.EndMarkedContent(rule);
		}

		public override DrawingContext SetTransform (AffineTransform matrix)
		{
			// An identity matrix records nothing and is not passed on to the base class.
			if (matrix.IsIdentity) return this;
			
			// A new state is opened unless the current one is a bare save state with no matrix
			// and nothing drawn yet, so each state holds at most one matrix and it never reaches
			// back to what was drawn before it.
			if (currentState.Matrix != null || currentState.Flags != 0x01 || currentState.Elements.Count > 0)
			{			
				GraphicsState state = new GraphicsState ();
				currentState.Elements.Add (state);
				this.stack.Push (currentState);
				currentState = state;
			}

			// Setting the matrix on a bare save state reuses that node and gives it Flags 0x05.
			// RestoreState then keeps it as a nested node instead of inlining it.
			currentState.Matrix = matrix;
			currentState.Flags |= 0x04;

			return base.SetTransform (matrix);
		}

		public override DrawingContext DrawImage (System.Drawing.Image image, BoundingBox bounds)
		{
			// The image is looked up in the shared resource set, and a null element from Create is
			// skipped.
			Graphics.ImageElement element = Graphics.ImageElement.Create (resources[image], bounds);
			if (element != null) currentState.Elements.Add (element);
			return this;
		}

		/// <summary>
		/// Replaces only the current node's elements with what each of them renders through
		/// RenderAll, in their order. Ancestor nodes and the stack are left alone.
		/// </summary>
		public void FlattenContent()
		{
			ArrayList elements = new ArrayList ();
			
			foreach (IGraphicsProcessor element in currentState.Elements)
			{
				element.RenderAll (elements);
			}
			
			currentState.Elements = elements;
		}

		public override DrawingContext ShowText(string text)
		{
			Graphics.GraphicsBlock element = Graphics.GraphicsBlock.Create(Owner, resources, text);
			if (element != null) 
				currentState.Elements.Add (element);
			return this;
		}

		/// <summary>
		/// Create receives glyphs before positions, which is the reverse of this method's parameter
		/// order.
		/// </summary>
		public override DrawingContext ShowText(System.Collections.ArrayList positions,
													System.Collections.ArrayList glyphs)
		{
			Graphics.GraphicsBlock element = Graphics.GraphicsBlock.Create(Owner, resources, glyphs, positions);
			if (element != null) 
				currentState.Elements.Add (element);
			return this;
		}
		#endregion Path Methods
         
		#region Stroke and Filling Methods
		/// <summary>
		/// Uses the same rule as SetTransform for opening a node, but keyed on Pattern instead of
		/// Matrix. The pattern bit is ImageFlag, and unlike the overrides, the base class is not
		/// called.
		/// </summary>
		public DrawingContext SetPattern(PageRegion region)
		{
			if (currentState.Pattern != null || currentState.Flags != 0x01 || currentState.Elements.Count > 0)
			{
				GraphicsState state = new GraphicsState ();
				currentState.Elements.Add (state);
				this.stack.Push (currentState);
				currentState = state;
			}
			currentState.Pattern = resources[region];
			currentState.Flags |= ImageFlag;

			return this;
		}

		/// <summary>
		/// Draws another builder's recorded content as one image element sized to bounds. Its
		/// resource is that builder's entry in the shared set.
		/// </summary>
		internal void DrawShape (AltGraphicsBuilder source, BoundingBox bounds)
		{
			Graphics.ImageElement element = Graphics.ImageElement.Create(resources[source], bounds);
			if (element != null)
				currentState.Elements.Add(element);
		}

		/// <summary>
		/// Each layer of a form of the document (an AltGroup) is placed as a shape on the form's
		/// own box, in the current transform.
		/// </summary>
		public override DrawingContext DrawForm (DocumentObject form)
		{
			foreach (AltGraphicsBuilder builder in form.Layers)
				DrawShape (builder, form.Bounds);
			return this;
		}

		#endregion Stroke and Filling Methods
		
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (currentState != null)
				{
					currentState.Dispose ();
				}
				currentState = null;
			}

			base.Dispose (disposing);
		}

		#region Fields
			/// <summary>
			/// Shared with the owning document's pages and groups, which pass it in through their
			/// constructors.
			/// </summary>
			internal ResourceSet resources;
			internal GraphicsState currentState;
		
			/// <summary>
			/// Path under construction; replaced by a fresh one after every PaintPath.
			/// </summary>
			internal PathElement.PathData path;
		
			/// <summary>
			/// Ancestors of currentState, with the parent on top; it is empty again once every
			/// opened node has been closed.
			/// </summary>
			Stack stack;
		#endregion Fields
	}
}
