using System.Collections;

namespace App.Drawing.Document
{
	/// <summary>
	/// A bookmark of the outline: its title, where it leads (a named position of the document
	/// or a URI), whether its children show at first, and its children.
	/// </summary>
	internal class OutlineItem
	{
		private string title;
		private string destination;
		private string uri;
		private bool open = true;
		private ArrayList items = new ArrayList();

		public OutlineItem(string title)
		{
			this.title = title;
		}

		public string Title
		{
			get { return title; }
		}

		/// <summary>
		/// The name a position is registered under (PageBase.RegisterPosition).
		/// </summary>
		public string Destination
		{
			get { return destination; }
			set { destination = value; }
		}

		public string Uri
		{
			get { return uri; }
			set { uri = value; }
		}

		public bool IsOpen
		{
			get { return open; }
			set { open = value; }
		}

		public IList Items
		{
			get { return items; }
		}
	}
}
