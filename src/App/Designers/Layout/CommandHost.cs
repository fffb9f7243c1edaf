using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Designers.Layout
{
	/// <summary>
	/// A menu item: a command on the menu bar or in a drop-down, with its own sub-items.
	/// Text "-" makes it a separator.
	/// </summary>
	[ToolboxItem(false)]
	internal class CommandHost : Component
	{
		public enum Property
		{
			Text,
			Enabled,
			Visible,
			Shortcut,
			Checked,
			Image
		}

		public delegate void MenuItemPropertyChangedHandler(CommandHost item, Property prop);

		private string text = string.Empty;
		private bool enabled = true;
		private bool visible = true;
		private bool isChecked;
		private bool checkable;
		private Shortcut shortcut = Shortcut.None;
		private Image image;
		private MenuItemCollection2 items = new MenuItemCollection2();

		public event MenuItemPropertyChangedHandler PropertyChanged;
		public event EventHandler Click;
		public event EventHandler Update;
		public event EventHandler PopupStart;
		public event EventHandler PopupEnd;

		public CommandHost()
		{
		}

		public CommandHost(string text)
		{
			this.text = text;
		}

		public CommandHost(string text, EventHandler click) : this(text)
		{
			Click += click;
		}

		public CommandHost(string text, EventHandler click, Shortcut shortcut) : this(text, click)
		{
			this.shortcut = shortcut;
		}

		public string Text
		{
			get { return text; }
			set { if (text != value) { text = value; OnPropertyChanged(Property.Text); } }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { if (enabled != value) { enabled = value; OnPropertyChanged(Property.Enabled); } }
		}

		public bool Visible
		{
			get { return visible; }
			set { if (visible != value) { visible = value; OnPropertyChanged(Property.Visible); } }
		}

		public bool Checked
		{
			get { return isChecked; }
			set { checkable = true; if (isChecked != value) { isChecked = value; OnPropertyChanged(Property.Checked); } }
		}

		/// <summary>
		/// An item given a check state shows a check mark; the preferences keep which are checked.
		/// </summary>
		public bool IsCheckable
		{
			get { return checkable; }
		}

		public bool IsChecked
		{
			get { return isChecked; }
		}

		/// <summary>
		/// A menu of its own items, as the preferences keep the menu bar's groups: by their text,
		/// their open drop-down and whether they can be opened.
		/// </summary>
		public bool IsGroup
		{
			get { return items.Count > 0; }
		}

		public bool IsExpanded
		{
			get { return items.Expanded; }
		}

		public object Key
		{
			get { return text; }
		}

		public bool? State
		{
			get { return enabled; }
		}

		public Shortcut Shortcut
		{
			get { return shortcut; }
			set { if (shortcut != value) { shortcut = value; OnPropertyChanged(Property.Shortcut); } }
		}

		public Image Image
		{
			get { return image; }
			set { if (image != value) { image = value; OnPropertyChanged(Property.Image); } }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public MenuItemCollection2 Items
		{
			get { return items; }
		}

		public virtual void OnClick(MenuClickEventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}

		/// <summary>
		/// Raised before the item's Enabled and Shortcut are read, so a handler can refresh them.
		/// </summary>
		public virtual void OnUpdate(EventArgs e)
		{
			if (Update != null)
				Update(this, e);
		}

		public virtual void OnPopupStart()
		{
			if (PopupStart != null)
				PopupStart(this, EventArgs.Empty);
		}

		public virtual void OnPopupEnd()
		{
			if (PopupEnd != null)
				PopupEnd(this, EventArgs.Empty);
		}

		protected void OnPropertyChanged(Property prop)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, prop);
		}
	}
}
