/*
 * Typed list of CommandButtons over the base List, which every method forwards to, so ordering and
 * duplicates follow that list's rules. Add returns its argument, and the indexer gives null for
 * any item that is not a CommandButton.
 */
using App.Ui.Rendering;

namespace App.Controls.Commands
{
	internal class ButtonCollection : ItemCollectionBase
	{
		public CommandButton Add(CommandButton value)
		{
			base.List.Add((object)value);
			return value;
		}

		public void AddRange(CommandButton[] values)
		{
			CommandButton[] array = values;
			foreach (CommandButton value in array)
			{
				Add(value);
			}
		}

		public void Remove(CommandButton value)
		{
			base.List.Remove((object)value);
		}

		public void Insert(int index, CommandButton value)
		{
			base.List.Insert(index, (object)value);
		}

		public bool Contains(CommandButton value)
		{
			return base.List.Contains((object)value);
		}

		public CommandButton this[int index]
		{
			get
			{
				return base.List[index] as CommandButton;
			}
		}

		public int IndexOf(CommandButton value)
		{
			return base.List.IndexOf((object)value);
		}
	}
}
