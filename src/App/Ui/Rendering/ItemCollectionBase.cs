/*
 * Raises an event around each CollectionBase change. Clearing and Removed fire before the list
 * changes, and Cleared, Inserted and RemoveComplete fire after it. Each event is skipped when
 * nothing subscribes to it.
 */
using System.Collections;

namespace App.Ui.Rendering
{
	/// <summary>
	/// A collection that tells its owner of every change.
	/// </summary>
	internal class ItemCollectionBase : CollectionBase
	{
		public event CollectionResetHandler Clearing;
		public event CollectionResetHandler Cleared;
		public event ItemChangedHandler Inserted;
		public event ItemChangedHandler Removed;
		public event ItemChangedHandler RemoveComplete;

		/// <summary>
		/// Clear raises only this pair, not Removed for each entry, so subscribers must handle bulk
		/// removal here.
		/// </summary>
		protected override void OnClear()
		{
			if (Clearing != null)
				Clearing();
		}

		protected override void OnClearComplete()
		{
			if (Cleared != null)
				Cleared();
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (Inserted != null)
				Inserted(index, value);
		}

		protected override void OnRemove(int index, object value)
		{
			if (Removed != null)
				Removed(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (RemoveComplete != null)
				RemoveComplete(index, value);
		}
	}
}
