/*
 * A typed list of Window items: Add returns the window it was given, and the indexer casts each
 * stored item back to Window.
 */
namespace App.Ui.Captions
{
	internal class WindowCollection : App.Ui.Rendering.ItemCollectionBase
	{
		public Window Add(Window value)
		{
			List.Add(value);
			return value;
		}

		public void Insert(int index, Window value)
		{
			List.Insert(index, value);
		}

		public void Remove(Window value)
		{
			List.Remove(value);
		}

		public int IndexOf(Window value)
		{
			return List.IndexOf(value);
		}

		public Window this[int index]
		{
			get { return (Window)List[index]; }
		}
	}
}
