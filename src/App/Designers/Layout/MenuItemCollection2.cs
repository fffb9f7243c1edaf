using App.Ui.Rendering;

namespace App.Designers.Layout
{
	/// <summary>
	/// The items of a menu bar or of a drop-down.
	/// </summary>
	internal class MenuItemCollection2 : ItemCollectionBase
	{
		private bool expanded;

		/// <summary>
		/// Whether the drop-down of these items shows its sub-menus open.
		/// </summary>
		public bool Expanded
		{
			get { return expanded; }
			set { expanded = value; }
		}

		public CommandHost Add(CommandHost value)
		{
			base.List.Add(value);
			return value;
		}

		public void AddRange(CommandHost[] values)
		{
			foreach (CommandHost value in values)
				Add(value);
		}

		public void Remove(CommandHost value)
		{
			base.List.Remove(value);
		}

		public void Insert(int index, CommandHost value)
		{
			base.List.Insert(index, value);
		}

		public bool Contains(CommandHost value)
		{
			return base.List.Contains(value);
		}

		public int IndexOf(CommandHost value)
		{
			return base.List.IndexOf(value);
		}

		public CommandHost this[int index]
		{
			get { return base.List[index] as CommandHost; }
		}
	}
}
