namespace App.RecentFiles {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The program's main window.
	/// </summary>
	class MainForm : Form {
		public MainForm() {
			this.Text = Application.ProductName;
			this.ClientSize = new Size(800, 600);
			this.StartPosition = FormStartPosition.WindowsDefaultLocation;
		}
	}
}
