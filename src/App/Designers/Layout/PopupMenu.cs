using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Threading;
using System.Windows.Forms;
using App.Ui.Controls;
using App.Ui.Rendering;

namespace App.Designers.Layout
{
	/// <summary>
	/// The drop-down of a menu item. TrackPopup shows it below the item and runs a modal loop
	/// until an item is chosen or the drop-down is dismissed; it returns the chosen item.
	/// </summary>
	internal class PopupMenu : PopupWindow, IMessageFilter
	{
		private const int WM_KEYDOWN = 0x100;
		private const int WM_SYSKEYDOWN = 0x104;
		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_RBUTTONDOWN = 0x204;
		private const int WM_MBUTTONDOWN = 0x207;
		private const int ImageColumn = 24;
		private const int SeparatorHeight = 7;

		private MenuItemCollection2 items;
		private ArrayList rows = new ArrayList();
		private int selected = -1;
		private bool closed;
		private bool isSubMenu;
		private MenuBar bar;
		private PopupMenu subMenu;
		private PopupMenu parentMenu;
		private int pendingRow = -1;
		private int pendingTime;
		private CommandHost chosen;
		private int direction;
		private MenuClickEventArgs.ClickSource clickSource = MenuClickEventArgs.ClickSource.Mouse;

		private bool gradientEnabled = true;
		private bool popupShowIcons = true;
		private bool popupShadows = true;
		private bool expanded;
		private Color menuTextColor = SystemColors.MenuText;
		private Color highlightTextColor = SystemColors.HighlightText;
		private Color highlightColor = SystemColors.Highlight;
		private AnimationType animateType = AnimationType.System;
		private AnimationStyle animateStyle = AnimationStyle.System;
		private int animateTime = 100;

		public PopupMenu() : base(VisualStyle.Office2003)
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			BackColor = SystemColors.Window;
			Font = SystemInformation.MenuFont;
		}

		public bool GradientEnabled { get { return gradientEnabled; } set { gradientEnabled = value; } }
		public bool PopupShowIcons { get { return popupShowIcons; } set { popupShowIcons = value; } }
		public bool PopupShadows { get { return popupShadows; } set { popupShadows = value; } }
		public bool Expanded { get { return expanded; } set { expanded = value; } }
		public Color MenuTextColor { get { return menuTextColor; } set { menuTextColor = value; } }
		public Color HighlightTextColor { get { return highlightTextColor; } set { highlightTextColor = value; } }
		public Color HighlightColor { get { return highlightColor; } set { highlightColor = value; } }
		public AnimationType AnimateType { get { return animateType; } set { animateType = value; } }
		public AnimationStyle AnimateStyle { get { return animateStyle; } set { animateStyle = value; } }
		public int AnimateTime { get { return animateTime; } set { animateTime = value; } }

		/// <summary>
		/// Closes the drop-down (and any sub-menu) without a choice.
		/// </summary>
		public void Dismiss()
		{
			if (subMenu != null)
				subMenu.Dismiss();
			closed = true;
			// Hidden at once: a drop-down opened next can run before this one's loop returns
			Hide();
		}

		/// <summary>
		/// Shows the items at screenPos and waits. returnDir comes back -1 or 1 when Left or Right
		/// asks the bar to move to its previous or next item, else 0.
		/// </summary>
		public CommandHost TrackPopup(Point screenPos, Point aboveScreenPos, BarOrientation orientation, CommandHost parent, MenuItemCollection2 items, int borderGap, bool selectFirst, MenuBar bar, bool ignoreMouseDown, ref int returnDir, ref MenuClickEventArgs.ClickSource source)
		{
			this.items = items;
			this.bar = bar;
			foreach (CommandHost item in items)
				item.OnUpdate(EventArgs.Empty);
			Size size = LayoutRows(Math.Max(borderGap, 0));
			Rectangle area = Screen.GetWorkingArea(screenPos);
			// Show above the item when there is no room below it
			if (screenPos.Y + size.Height > area.Bottom && aboveScreenPos.Y - size.Height >= area.Top)
				screenPos.Y = aboveScreenPos.Y - size.Height;
			if (screenPos.X + size.Width > area.Right)
				screenPos.X = Math.Max(area.Left, area.Right - size.Width);
			SetBounds(screenPos.X, screenPos.Y, size.Width, size.Height);
			if (selectFirst)
				MoveSelection(1);
			ShowPopup();
			// The bar reads its form's focus, so the focus goes back where it was
			Form form = (bar == null) ? null : bar.FindForm();
			if (form != null)
			{
				if (form.ActiveControl != null)
					form.ActiveControl.Focus();
				else
					form.Focus();
			}
			Application.AddMessageFilter(this);
			try
			{
				while (!closed && !IsDisposed)
				{
					Application.DoEvents();
					// A sub-menu opens from here, not inside the handler that asked for it, so the
					// mouse is not held by this menu while the sub-menu runs
					if (!closed && (pendingRow >= 0) && (Environment.TickCount - pendingTime >= 0))
					{
						int row = pendingRow;
						pendingRow = -1;
						OpenSubMenu(row);
					}
					else if (!closed)
						Thread.Sleep(10);
				}
			}
			finally
			{
				Application.RemoveMessageFilter(this);
				Hide();
				Dispose();
			}
			returnDir = direction;
			if (chosen != null)
				source = clickSource;
			return chosen;
		}

		private Size LayoutRows(int minWidth)
		{
			rows.Clear();
			int width = minWidth;
			int y = 2;
			using (Graphics g = CreateGraphics())
			{
				foreach (CommandHost item in items)
				{
					if (!item.Visible)
						continue;
					int height = SeparatorHeight;
					if (item.Text != "-")
					{
						Size text = TextRenderer.MeasureText(g, item.Text, Font);
						Size keys = TextRenderer.MeasureText(g, ShortcutText(item), Font);
						height = Math.Max(text.Height + 6, 22);
						width = Math.Max(width, ImageColumn + 8 + text.Width + 24 + keys.Width + 20);
					}
					rows.Add(new object[] { item, new Rectangle(2, y, 0, height) });
					y += height;
				}
			}
			for (int i = 0; i < rows.Count; i++)
			{
				object[] row = (object[])rows[i];
				Rectangle r = (Rectangle)row[1];
				row[1] = new Rectangle(r.X, r.Y, width - 4, r.Height);
			}
			return new Size(width, y + 2);
		}

		private CommandHost ItemAt(int row)
		{
			return (CommandHost)((object[])rows[row])[0];
		}

		private Rectangle RowBounds(int row)
		{
			return (Rectangle)((object[])rows[row])[1];
		}

		private bool Selectable(int row)
		{
			CommandHost item = ItemAt(row);
			return item.Enabled && item.Text != "-";
		}

		private static string ShortcutText(CommandHost item)
		{
			if (item.Shortcut == Shortcut.None)
				return string.Empty;
			return TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)item.Shortcut);
		}

		private void MoveSelection(int step)
		{
			for (int n = 0, row = selected; n < rows.Count; n++)
			{
				row = (row + step + rows.Count) % rows.Count;
				if (Selectable(row))
				{
					Select(row);
					return;
				}
			}
		}

		private void Select(int row)
		{
			if (row != selected)
			{
				selected = row;
				Invalidate();
			}
		}

		/// <summary>
		/// Chooses the row: an item with sub-items opens them, any other item closes all popups
		/// with it as the result.
		/// </summary>
		private void Choose(int row, MenuClickEventArgs.ClickSource source)
		{
			if (row < 0 || !Selectable(row))
				return;
			Select(row);
			CommandHost item = ItemAt(row);
			if (item.Items.Count > 0)
			{
				OpenLater(row, 0);
				return;
			}
			chosen = item;
			clickSource = source;
			closed = true;
		}

		/// <summary>
		/// Asks the loop to open the row's sub-menu after the delay in milliseconds.
		/// </summary>
		private void OpenLater(int row, int delay)
		{
			pendingRow = row;
			pendingTime = Environment.TickCount + delay;
		}

		private void OpenSubMenu(int row)
		{
			CommandHost item = ItemAt(row);
			Rectangle r = RectangleToScreen(RowBounds(row));
			subMenu = new PopupMenu();
			subMenu.isSubMenu = true;
			subMenu.parentMenu = this;
			subMenu.Style = Style;
			subMenu.Font = Font;
			item.OnPopupStart();
			int dir = 0;
			MenuClickEventArgs.ClickSource source = clickSource;
			CommandHost result = subMenu.TrackPopup(new Point(r.Right, r.Top - 2), new Point(r.Right, r.Bottom), BarOrientation.Vertical, item, item.Items, 0, true, bar, false, ref dir, ref source);
			item.OnPopupEnd();
			subMenu = null;
			if (result != null)
			{
				chosen = result;
				clickSource = source;
				closed = true;
			}
			else if (dir > 0 && !isSubMenu)
			{
				// Right out of a sub-menu moves the bar on to its next item
				direction = dir;
				closed = true;
			}
		}

		public bool PreFilterMessage(ref Message m)
		{
			// A dismissed drop-down whose loop has not returned yet takes nothing, nor one whose
			// sub-menu is open: the sub-menu's own filter takes the keys and presses
			if (closed || (subMenu != null))
				return false;
			switch (m.Msg)
			{
				case WM_KEYDOWN:
				case WM_SYSKEYDOWN:
					ProcessKey((Keys)(int)m.WParam);
					return true;
				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
				case WM_MBUTTONDOWN:
					Point pos = Control.MousePosition;
					if (Bounds.Contains(pos))
						return false;
					// A press on a parent menu closes the sub-menus below it and is left to that menu
					PopupMenu top = this;
					for (; top.parentMenu != null; top = top.parentMenu)
					{
						if (top.parentMenu.Bounds.Contains(pos))
						{
							top.Dismiss();
							return false;
						}
					}
					// A press on the menu bar is left to the bar, which dismisses or moves on
					if (bar != null && bar.RectangleToScreen(bar.ClientRectangle).Contains(pos))
						return false;
					top.Dismiss();
					return true;
			}
			return false;
		}

		private void ProcessKey(Keys key)
		{
			switch (key)
			{
				case Keys.Escape:
					closed = true;
					break;
				case Keys.Up:
					MoveSelection(-1);
					break;
				case Keys.Down:
					MoveSelection(1);
					break;
				case Keys.Enter:
					Choose(selected, MenuClickEventArgs.ClickSource.Keyboard);
					break;
				case Keys.Left:
					if (!isSubMenu)
						direction = -1;
					closed = true;
					break;
				case Keys.Right:
					if (selected >= 0 && ItemAt(selected).Items.Count > 0)
						OpenLater(selected, 0);
					else if (!isSubMenu)
					{
						direction = 1;
						closed = true;
					}
					else
						closed = true;
					break;
				default:
					// Mnemonic: the letter after '&'
					for (int row = 0; row < rows.Count; row++)
					{
						string text = ItemAt(row).Text;
						int amp = text.IndexOf('&');
						if (amp >= 0 && amp < text.Length - 1 && char.ToUpper(text[amp + 1]) == (char)key)
						{
							Choose(row, MenuClickEventArgs.ClickSource.Mnemonic);
							break;
						}
					}
					break;
			}
		}

		private int RowAt(Point p)
		{
			for (int row = 0; row < rows.Count; row++)
			{
				if (RowBounds(row).Contains(p))
					return row;
			}
			return -1;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			int row = RowAt(e.Location);
			if (row >= 0 && Selectable(row) && row != selected)
			{
				// Another row closes the open sub-menu; resting on a row with items opens its own
				if (subMenu != null)
					subMenu.Dismiss();
				Select(row);
				pendingRow = -1;
				if (ItemAt(row).Items.Count > 0)
					OpenLater(row, SystemInformation.MenuShowDelay);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Choose(RowAt(e.Location), MenuClickEventArgs.ClickSource.Mouse);
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			Rectangle column = new Rectangle(0, 0, ImageColumn, Height);
			if (Style == VisualStyle.Office2003 && gradientEnabled)
			{
				using (LinearGradientBrush brush = new LinearGradientBrush(column, ColorUtil.BlendColors(SystemColors.Control, Color.White, 80), SystemColors.Control, LinearGradientMode.Horizontal))
					g.FillRectangle(brush, column);
			}
			else
				g.FillRectangle(SystemBrushes.Control, column);
			for (int row = 0; row < rows.Count; row++)
			{
				CommandHost item = ItemAt(row);
				Rectangle r = RowBounds(row);
				if (item.Text == "-")
				{
					int y = r.Top + r.Height / 2;
					g.DrawLine(SystemPens.ControlDark, ImageColumn + 6, y, r.Right, y);
					continue;
				}
				bool hot = (row == selected);
				if (hot)
				{
					using (SolidBrush brush = new SolidBrush(ColorUtil.BlendColors(highlightColor, Color.White, 70)))
						g.FillRectangle(brush, r.X, r.Y, r.Width - 1, r.Height - 1);
					using (Pen pen = new Pen(highlightColor))
						g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
				Color text = item.Enabled ? menuTextColor : SystemColors.GrayText;
				Rectangle glyph = new Rectangle(r.X + 3, r.Y + (r.Height - 16) / 2, 16, 16);
				if (item.Checked)
					ControlPaint.DrawMenuGlyph(g, glyph, MenuGlyph.Checkmark, text, Color.Transparent);
				else if (popupShowIcons && item.Image != null)
				{
					if (item.Enabled)
						g.DrawImage(item.Image, glyph);
					else
						ControlPaint.DrawImageDisabled(g, item.Image, glyph.X, glyph.Y, BackColor);
				}
				Rectangle textRect = new Rectangle(ImageColumn + 8, r.Y, r.Width - ImageColumn - 8 - 20, r.Height);
				TextRenderer.DrawText(g, item.Text, Font, textRect, text, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				TextRenderer.DrawText(g, ShortcutText(item), Font, textRect, text, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
				if (item.Items.Count > 0)
					ControlPaint.DrawMenuGlyph(g, new Rectangle(r.Right - 16, r.Y + (r.Height - 12) / 2, 12, 12), MenuGlyph.Arrow, text, Color.Transparent);
			}
			using (Pen pen = new Pen(SystemColors.ControlDark))
				g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
		}
	}
}
