using System.Drawing;
using System.Windows.Forms;
using App.Ui.Controls;
using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// A pane the docking manager places in a zone or a floating form.
	/// </summary>
	internal class Window : DockContent
	{
		private CaptionBar manager;
		private Size displaySize = new Size(200, 160);
		private DockingMode dockingMode = DockingMode.Floating;
		private DockContainer parentContainer;
		private bool allowDocking = true;

		public Window(CaptionBar manager) : base(manager)
		{
			this.manager = manager;
		}

		public CaptionBar Manager
		{
			get { return manager; }
		}

		/// <summary>
		/// The size the window asks for where it is docked or floats.
		/// </summary>
		public Size DisplaySize
		{
			get { return displaySize; }
			set { displaySize = value; }
		}

		public virtual DockingMode DockingModeProperty
		{
			get { return dockingMode; }
			set { dockingMode = value; }
		}

		public virtual DockContainer ParentContainer
		{
			get { return parentContainer; }
			set { parentContainer = value; }
		}

		/// <summary>
		/// Whether the window may be moved to another place by dragging its caption.
		/// </summary>
		public bool AllowDocking
		{
			get { return allowDocking; }
		}

		public virtual void SetPropertyValue(PropertyKind property, object value)
		{
		}

		/// <summary>
		/// A caption button got the focus: it passes on to the window's selected page.
		/// </summary>
		public virtual void OnCaptionFocused(Control caption)
		{
			if (SelectedPage != null)
				SelectedPage.Focus();
		}
	}
}
