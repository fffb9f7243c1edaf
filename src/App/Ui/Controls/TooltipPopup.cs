using System;
using System.Drawing;

using App.Ui.Win32;
using System.Windows.Forms;


namespace App.Ui.Controls
{
	/// <summary>
	/// Popup that sizes itself to its text and lets mouse hit tests pass through it.
	/// </summary>
	internal class TooltipPopup : PopupWindow
	{
		public TooltipPopup() : base(App.Ui.Rendering.VisualStyle.Office2003)
		{
			Initialize(SystemInformation.MenuFont);
		}
		
		public TooltipPopup(Font font) : base(App.Ui.Rendering.VisualStyle.Office2003)
		{
			Initialize(font);
		}
		
		public TooltipPopup(App.Ui.Rendering.VisualStyle style) : base(style)
		{
			Initialize(SystemInformation.MenuFont);
		}
		
		public TooltipPopup(App.Ui.Rendering.VisualStyle style, Font font) : base(style)
		{
			Initialize(font);
		}

		private void Initialize(Font font)
		{
			this.BackColor = SystemColors.Info;
			this.ForeColor = SystemColors.InfoText;
			this.Font = font;
			fixedHeight = -1;
			// Mono focuses each form it shows, whatever ShowWithoutActivation says, and then the
			// form below, whose focus the toolbar reads, would have lost it; a disabled form it
			// does not focus, and a tooltip takes no input
			this.Enabled = false;
		}

		public new string Text
		{
			get
			{
				return text;
			}
			set
			{
				// Removes every ampersand, so mnemonic markers do not show; a null value throws
				// here.
				value = value.Replace("&", "");
				text = value;
				PositionAt(this.Location);
				this.Refresh();
			}
		}
		public int FixedHeight
		{
			get
			{
				return fixedHeight;
			}
			set
			{
				fixedHeight = value;
			}
		}

		public virtual void ShowAt(Point position)
		{
			PositionAt(position);
			ShowPopup();
			this.Refresh();
		}
		private void PositionAt(Point position)
		{
			using (Graphics graphics = this.CreateGraphics())
			{
				SizeF measured = graphics.MeasureString(Text, this.Font);
				textSize = new Size((int) measured.Width, (int) measured.Height);
				// -1 means no fixed height: the measured height plus a margin above and below is
				// used.
				if (fixedHeight != -1)
				{
					textSize.Height = fixedHeight;
				}
				else
				{
					textSize.Height += TextMargin * 2;
				}
				// Three margins across: one to the left of the text and two spare at the right.
				Size popupSize = new Size(textSize.Width + (TextMargin * 3), textSize.Height);
				int shadowDepth = 0;
				if (this.Shadow != null)
				{
					shadowDepth = this.Shadow.Depth;
				}
				// Keeps the popup and its shadow inside the working area's width and height; the
				// comparison uses the right and bottom edges of the area holding the requested point.
				if ((position.X + popupSize.Width + shadowDepth) > Screen.GetWorkingArea(position).Right)
				{
					Rectangle workArea = Screen.GetWorkingArea(position);
					position.X = workArea.Right - popupSize.Width - shadowDepth;
				}
				if ((position.Y + popupSize.Height + shadowDepth) > Screen.GetWorkingArea(position).Bottom)
				{
					position.Y = Screen.GetWorkingArea(position).Bottom - popupSize.Height - shadowDepth;
				}
				SetBounds(position.X, position.Y, popupSize.Width, popupSize.Height);
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle border = this.ClientRectangle;
			border.Width -= 1;
			border.Height -= 1;
			e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, border);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;
			
			using (SolidBrush brush = new SolidBrush(this.ForeColor))
			{
				e.Graphics.DrawString(Text, this.Font, brush, new RectangleF((float) TextMargin, 0, (float) (this.Width * 1.25), (float) this.Height), format);
			}
		}
		
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x84) // WM_NCHITTEST
			{
				// Returning -1 (HTTRANSPARENT) sends mouse input to the window underneath.
				m.Result = (IntPtr) (-1);
				return;
			}
			base.WndProc(ref m);
		}

		private Size textSize;
		private int fixedHeight;
		private static int TextMargin = 3;
		private string text;
	}
}
