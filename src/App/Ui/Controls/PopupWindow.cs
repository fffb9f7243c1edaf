using System.Drawing;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// A borderless top-level window that shows without taking the focus from the form below it.
	/// </summary>
	internal class PopupWindow : Form
	{
		private VisualStyle style;
		private PopupShadow shadow;

		public PopupWindow(VisualStyle style)
		{
			this.style = style;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			ControlBox = false;
			MinimumSize = new Size(1, 1);
			TopMost = true;
		}

		public VisualStyle Style
		{
			get { return style; }
			set { style = value; }
		}

		/// <summary>
		/// The shadow drawn beside the popup, or null for none.
		/// </summary>
		public PopupShadow Shadow
		{
			get { return shadow; }
			set { shadow = value; }
		}

		/// <summary>
		/// A popup, tool window style, that does not take the activation.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Style = unchecked((int)0x80000000);
				cp.ExStyle |= 0x08000000 | 0x80 | 0x8;
				return cp;
			}
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		public void ShowPopup()
		{
			Show();
		}
	}
}
