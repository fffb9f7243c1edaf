using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Ui.Rendering;
using App.Ui.Controls;
using App.Controls.Commands;

namespace App.Ui.Controls
{
	internal class NotifyingItemCollection : ItemCollectionBase
	{
		private ItemChangedHandler itemAdded;

		public event ItemChangedHandler ItemAdded
		{
			// Synchronized locks the instance so concurrent subscribe and unsubscribe calls cannot
			// lose a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				itemAdded += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				itemAdded -= value;
			}
		}

		public NotifyingItemCollection()
		{
			// Subscribing this empty handler keeps itemAdded from ever being null, so Add can
			// raise it without a null check even when no listener is attached.
			itemAdded += new ItemChangedHandler(OnItemAdded);
		}

		public CommandBase Add(CommandBase value)
		{
			base.List.Add((object)value);
			// Raised after the item is stored, so the index is its final position; the third Add
			// reports index 2. Insert and Remove raise nothing.
			itemAdded(Count - 1, value);
			return value;
		}

		public void AddRange(CommandBase[] values)
		{
			CommandBase[] array = values;
			// Each element raises its own ItemAdded, in array order.
			foreach (CommandBase value in array)
			{
				Add(value);
			}
		}

		public void Remove(CommandBase value)
		{
			base.List.Remove((object)value);
		}

		public void Insert(int index, CommandBase value)
		{
			base.List.Insert(index, (object)value);
		}

		public bool Contains(CommandBase value)
		{
			return base.List.Contains((object)value);
		}

		public CommandBase this[int index]
		{
			get
			{
				return base.List[index] as CommandBase;
			}
		}

		public int IndexOf(CommandBase value)
		{
			return base.List.IndexOf((object)value);
		}

		private void OnItemAdded(int index, object value)
		{
		}
	}
}
namespace App.Controls.Commands
{
	internal class ItemCollection : ItemCollectionBase
	{
		public SubItem Add(SubItem value)
		{
			base.List.Add((object)value);
			return value;
		}

		public void AddRange(SubItem[] values)
		{
			SubItem[] array = values;
			foreach (SubItem value in array)
			{
				Add(value);
			}
		}

		public void Remove(SubItem value)
		{
			base.List.Remove((object)value);
		}

		public void Insert(int index, SubItem value)
		{
			base.List.Insert(index, (object)value);
		}

		public bool Contains(SubItem value)
		{
			return base.List.Contains((object)value);
		}

		public SubItem this[int index]
		{
			get
			{
				return base.List[index] as SubItem;
			}
		}

		public int IndexOf(SubItem value)
		{
			return base.List.IndexOf((object)value);
		}
	}
}
