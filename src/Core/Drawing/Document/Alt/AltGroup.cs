/*
 * A reusable form whose layers are AltGraphicsBuilders drawing into the document's shared
 * ResourceSet. AddPosition records where a source object is placed, in the terms of this group's
 * active style. When the source is itself an AltGroup, each of its layers is also copied into the
 * matching layer here as a single shape.
 */
using App.Core;
using App.Drawing.Document;
using Reader.Drawing;
using Core.Drawing.Document.Alt.Graphics; using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Summary description for AltGroup.
	/// </summary>
	internal class AltGroup : DocumentObject
	{
		public AltGroup (AltDocument owner, BoundingBox size, ResourceSet resources) : base (owner, size)
		{
			this.resources = resources;
			SetActiveStyle (this[new PageOptions ()]);
		}

		protected override DrawingContext CreateStyle (PageOptions options)
		{
			return new AltGraphicsBuilder (this, options, resources);
		}

		/// <param name="source">Page to copy from</param>
		/// <param name="target">Coordinates on page to start copying</param>
		public override void AddPosition (DocumentObject source, BoundingBox target, PageOptions options)
		{
			// The active transform is cloned before the rectangle mapping is multiplied in, so the
			// active style's own transform is not changed.
			AffineTransform transform = ActiveStyle.State.Transform.Clone();
			transform.Multiply (AffineTransform.BetweenRects (source.Bounds, target));
			
			// The state stack is cloned so that later saves and restores here do not alter the
			// recorded placement.
			DrawnPath path = new DrawnPath (this, transform, ActiveStyle.Key, stateStack.Clone () as System.Collections.Stack);

			source.Positions.Add (path);
			states.Add (path);

			if (source is AltGroup)
				foreach (AltGraphicsBuilder builder in ((AltGroup) source).Layers)
				{
					AltGraphicsBuilder context = (AltGraphicsBuilder) this[DocumentObject.GetIndex (builder, options)];
					
					context.Begin ();
					context.DrawShape (builder, target);
					context.End ();
				}
		}
		
		ResourceSet resources;
	}
}
