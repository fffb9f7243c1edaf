using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// The description of one tab: its title, image and the control it shows.
	/// </summary>
	internal class TabItem
	{
		public string Title;
		public Control Control;
		public int ImageIndex = -1;
		public ImageList ImageList;
		public Icon Icon;
		public bool Selected;
		public object ExtraData;
	}
}
