using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// A window that shows contents as tab pages under a caption with close, restore and pin buttons.
	/// </summary>
	internal class ContentWindow : Window
	{
		private CaptionButtonBase caption;
		private DockingMode dockedMode = DockingMode.DockBottom;
		private Restore dockedRestore;

		public ContentWindow(CaptionBar manager) : base(manager)
		{
			caption = manager.CreateCaption(new EventHandler(OnCaptionClose), new EventHandler(OnCaptionRestore), new EventHandler(OnCaptionMaximize), null);
			caption.ParentWindow = this;
			Controls.Add(caption);
		}

		public CaptionButtonBase Caption
		{
			get { return caption; }
		}

		/// <summary>
		/// The contents of the tab pages, in tab order.
		/// </summary>
		public ContentList Contents
		{
			get
			{
				ContentList contents = new ContentList();
				foreach (System.Windows.Forms.TabPage page in TabPages)
				{
					if (page.Tag is Content)
						contents.Add((Content)page.Tag);
				}
				return contents;
			}
		}

		/// <summary>
		/// The side the window was last docked to; a floating window docks back there.
		/// </summary>
		public DockingMode DockedMode
		{
			get { return dockedMode; }
		}

		/// <summary>
		/// Where the window stood in its zone before it floated; docking back puts it there.
		/// </summary>
		public Restore DockedRestore
		{
			get { return dockedRestore; }
			set { dockedRestore = value; }
		}

		public void AddContent(Content content)
		{
			App.Ui.Controls.TabPage page = new App.Ui.Controls.TabPage(content.Title);
			page.Tag = content;
			content.Control.Dock = DockStyle.Fill;
			TabPages.Add(page);
			SelectedPage = page;
			// Added once its page shows, so that Mono lays out a list view's header
			page.Controls.Add(content.Control);
			EnsureSelection();
		}

		public override DockingMode DockingModeProperty
		{
			set
			{
				base.DockingModeProperty = value;
				if (value != DockingMode.Floating)
					dockedMode = value;
				caption.SetDockingMode(value);
			}
		}

		public override DockContainer ParentContainer
		{
			set
			{
				base.ParentContainer = value;
				caption.Target = value;
			}
		}

		public override void SetPropertyValue(PropertyKind property, object value)
		{
			caption.SetPropertyValue(property, value);
		}

		protected override void OnPagesChanged()
		{
			Content content = (SelectedPage != null) ? SelectedPage.Tag as Content : null;
			caption.SetTitle(content != null ? content.Title : string.Empty);
			if (Parent is Form)
				Parent.Text = caption.Text;
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			caption.OnActivate();
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			caption.OnDeactivate();
		}

		private void OnCaptionClose(object sender, EventArgs e)
		{
			foreach (Content content in Contents)
				Manager.HideContent(content);
		}

		/// <summary>
		/// A double click on the caption is about to toggle the docking of the manager's active window.
		/// </summary>
		private void OnCaptionRestore(object sender, EventArgs e)
		{
			Manager.ActiveContent = this;
		}

		private void OnCaptionMaximize(object sender, EventArgs e)
		{
			AutoHideControl zone = ParentContainer as AutoHideControl;
			if (zone != null)
				zone.ToggleMaximized(this);
		}
	}
}
