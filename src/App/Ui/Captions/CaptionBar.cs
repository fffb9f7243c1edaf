using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Controls;
using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// The docking manager: it fills the form's free area, keeps a zone along each side for the
	/// content windows, floats windows in forms of their own, and supplies the colours and font of
	/// the captions, whose kind follows its visual style.
	/// </summary>
	internal class CaptionBar : DockHost
	{
		private const int EdgeBand = 24;
		private VisualStyle style;
		private Font captionFont;
		private Color activeColor;
		private Color activeTextColor;
		private Color inactiveTextColor;
		private bool plainActiveCaption;
		private bool verticalCaptions;
		private bool allowDocking = true;
		private bool allowToggle = true;
		private ContentList contents = new ContentList();
		private AutoHideControl[] zones = new AutoHideControl[4];
		private ArrayList floating = new ArrayList();
		private EventHandler contentsChanged;

		public CaptionBar(VisualStyle style)
		{
			this.style = style;
			captionFont = SystemInformation.MenuFont;
			activeColor = SystemColors.ActiveCaption;
			activeTextColor = SystemColors.ActiveCaptionText;
			inactiveTextColor = SystemColors.ControlText;
			BackColor = SystemColors.Control;
			Dock = DockStyle.Fill;
			// Later controls dock first: top and bottom zones span the width, left and right sit between
			foreach (DockingMode mode in new DockingMode[] {DockingMode.DockLeft, DockingMode.DockRight, DockingMode.DockTop, DockingMode.DockBottom})
			{
				AutoHideControl zone = new AutoHideControl(this, mode);
				zones[(int)mode] = zone;
				Controls.Add(zone.Splitter);
				Controls.Add(zone.Border);
				Controls.Add(zone);
			}
		}

		/// <summary>
		/// Raised when a content is shown or hidden.
		/// </summary>
		public event EventHandler ContentsChanged
		{
			add { contentsChanged += value; }
			remove { contentsChanged -= value; }
		}

		#region Colours and fonts
		public Font CaptionFont
		{
			get { return captionFont; }
		}

		public Font TextFont
		{
			get { return captionFont; }
		}

		public Color ActiveColor
		{
			get { return activeColor; }
		}

		public Color CaptionActive
		{
			get { return activeColor; }
		}

		public bool DefaultActiveColor
		{
			get { return activeColor == SystemColors.ActiveCaption; }
		}

		public new bool DefaultBackColor
		{
			get { return BackColor == SystemColors.Control; }
		}

		public Color ActiveTextColor
		{
			get { return activeTextColor; }
		}

		public Color CaptionTextActive
		{
			get { return activeTextColor; }
		}

		public Color InactiveTextColor
		{
			get { return inactiveTextColor; }
		}

		public Color CaptionTextInactive
		{
			get { return inactiveTextColor; }
		}

		public bool PlainActiveCaption
		{
			get { return plainActiveCaption; }
		}

		public bool VerticalCaptions
		{
			get { return verticalCaptions; }
		}

		/// <summary>
		/// Whether windows may be moved by dragging their captions.
		/// </summary>
		public bool AllowDocking
		{
			get { return allowDocking; }
		}

		/// <summary>
		/// Whether a double click on a caption floats or docks its window.
		/// </summary>
		public bool AllowToggle
		{
			get { return allowToggle; }
		}
		#endregion

		public ContentList Contents
		{
			get { return contents; }
		}

		public Content Add(Control control, string title)
		{
			return contents.Add(new Content(control, title));
		}

		/// <summary>
		/// The caption of the manager's visual style.
		/// </summary>
		public CaptionButtonBase CreateCaption(EventHandler onClose, EventHandler onRestore, EventHandler onMaximize, ContextMenuHandler onContextMenu)
		{
			switch (style)
			{
				case VisualStyle.Office2003:
					return new OfficeCaption(this, onClose, onRestore, onMaximize, onContextMenu);
				case VisualStyle.Plain:
					return new PlainCaptionButton(this, onClose, onRestore, onMaximize, onContextMenu);
				default:
					return new CaptionBar2(this, onClose, onRestore, onMaximize, onContextMenu);
			}
		}

		/// <summary>
		/// Shows the contents as pages of the target window, or of a new window docked as the mode says.
		/// </summary>
		public void RenderContents(ContentList list, DockingMode mode, Window target)
		{
			ContentWindow window = target as ContentWindow;
			if (window == null)
			{
				window = new ContentWindow(this);
				if ((list.Count > 0) && (list[0].Block != null) && (list[0].Block.Restore != null))
					window.DisplaySize = list[0].Block.Restore.DisplaySize;
				if (mode == DockingMode.Floating)
					Float(window, new Rectangle(PointToScreen(new Point(Width / 3, Height / 3)), window.DisplaySize));
				else
					DockWindow(window, mode);
			}
			foreach (Content content in list)
			{
				content.Block = null;
				window.AddContent(content);
			}
			ActiveContent = window;
			OnContentsChanged();
		}

		public void ShowContent(Content content)
		{
			if (content.Visible)
				return;
			BlockBase block = content.Block;
			if (block == null)
				block = new ContentBlock(DockingMode.DockBottom, content);
			block.Render(this);
		}

		/// <summary>
		/// Hides the content, remembering where its window was so ShowContent puts it back there.
		/// </summary>
		public void HideContent(Content content)
		{
			ContentWindow window = content.ParentWindow;
			if (window == null)
				return;
			DockingMode mode = window.DockingModeProperty;
			content.Block = new ContentBlock(new Restore(window.DisplaySize), mode, content);
			RemovePage(window, FindPage(window, content));
			OnContentsChanged();
		}

		private static System.Windows.Forms.TabPage FindPage(DockContent window, Content content)
		{
			foreach (System.Windows.Forms.TabPage page in window.TabPages)
			{
				if (page.Tag == content)
					return page;
			}
			return null;
		}

		/// <summary>
		/// Takes the page out of the window, closing the window when that was its last page.
		/// </summary>
		private void RemovePage(DockContent window, System.Windows.Forms.TabPage page)
		{
			window.TabPages.Remove(page);
			if (window.TabPages.Count == 0)
			{
				Detach((Window)window);
				window.Dispose();
			}
			else
				window.EnsureSelection();
		}

		private void OnContentsChanged()
		{
			if (contentsChanged != null)
				contentsChanged(this, EventArgs.Empty);
		}

		#region Docking and floating
		/// <summary>
		/// The side whose edge band of the manager holds the screen point; Floating elsewhere.
		/// </summary>
		public DockingMode SideAt(Point screen)
		{
			Rectangle area = RectangleToScreen(ClientRectangle);
			if (!area.Contains(screen))
				return DockingMode.Floating;
			if (screen.X < area.Left + EdgeBand)
				return DockingMode.DockLeft;
			if (screen.X >= area.Right - EdgeBand)
				return DockingMode.DockRight;
			if (screen.Y < area.Top + EdgeBand)
				return DockingMode.DockTop;
			if (screen.Y >= area.Bottom - EdgeBand)
				return DockingMode.DockBottom;
			return DockingMode.Floating;
		}

		/// <summary>
		/// The screen area a window of the size would take docked at the side.
		/// </summary>
		public Rectangle SideBounds(DockingMode side, Size size)
		{
			Rectangle area = RectangleToScreen(ClientRectangle);
			switch (side)
			{
				case DockingMode.DockLeft: return new Rectangle(area.X, area.Y, size.Width, area.Height);
				case DockingMode.DockRight: return new Rectangle(area.Right - size.Width, area.Y, size.Width, area.Height);
				case DockingMode.DockTop: return new Rectangle(area.X, area.Y, area.Width, size.Height);
				default: return new Rectangle(area.X, area.Bottom - size.Height, area.Width, size.Height);
			}
		}

		public AutoHideControl Zone(DockingMode side)
		{
			return zones[(int)side];
		}

		public void DockWindow(ContentWindow window, DockingMode side)
		{
			DockWindow(window, side, null);
		}

		/// <summary>
		/// Docks the window at the side, at the place in its zone the restore information gives.
		/// </summary>
		public void DockWindow(ContentWindow window, DockingMode side, Restore restore)
		{
			Detach(window);
			AutoHideControl zone = zones[(int)side];
			if (zone.Windows.Count == 0)
			{
				if ((side == DockingMode.DockLeft) || (side == DockingMode.DockRight))
					zone.Width = window.DisplaySize.Width;
				else
					zone.Height = window.DisplaySize.Height;
			}
			if ((restore != null) && (restore.Position >= 0) && (restore.Position <= zone.Windows.Count))
				zone.Windows.Insert(restore.Position, window);
			else
				zone.Windows.Add(window);
		}

		/// <summary>
		/// Moves the window into a floating form with the given screen bounds.
		/// </summary>
		public void Float(ContentWindow window, Rectangle bounds)
		{
			Form form = window.Parent as Form;
			if (form == null)
			{
				if (window.ParentContainer != null)
					window.DockedRestore = window.ParentContainer.GetWindowRestore(window, null, null);
				Detach(window);
				form = new Form();
				form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
				form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.Manual;
				form.Owner = FindForm();
				form.FormClosing += new FormClosingEventHandler(OnFloatingClosing);
				window.Dock = DockStyle.Fill;
				floating.Add(window);
				window.DockingModeProperty = DockingMode.Floating;
				form.Text = window.Caption.Text;
			}
			form.Bounds = bounds;
			form.Show();
			// Added once the form shows, so that Mono lays out a list view's header
			if (window.Parent != form)
				form.Controls.Add(window);
		}

		/// <summary>
		/// Floats a docked window where it is, or docks a floating one back to its last side.
		/// </summary>
		public void ToggleFloating()
		{
			ContentWindow window = ActiveContent as ContentWindow;
			if ((window == null) || window.IsDisposed)
				return;
			if (window.DockingModeProperty == DockingMode.Floating)
				DockWindow(window, window.DockedMode, window.DockedRestore);
			else
				Float(window, window.RectangleToScreen(window.ClientRectangle));
		}

		/// <summary>
		/// Takes the window out of its zone or floating form.
		/// </summary>
		private void Detach(Window window)
		{
			if (window.ParentContainer != null)
				window.ParentContainer.Windows.Remove(window);
			else if (floating.Contains(window))
			{
				Form form = (Form)window.Parent;
				floating.Remove(window);
				form.Controls.Remove(window);
				form.FormClosing -= new FormClosingEventHandler(OnFloatingClosing);
				form.Close();
				form.Dispose();
			}
		}

		/// <summary>
		/// Closing a floating form hides its contents.
		/// </summary>
		private void OnFloatingClosing(object sender, FormClosingEventArgs e)
		{
			Form form = (Form)sender;
			e.Cancel = true;
			foreach (Content content in ((ContentWindow)form.Controls[0]).Contents)
				HideContent(content);
		}

		protected override ArrayList AllContents()
		{
			ArrayList list = base.AllContents();
			list.AddRange(floating);
			return list;
		}
		#endregion

		#region Tab drops
		public override void Merge(DockContent source, DockContent target)
		{
			System.Windows.Forms.TabPage page = source.SelectedPage;
			if ((page == null) || (source == target))
				return;
			RemovePage(source, page);
			((ContentWindow)target).AddContent((Content)page.Tag);
			ActiveContent = target;
		}

		public override void Insert(DockContent source, DockContent target, bool horizontal, bool before)
		{
			Window beside = (Window)target;
			if (beside.ParentContainer == null)
			{
				Merge(source, target);
				return;
			}
			ContentWindow window = TakePage(source);
			if (window == null)
				return;
			WindowCollection windows = beside.ParentContainer.Windows;
			windows.Insert(windows.IndexOf(beside) + (before ? 0 : 1), window);
		}

		public override void DockOuter(DockContent source, bool horizontal, bool before)
		{
			ContentWindow window = TakePage(source);
			if (window == null)
				return;
			if (horizontal)
				DockWindow(window, before ? DockingMode.DockLeft : DockingMode.DockRight);
			else
				DockWindow(window, before ? DockingMode.DockTop : DockingMode.DockBottom);
		}

		/// <summary>
		/// Moves the source's selected page into a new window that is not placed yet.
		/// </summary>
		private ContentWindow TakePage(DockContent source)
		{
			System.Windows.Forms.TabPage page = source.SelectedPage;
			if (page == null)
				return null;
			ContentWindow window = new ContentWindow(this);
			window.DisplaySize = ((Window)source).DisplaySize;
			RemovePage(source, page);
			window.AddContent((Content)page.Tag);
			ActiveContent = window;
			return window;
		}
		#endregion
	}
}
