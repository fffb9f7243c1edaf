using System.Windows.Forms;

namespace App.Ui.Captions
{
	/// <summary>
	/// A control the docking manager shows as a titled page of a ContentWindow.
	/// </summary>
	internal class Content
	{
		private Control control;
		private string title;
		private string fullTitle;
		private BlockBase block;

		public Content(Control control, string title)
		{
			this.control = control;
			this.title = title;
		}

		public Control Control
		{
			get { return control; }
		}

		public string Title
		{
			get { return title; }
		}

		public string FullTitle
		{
			get { return fullTitle; }
		}

		/// <summary>
		/// Where the content was when it was hidden, so showing it puts it back there.
		/// </summary>
		public BlockBase Block
		{
			get { return block; }
			set { block = value; }
		}

		/// <summary>
		/// The window whose tabs hold the content, null while it is hidden.
		/// </summary>
		public ContentWindow ParentWindow
		{
			get
			{
				Control page = control.Parent;
				return (page != null && page.Parent != null) ? page.Parent.Parent as ContentWindow : null;
			}
		}

		public bool Visible
		{
			get { return ParentWindow != null; }
		}
	}
}
