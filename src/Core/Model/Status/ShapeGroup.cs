using System;
using App.Core;
using App.Drawing.Document;
using Reader.Drawing;
using Vml.Drawing;

namespace Core.Model.Status
{
	/// <summary>
	/// v:group: shapes placed in the group's coordinate space (coordorigin, coordsize). The root
	/// group maps that space onto the page box it is given; a group inside another is placed in
	/// its parent's space like a shape. A default group is the one made for shapes that stand
	/// on their own: each fills the whole group.
	/// </summary>
	internal class ShapeGroup : PresetShape
	{
		private BoundingBox bounds;
		private bool isDefault;
		private Reader.Drawing.XpsDrawingContext resources;

		public ShapeGroup(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		/// <summary>
		/// The page box the root group is drawn into.
		/// </summary>
		public BoundingBox Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public bool Default
		{
			get { return isDefault; }
			set { isDefault = value; }
		}

		public Reader.Drawing.XpsDrawingContext Resources
		{
			get { return resources; }
			set { resources = value; }
		}

		public override AffineTransform Transform
		{
			get
			{
				if (GroupParent != null)
				{
					return GroupParent.Transform.Clone().Multiply(ComputeBounds());
				}
				AffineTransform transform = ShapeTransforms.CreateTransform(Offset, Size, bounds);
				return transform != null ? transform : new AffineTransform();
			}
		}

		/// <summary>
		/// The shape type of that id ("#id" as a type attribute gives it) in this group or the
		/// groups around it; null when there is none.
		/// </summary>
		public PresetShape FindTemplate(string id)
		{
			if (id.StartsWith("#"))
			{
				id = id.Substring(1);
			}
			for (ShapeGroup group = this; group != null; group = group.GroupParent)
			{
				PresetShape found = FindShapeType(group, id);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private static PresetShape FindShapeType(DrawingElement element, string id)
		{
			foreach (DrawingElement child in element.Children)
			{
				PresetShape shape = child as PresetShape;
				if (shape == null)
				{
					continue;
				}
				CssValue identifier = shape.Attributes[AttributeNames.Attribute("id")];
				if (shape.Name.Equals(AttributeNames.ShapeType) && identifier != null && identifier.ToString() == id)
				{
					return shape;
				}
			}
			return null;
		}

		/// <summary>
		/// Binds the group, then every shape in it.
		/// </summary>
		internal override void Bind()
		{
			base.Bind();
			foreach (DrawingElement child in Children)
			{
				PresetShape shape = child as PresetShape;
				if (shape != null)
				{
					shape.Bind();
				}
			}
		}

		/// <summary>
		/// The group's own width and height; a default group takes the largest box of its shapes.
		/// </summary>
		public override void ApplyBounds(BoundingBox bounds)
		{
			if (!isDefault)
			{
				base.ApplyBounds(bounds);
				return;
			}
			foreach (DrawingElement child in Children)
			{
				PresetShape shape = child as PresetShape;
				if (shape != null && !shape.Name.Equals(AttributeNames.ShapeType))
				{
					BoundingBox box = new BoundingBox(bounds.Left, bounds.Bottom, bounds.Left, bounds.Bottom);
					shape.ApplyBounds(box);
					bounds.Right = Math.Max(bounds.Right, box.Right);
					bounds.Top = Math.Max(bounds.Top, box.Top);
				}
			}
		}

		/// <summary>
		/// Draws the shapes of the group in their order; shape types are not drawn.
		/// </summary>
		public override void Render(DrawingContext context)
		{
			foreach (DrawingElement child in Children)
			{
				PresetShape shape = child as PresetShape;
				if (shape != null && !shape.Name.Equals(AttributeNames.ShapeType))
				{
					shape.Render(context);
				}
			}
		}

		/// <summary>
		/// Forgets the page box and resources of the last drawing.
		/// </summary>
		public void Reset()
		{
			bounds = null;
			resources = null;
		}
	}
}
