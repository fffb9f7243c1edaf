using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// A window's caption: the manager it takes its colours from, the window it heads and the zone
	/// that window sits in. The manager calls the virtuals below when these change.
	/// </summary>
	internal abstract class CaptionItemBase : Control
	{
		private CaptionBar manager;
		private Window parentWindow;
		private DockContainer target;

		public CaptionItemBase(CaptionBar manager)
		{
			this.manager = manager;
		}

		public CaptionBar Manager
		{
			get { return manager; }
		}

		public CaptionBar CaptionTheme
		{
			get { return manager; }
		}

		public Window ParentWindow
		{
			get { return parentWindow; }
			set { parentWindow = value; }
		}

		public virtual DockContainer Target
		{
			get { return target; }
			set { target = value; }
		}

		public virtual void SetPropertyValue(PropertyKind property, object value)
		{
		}

		public virtual void OnActivate()
		{
		}

		public virtual void OnDeactivate()
		{
		}

		public virtual void SetTitle(string title)
		{
			Text = title;
		}

		public virtual void SetDockingMode(DockingMode mode)
		{
		}

		public virtual void ShrinkWindow(Window window)
		{
		}

		public virtual void GrowWindow(Window window)
		{
		}

		public abstract void SetMaximized(bool maximized);

		public abstract void SetCloseEnabled(bool enabled);

		public abstract void SetRestoreEnabled(bool enabled);

		public abstract void SetVisible(bool visible);
	}
}
