using System.Collections;
using App.Core;

namespace App.Drawing.Document
{
	/// <summary>
	/// A named position (an element ID) of a placed document, with every page area it was drawn
	/// at.
	/// </summary>
	internal class ItemRecord
	{
		private IDocumentItem item;
		private string name;
		private PositionList positions;

		public ItemRecord(IDocumentItem item, string name)
		{
			this.item = item;
			this.name = name;
			positions = new PositionList(this);
		}

		public IDocumentItem Item
		{
			get { return item; }
		}

		public string Name
		{
			get { return name; }
		}

		public PositionList Positions
		{
			get { return positions; }
		}

		internal class PositionList : ArrayList
		{
			private ItemRecord owner;

			public PositionList(ItemRecord owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Records the area, given in the coordinates of the view's page.
			/// </summary>
			public void Add(IDocumentView view, BoundingBox area)
			{
				PagePosition position = new PagePosition();
				position.Position = area;
				position.Page = view.Viewport as LayeredPage;
				position.Name = owner.name;
				base.Add(position);
			}
		}
	}
}
