using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Ui.Rendering;
using App.Ui.Controls;
using App.Controls.Commands;

namespace App.Ui.Controls
{
	internal class CommandCollection : ItemCollectionBase
	{
		private ItemChangedHandler itemChanged;

		public event ItemChangedHandler ItemChanged
		{
			// Synchronized locks the instance so concurrent subscribe and unsubscribe calls cannot
			// lose a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				itemChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				itemChanged -= value;
			}
		}

		public CommandCollection()
		{
			// Subscribing this empty handler keeps itemChanged from ever being null, so Add can
			// raise it without a null check even when no listener is attached.
			itemChanged += new ItemChangedHandler(OnItemChanged);
		}

		public CommandBase Add(CommandBase value)
		{
			base.List.Add((object)value);
			// Raised after the item is stored, so the index is its final position; the third Add
			// reports index 2. Insert and Remove raise nothing.
			itemChanged(Count - 1, value);
			return value;
		}

		public void AddRange(CommandBase[] values)
		{
			CommandBase[] array = values;
			// Each element raises its own ItemChanged, in array order.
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

		private void OnItemChanged(int index, object value)
		{
		}
	}
}
