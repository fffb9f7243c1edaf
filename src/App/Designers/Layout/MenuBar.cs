using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;
using Microsoft.Win32;
using App.Ui.Rendering;
using App.Ui.Controls;
using App.Ui.Win32;

namespace App.Designers.Layout
{
	/// <summary>Displays a set of menu command as buttons.</summary>
	[DefaultProperty("MenuCommands")]
	[Designer(typeof(ComponentHostDesigner))]
	[ToolboxBitmap(typeof(MenuBar))]
	[DefaultEvent("Selected")]
	internal class MenuBar : ContainerControl, IMessageFilter
	{
#region Constants

		// Windows messages handled by the control
		private const int			WM_USER					= 0x0400;
		private const int			WM_NCLBUTTONDOWN		= 0x00A1;
		private const int			WM_NCRBUTTONDOWN		= 0x00A4;
		private const int			WM_NCMBUTTONDOWN		= 0x00A7;
		private const int			WM_LBUTTONDOWN			= 0x0201;
		private const int			WM_RBUTTONDOWN			= 0x0204;
		private const int			WM_MBUTTONDOWN			= 0x0207;
		private const int			WM_XBUTTONDOWN			= 0x020B;
		private const int			WM_KEYDOWN				= 0x0100;
		private const int			WM_KEYUP				= 0x0101;
		private const int			WM_SYSKEYDOWN			= 0x0104;
		private const int			WM_SYSKEYUP				= 0x0105;
		private const int			WM_GETDLGCODE			= 0x0087;
		private const int			WM_MDISETMENU			= 0x0230;
		private const int			WM_MDIREFRESHMENU		= 0x0234;
		private const int			DLGC_WANTALLKEYS		= 0x0004;
		private const uint			TME_LEAVE				= 0x00000002;

		/// <summary>Message used to notify control that drop-down needed. Not WM_USER + 1, which Mono
		/// sends as its mouse-enter message: each entry of the pointer would open another drop-down.</summary>
		private readonly int _dropDownMessage = WM_USER + 2;
		private bool _menuMessagePending;

		private const int			_lengthGap				= 3;
		private const int			_shadowGap				= 1;
		private const int			_leftBorder				= 2;
		private const int			_rightBorder			= 4;
		private const int			_itemGap				= 4;
		// Separator width
		private const int			_separatorWidth			= 15;
		private const int			_boxExpandSides			= 2;
		// Where the buttons are in the images
		private const int			_minimizeImage			= 0;
		private const int			_restoreImage			= 1;
		private const int			_closeImage				= 2;
		private const int			_chevronImage			= 3;
		private const int			_chevronLength			= 16;
		// Width of the overflow chevron
		private const int			_chevronWidth			= 12;
		// Alpha used when fading the shadow
		private const int			_shadowAlpha			= 48;
		// How many pixels before edge of control before pendant buttons drawn
		private const int			_pendantGap				= 3;
#endregion

#region Instance variables

		// Array of layouts for each menu command
		private ArrayList _itemLayouts;
		// Size of single menu element
		private int _rowBreadth;
		private int _rowHeight;
		// Currently index into array of layouts pointing to entry with focus
		private int _trackItem						= -1;
		private int _breadthGap;
		// How long to animate each popup
		private int _animateTime;
		private IntPtr _oldFocus					= IntPtr.Zero;
		private Pen _controlLPen					= null;
		private bool _ignoreMouseDown				= true;
		// Currently entered into menu selection mode
		private bool _selected						= false;
		// Items are placed onto multiple rows
		private bool _multiLine						= false;
		// Is the mouse currently being tracked
		private bool _mouseOver						= false;
		// Currently running the modal menu loop
		private bool _manualFocus					= false;
		private bool _dropped						= false;
		// Should the menu use the system menu font
		private bool _defaultFont					= true;
		// Do we have the default back color
		private bool _defaultBackColor				= false;
		// Do we have default text colors
		private bool _defaultTextColor				= false;
		private bool _defaultHighlightBackColor		= false;
		private bool _defaultHighlightTextColor		= false;
		private bool _defaultSelectedBackColor		= false;
		private bool _defaultSelectedTextColor		= false;
		private bool _defaultPlainSelectedTextColor	= false;
		private bool _plainAsBlock					= false;
		private bool _dismissTransfer				= false;
		private bool _ignoreMouseMove				= false;
		private bool _autoOpenSubmenus				= true;
		private bool _popupShowIcons				= true;
		private bool _closeSubmenusOnExit			= true;
		private bool _popupShadows					= true;
		private bool _exitLoop						= false;
		// Opaque select
		private bool _gradientEnabled				= true;
		// Should the pendants be shown or not
		private bool _allowPendantButtons			= true;
		// Do we have the standard Office2003 background
		private bool _gradientBackground			= true;
		// Should Alt+ keyboard shortcuts be supported?
		private bool _altKeyBlocked					= false;
		// Is the display running with a low color depth
		private bool _lowColorDepth;
		// Style of menu bar
		private VisualStyle _style					= VisualStyle.Office2003;
		// Orientation of the control
		private BarOrientation _orientation			= BarOrientation.Horizontal;
		// How the popups should be animated
		private AnimationStyle _animateStyle;
		private AnimationType _animateType;
		// Cached info about active MDI child
		private Form _activeChild					= null;

		private Color _menuTextColor;
		private Color _highlightColor;
		private Color _highlightTextColor;
		private Color _highlightColorDark;
		private Color _highlightColorLight;
		private Color _controlColor;
		private Color _controlColorDark;
		private Color _textColor;
		private Color _captionTextColor;
		private Form _mdiHostForm					= null;
		private PopupMenu _popupMenu				= null;
		private SolidBrush _controlLBrush			= null;
		private ColorScheme _colorScheme;
		private ImageButton _minimizeButton			= null;
		private ImageButton _restoreButton			= null;
		private ImageButton _closeButton			= null;
		private MenuItemCollection2 _items			= new MenuItemCollection2();
		private MdiClientHook _mdiClientHook		= null;
		private CommandHost _chevronStartItem		= null;
		private MenuClickEventArgs.ClickSource _clickSource;
#endregion

#region Events
		public event MenuEventHandler Selected;
		public event MenuEventHandler Deselected;
		public event CancelEventHandler MdiMinimizing;
		public event CancelEventHandler MdiRestoring;
		public event CancelEventHandler MdiClosing;
#endregion

#region Statics

		// Images for the pendant buttons and chevron
		private static ImageList _images =
			CursorLoader.LoadBitmapStrip(typeof(MenuBar), "Crownwood.DotNetMagic.Resources.ImagesMenuControl.bmp", new Size(16, 16), new Point(0, 0));

		// Can layered windows be used for alpha blending?
		private static bool _supportsLayered = OSFeature.Feature.GetVersionPresent(OSFeature.LayeredWindows) != null;

#endregion

#region Construction

		static MenuBar()
		{
			// Check that we can actually use layered windows and can alpha blend the pendants
			if (_supportsLayered)
			{
				try
				{
					// Is there a setting to disable layered windows
					RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Crownwood\\DotNetMagic");
					if (key != null)
					{
						object _value = key.GetValue("AllowLayered", true);
						// If the value cannot be parsed, bool.Parse throws. The empty catch then
						// leaves the earlier result unchanged.
						_supportsLayered = bool.Parse(_value.ToString());
					}
				}
				catch {} // Ignore any problems reading Registry entry
			}
		}

		/// <summary>Initialize a new instance of the MenuBar class.</summary>
		public MenuBar()
		{
			// At 8-bit color depth, tints and gradients are replaced by solid system colors
			// throughout.
			_lowColorDepth = (ColorUtil.ColorDepth() == 8);

			Dock = DockStyle.Top;
			Cursor = System.Windows.Forms.Cursors.Arrow;

			// Colors used for drawing the Office2003 style
			_colorScheme = new ColorScheme();
			_colorScheme.Style = _style;

			// Default the animation time
			_animateTime = 100;

			// Default animation settings
			_animateType = AnimationType.System;
			_animateStyle = AnimationStyle.System;

			SetStyle(ControlStyles.UserPaint |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);

			// Hook into the menu collection
			_items.Cleared += new CollectionResetHandler(OnItemsReset);
			_items.Inserted += new ItemChangedHandler(OnItemAdded);
			_items.Removed += new ItemChangedHandler(OnItemRemoved);

			// Listen to when user changed some preferences
			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);

			// Set initial colors from system settings
			ResetDefaultColors();

			// Define from the system settings
			ApplyMenuFont(SystemInformation.MenuFont);

			TabStop = false;

			// To ensure the controlbar shows
			Height = _rowHeight;

			// To correctly handle short cuts
			Application.AddMessageFilter(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The filter and the static SystemEvents handler would otherwise keep this control
				// alive after disposal.
				Application.RemoveMessageFilter(this);

				SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
				_colorScheme.Dispose();
			}
			base.Dispose(disposing);
		}
#endregion

#region Public Properties
		/// <summary>Get the menu items to display.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("Crownwood.DotNetMagic.Menus.MenuCollectionEditor", typeof(UITypeEditor))]
		[Category("Behaviour")]
		public MenuItemCollection2 Items
		{ 
			get {return _items;} 
		}

		/// <summary>Gets or sets the style of the menu control.</summary>
		[Category("Appearance")]
		public VisualStyle Style
		{
			get { return _style; }

			set 
			{ 
				if (_style != value)
				{
					_style = value; 
					_colorScheme.Style = value;

					LayoutItems();
					Invalidate();
				}
			}
		}

		/// <summary>Selects if the highlight should be drawn with a gradient.</summary>
		[Category("Appearance")]
		public bool GradientEnabled
		{
			get { return _gradientEnabled; }
			set { _gradientEnabled = value; }
		}

		public override Font Font 
		{
			get { return base.Font; }

			set 
			{ 
				if (base.Font != value)
				{
					// Choosing the system menu font again switches back to following system
					// preference changes.
					if (value == SystemInformation.MenuFont)
						_defaultFont = true;
					else
						_defaultFont = false;

					// Calculate the new size
					ApplyMenuFont(value);

					LayoutItems();
					Invalidate();
				}
			}
		}

		public override Color BackColor 
		{
			get { return base.BackColor; }

			set 
			{
				if (value != base.BackColor)
				{
					if (value == SystemColors.Control)
						_defaultBackColor = true;
					else
						_defaultBackColor = false;
					
					base.BackColor = value;

					LayoutItems();
					Invalidate();
				}
			}														 
		}
		
		private bool ShouldSerializeBackColor() { return (BackColor != SystemColors.Control); }

		[Category("Appearance")]
		public Color MenuTextColor 
		{
			get { return _menuTextColor; }

			set 
			{ 
				if (value != _menuTextColor) 
				{
					_menuTextColor = value;

					if (value == SystemColors.MenuText)
						_defaultTextColor = true;
					else
						_defaultTextColor = false;
					
					LayoutItems();
					Invalidate();
				}
			}
		}
		
		private bool ShouldSerializeMenuTextColor() { return (_menuTextColor != SystemColors.MenuText); }

		[Category("Appearance")]
		public Color HighlightColor
		{
			get { return _highlightColor; }
	
			set 
			{ 
				if (value != _highlightColor)
				{
					if (value == SystemColors.Highlight)
						_defaultHighlightBackColor = true;
					else
						_defaultHighlightBackColor = false;

					ApplyHighlightColor(value);

					LayoutItems();
					Invalidate();
				}
			}
		}
		
		private bool ShouldSerializeHighlightColor() { return (_highlightColor != SystemColors.Highlight); }

		[Category("Appearance")]
		public Color HighlightTextColor 
		{
			get { return _highlightTextColor; }

			set 
			{ 
				if (value != _highlightTextColor)
				{
					_highlightTextColor = value;

					if (value == SystemColors.MenuText)
						_defaultHighlightTextColor = true;
					else
						_defaultHighlightTextColor = false;

					LayoutItems();
					Invalidate();
				}
			}
		}
		
		private bool ShouldSerializeHighlightTextColor() { return (_highlightTextColor != SystemColors.HighlightText); }

		[Category("Appearance")]
		public Color ControlColor 
		{ 
			get { return _controlColor; } 

			set 
			{ 
				if (value != _controlColor)
				{
					if (value == SystemColors.Control)
						_defaultSelectedBackColor = true;
					else
						_defaultSelectedBackColor = false;

					ApplyControlColor(value);

					LayoutItems();
					Invalidate();
				}
			}
		}
		
		private bool ShouldSerializeControlColor() { return (_controlColor != SystemColors.Control); }

		[Category("Appearance")]
		public Color TextColor 
		{
			get { return _textColor; }

			set 
			{ 
				if (value != _textColor)
				{
					_textColor = value;

					if (value == SystemColors.MenuText)
						_defaultSelectedTextColor = true;
					else
						_defaultSelectedTextColor = false;

					LayoutItems();
					Invalidate();
				}
			}
		}
		
		private bool ShouldSerializeTextColor() { return (_textColor != SystemColors.MenuText); }
		
		[Category("Appearance")]
		public Color CaptionTextColor 
		{ 
			get { return _captionTextColor; } 

			set 
			{ 
				if (value != _captionTextColor)
				{
					_captionTextColor = value;

					if (value == SystemColors.ActiveCaptionText)
						_defaultPlainSelectedTextColor = true;
					else
						_defaultPlainSelectedTextColor = false;
					
					LayoutItems();
					Invalidate();
				}
			}
		}
		
		private bool ShouldSerializeCaptionTextColor() { return (_captionTextColor != SystemColors.ActiveCaptionText); }

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool FlatMode
		{
			get { return _plainAsBlock; }

			set 
			{ 
				if (_plainAsBlock != value)
				{
					_plainAsBlock = value; 
					LayoutItems();
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool MultiRow
		{
			get { return _multiLine; }

			set
			{
				if (_multiLine != value)
				{
					_multiLine = value; 
					LayoutItems();
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		public BarOrientation Orientation 
		{
			get { return _orientation; }

			set 
			{ 
				if (_orientation != value)
				{
					_orientation = value; 

					LayoutItems();
					Invalidate();
				}
			}
		}

		[Category("Behaviour")]
		[DefaultValue(true)]
		public bool PopupShowIcons
		{
			get { return _popupShowIcons; }
			set { _popupShowIcons = value; }
		}

		[Category("Behaviour")]
		[DefaultValue(true)]
		public bool AutoOpenSubmenus
		{
			get { return _autoOpenSubmenus; }
			set { _autoOpenSubmenus = value; }
		}

		[Category("Behaviour")]
		[DefaultValue(true)]
		public bool CloseSubmenusOnExit
		{
			get { return _closeSubmenusOnExit; }
			set { _closeSubmenusOnExit = value; }
		}

		[Category("Behaviour")]
		[DefaultValue(true)]
		public bool PopupShadows
		{
			get { return _popupShadows; }
			set { _popupShadows = value; }
		}

		/// <summary>Display the Office2003 style gradiant background.</summary>
		[Category("Appearance")]
		[Description("Should the background be drawn with a gradient when using Office2003 style.")]
		[DefaultValue(true)]
		public bool GradientBackground
		{
			get { return _gradientBackground; }

			set 
			{ 
				if (_gradientBackground != value)
				{
					_gradientBackground = value;

					// Change drawing of background
					Invalidate();
				}
			}
		}

		/// <summary>Return the property back to its default value.</summary>
		public void ResetGradientBackground()
		{
			GradientBackground = true;
		}

		public override DockStyle Dock
		{
			get { return base.Dock; }

			set
			{
				base.Dock = value;

				// Remember the orientation we are using
				switch(value)
				{
					case DockStyle.None:
						_orientation = BarOrientation.Horizontal;
						break;
					case DockStyle.Top:
					case DockStyle.Bottom:
						Height = 0;
						_orientation = BarOrientation.Horizontal;
						break;
					case DockStyle.Left:
					case DockStyle.Right:
						Width = 0;
						_orientation = BarOrientation.Vertical;
						break;
				}

				LayoutItems();
				Invalidate();
			}
		}

		[DefaultValue(typeof(AnimationType), "System")]
		[Category("Animate")]
		public AnimationType AnimateType 
		{ 
			get { return _animateType; } 
			set { _animateType = value; }
		}

		[Category("AnimateTime")]
		public int AnimateTime
		{
			get { return _animateTime; }
			set { _animateTime = value; }
		}

		[Category("AnimateStyle")]
		public AnimationStyle AnimateStyle 
		{ 
			get { return _animateStyle; }
			set { _animateStyle = value; }
		}

		[Category("Behaviour")]
		[DefaultValue(null)]
		public Form MdiHostForm
		{
			get { return _mdiHostForm; }
			
			set 
			{ 
				if (_mdiHostForm != value)
				{
					// Remove any existing handler
					if (_mdiHostForm != null)
					{
						// The old hook and buttons must be released before the host changes,
						// because CreateMdiButtons would otherwise overwrite the existing button
						// fields.
						_mdiClientHook.ReleaseHandle();
						_mdiClientHook = null;

						_mdiHostForm.MdiChildActivate -= new EventHandler(OnMdiChildActivate);
						RemoveMdiButtons();
					}

					_mdiHostForm = value;

					// Add new handlers
					if (_mdiHostForm != null)
					{
						CreateMdiButtons();

						// Attach to the MdiClient window
						foreach(Control _c in _mdiHostForm.Controls)
						{
							MdiClient _mdi = _c as MdiClient;
							if (_mdi != null)
							{
								_mdiClientHook = new MdiClientHook();
								// Subclassing the MDI client allows its menu-merge messages to be
								// suppressed.
								_mdiClientHook.AssignHandle(_mdi.Handle);
							}
						}

						_mdiHostForm.MdiChildActivate += new EventHandler(OnMdiChildActivate);
					}
				}
			}
		}

		[Description("Should pendant buttons but allowed.")]
		[Category("Behvior")]
		[DefaultValue(true)]
		public bool AllowPendantButtons
		{
			get { return _allowPendantButtons; }
			set { _allowPendantButtons = value; }
		}

		public void EnablePendantButtons()
		{
			AllowPendantButtons = true;
		}
#endregion

#region Public Methods
		protected void ResetDefaultColors()
		{
			_defaultTextColor = true;
			_defaultHighlightTextColor = true;
			_defaultSelectedTextColor = true;
			_defaultPlainSelectedTextColor = true;

			_menuTextColor = SystemColors.MenuText;
			_highlightTextColor = SystemColors.MenuText;
			_textColor = SystemColors.MenuText;
			_captionTextColor = SystemColors.ActiveCaptionText;

			_defaultBackColor = true;
			_defaultHighlightBackColor = true;
			_defaultSelectedBackColor = true;

			// Control
			base.BackColor = SystemColors.Control;
			
			// SelectedBackColor
			ApplyHighlightColor(SystemColors.Highlight);
			
			// GroupBackColor
			ApplyControlColor(SystemColors.Control);
		}

		public void ApplySystemColors()
		{
			BackColor = SystemColors.Control;
			MenuTextColor = SystemColors.MenuText;
			HighlightColor = SystemColors.Highlight;
			HighlightTextColor = SystemColors.MenuText;
			ControlColor = SystemColors.Control;
			TextColor = SystemColors.MenuText;
		}

		public bool AltKeyBlocked
		{
			get { return _altKeyBlocked; }
			set { _altKeyBlocked = value; }
		}

		public virtual void OnItemSelected(CommandHost item)
		{
			if (Selected != null) 
				Selected(item);
		}

		public virtual void OnItemDeselected(CommandHost item)
		{
			if (Deselected != null) 
				Deselected(item);
		}
#endregion

#region Implementation
		protected void ApplyMenuFont(Font font)
		{
			base.Font = font;

			// For example, a font height of 13 gives a gap of 13 / 3 + 1 = 5 and a row size of 13
			// + 10 + 1 = 24.
			_breadthGap = (Font.Height / 3) + 1;
			_rowBreadth = _rowHeight = (Font.Height + _breadthGap * 2) + 1;
		}

		protected void ApplyControlColor(Color color)
		{ 
			// If we should use the standard color?
			if (_defaultSelectedBackColor & _lowColorDepth)
			{
				_controlColor = color; 
				_controlColorDark = SystemColors.ControlDark; 
				_controlLPen = new Pen(color); 
				_controlLBrush = new SolidBrush(color); 
			}
			else
			{
				// The control color is blended toward white for the pressed item's fill and the
				// line under it.
				Color _faded = ColorUtil.BlendColors(color, Color.White, 200);
				_controlColor = color; 
				_controlColorDark = ControlPaint.Dark(color); 
				_controlLPen = new Pen(_faded); 
				_controlLBrush = new SolidBrush(_faded); 
			}
		}

		protected void ApplyHighlightColor(Color color)
		{ 
			_highlightColor = color; 

			// If we should use the standard color?
			if (_defaultHighlightBackColor)
			{
				_highlightColorDark = SystemColors.Highlight; 

				// Choose a highlight color that is not going to block out the text!
				if (_lowColorDepth)
					_highlightColorLight = SystemColors.Window;
				else
					_highlightColorLight = ColorUtil.BlendColors(SystemColors.Highlight, Color.White, 70);
			}
			else
			{
				_highlightColorDark = ControlPaint.Dark(color);			
				_highlightColorLight = color; 
			}
		}

		protected void OnItemsReset()
		{
			// Defeat the secondmouse down logic
			ResetSelectionState();
			ClearSelection();

			LayoutItems();
			Invalidate();
		}

		protected void OnItemAdded(int index, object value)
		{
			CommandHost _mi = value as CommandHost;
			_mi.PropertyChanged += new CommandHost.MenuItemPropertyChangedHandler(OnItemPropertyChanged);

			// Defeat the secondmouse down logic
			ResetSelectionState();
			ClearSelection();

			LayoutItems();
			Invalidate();
		}
		
		protected void OnItemRemoved(int index, object value)
		{
			// Defeat the secondmouse down logic
			ResetSelectionState();
			ClearSelection();

			LayoutItems();
			Invalidate();
		}
		
		protected void OnItemPropertyChanged(CommandHost item, CommandHost.Property prop)
		{
			LayoutItems();
			Invalidate();
		}

		protected void OnMdiChildActivate(object sender, EventArgs e)
		{
			// Release existing handler
			if (_activeChild != null)
				_activeChild.SizeChanged -= new EventHandler(OnMdiChildSizeChanged);

			// Hook into active child
			_activeChild = _mdiHostForm.ActiveMdiChild;
			if (_activeChild != null)
				_activeChild.SizeChanged += new EventHandler(OnMdiChildSizeChanged);

			LayoutItems();
			Invalidate();
		}

		protected void OnMdiChildSizeChanged(object sender, EventArgs e)
		{
			// Only interested in changes to maximized forms!
			if (_activeChild.WindowState == FormWindowState.Maximized)
			{
				LayoutItems();
				Invalidate();
			}
		}

		protected void OnMinimizeClicked(object sender, EventArgs e)
		{
			if (_activeChild != null)
			{
				// Fire an event to ask if all is ok for the operation
				CancelEventArgs _cea = new CancelEventArgs();
				if (MdiMinimizing != null) 
					MdiMinimizing(this, _cea);

				// Only perform operation if not cancelled
				if (!_cea.Cancel)
				{
					_activeChild.WindowState = FormWindowState.Minimized;
					LayoutItems();
					Invalidate();
				}
			}
		}

		protected void OnRestoreClicked(object sender, EventArgs e)
		{
			if (_activeChild != null)
			{
				// Fire an event to ask if all is ok for the operation
				CancelEventArgs _cea = new CancelEventArgs();
				if (MdiRestoring != null) 
					MdiRestoring(this, _cea);

				// Only perform operation if not cancelled
				if (!_cea.Cancel)
				{
					_activeChild.WindowState = FormWindowState.Normal;
					LayoutItems();
					Invalidate();
				}
			}
		}

		protected void OnCloseClicked(object sender, EventArgs e)
		{
			if (_activeChild != null)
			{
				// Fire an event to ask if all is ok for the operation
				CancelEventArgs _cea = new CancelEventArgs();
				if (MdiClosing != null) 
					MdiClosing(this, _cea);

				// Only perform operation if not cancelled
				if (!_cea.Cancel)
				{
					_activeChild.Close();
					LayoutItems();
					Invalidate();
				}
			}
		}

		protected void CreateMdiButtons()
		{
			_minimizeButton = new ImageButton();
			_restoreButton = new ImageButton();
			_closeButton = new ImageButton();

			_minimizeButton.Image = _images.Images[_minimizeImage];
			_restoreButton.Image = _images.Images[_restoreImage];
			_closeButton.Image = _images.Images[_closeImage];

			_minimizeButton.Flat = true;
			_restoreButton.Flat = true;
			_closeButton.Flat = true;

			_minimizeButton.Size = new Size(_images.ImageSize.Width, _images.ImageSize.Height);
			_restoreButton.Size = new Size(_images.ImageSize.Width, _images.ImageSize.Height);
			_closeButton.Size = new Size(_images.ImageSize.Width, _images.ImageSize.Height);
			
			// Place offscreen so they can be measured correctly, placed back when needed
			_minimizeButton.Location = new Point(-_images.ImageSize.Width, -_images.ImageSize.Height);
			_restoreButton.Location = new Point(-_images.ImageSize.Width, -_images.ImageSize.Height);
			_closeButton.Location = new Point(-_images.ImageSize.Width, -_images.ImageSize.Height);

			_minimizeButton.Click += new EventHandler(OnMinimizeClicked);
			_restoreButton.Click += new EventHandler(OnRestoreClicked);
			_closeButton.Click += new EventHandler(OnCloseClicked);

			// Add controls to the collection
			Controls.AddRange(new Control[]{_minimizeButton, _restoreButton, _closeButton});
		}

		protected void RemoveMdiButtons()
		{
			_minimizeButton.Click -= new EventHandler(OnMinimizeClicked);
			_restoreButton.Click -= new EventHandler(OnRestoreClicked);
			_closeButton.Click -= new EventHandler(OnCloseClicked);

			// Remove controls from the collection
			ControlCollectionHelper.Remove(Controls, _minimizeButton);
			ControlCollectionHelper.Remove(Controls, _restoreButton);
			ControlCollectionHelper.Remove(Controls, _closeButton);

			_minimizeButton.Dispose();
			_restoreButton.Dispose();
			_closeButton.Dispose();

			_minimizeButton = null;
			_restoreButton = null;
			_closeButton = null;
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);

			// Kill an open drop-down if we become disabled
			if (!Enabled && _selected)
			{
				// Remove drop-down if present
				if (_popupMenu != null)
				{
					_popupMenu.Dismiss();
					_popupMenu = null;
				}
					
				ResetSelectionState();
				_dropped = false;
				ExitMenuLoop();
			}

			ClearSelection();
			Invalidate();
		}

		internal void HandleNonClientMouseDown(NativeSize screenPos)
		{
			Point _client = PointToClient(new Point(screenPos.Width, screenPos.Height));
			screenPos.Width = _client.X;
			screenPos.Height = _client.Y;
			// NativeSize carries x in Width and y in Height once converted to client coordinates.
			HitTestMouseDown(screenPos.Width, screenPos.Height);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitTestMouseDown(e.X, e.Y);
			
			base.OnMouseDown(e);
		}

		protected void HitTestMouseDown(int x, int y)
		{
			Point _pos = new Point(x, y);

			// Check each rectangle for poke having occured
			for(int _index = 0;_index<_itemLayouts.Count;_index++) 
			{
				MenuItemLayout _dm = _itemLayouts[_index] as MenuItemLayout;
				// Disabled items are not hit-tested, so clicks and hovers pass over them.
				if (_dm.SelectRect.Contains(_pos) && _dm.Enabled)
				{
					// Already in menu selection mode?
					if (_selected)
					{
						// Only clicking the item with an open drop-down removes it
						if ((_trackItem != _index) || (_popupMenu == null))
							break;

						// Remove focus
						_popupMenu.Dismiss();
						_popupMenu = null;
						return;
					}

					_selected = true;
					_dropped = false;

					// Only redraw of changed rect
					if (_trackItem != _index)
						_trackItem = ChangeSelection(_trackItem, _index);
					else
						DrawItem(_trackItem, true);

					// This is the one!
					if (_dm.Chevron || _dm.Command.Items.Count > 0)
						PostMenuMessage(1, 0);
					else
						_dm.Command.OnClick(new MenuClickEventArgs(MenuClickEventArgs.ClickSource.Mouse));

					return;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Are we entering the menu state?
			if ((_trackItem != -1) && (_selected))
			{
				// Reset second mouse down; a drop-down still queued counts as open
				if ((_popupMenu == null) && !_menuMessagePending)
				{
					// A mouse up with no popup ends the selection begun on mouse down, for example
					// after clicking a plain command.
					ResetSelectionState();					
					_dropped = false;
					DrawItem(_trackItem, true);
					ExitMenuLoop();
				}
			}

			base.OnMouseUp(e);
		}
		
		internal void HandleNonClientMouseMove(NativeSize screenPos)
		{
			Point _client = PointToClient(new Point(screenPos.Width, screenPos.Height));
			screenPos.Width = _client.X;
			screenPos.Height = _client.Y;
			HitTestMouseMove(screenPos.Width, screenPos.Height);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// One move is swallowed after keyboard navigation, so the item under the stationary
			// cursor is not reselected.
			if (_ignoreMouseMove)
				_ignoreMouseMove = false;
			else
				HitTestMouseMove(e.X, e.Y);
			
			base.OnMouseMove(e);
		}

		protected void HitTestMouseMove(int x, int y)
		{
			// Should we skip this OnMouseMove?
			if (_ignoreMouseMove)
			{
				_ignoreMouseMove = false;
				return;
			}

			// Start tracking when mouse enters
			if (!_mouseOver)
			{
				_mouseOver = true;
			}

			// Get the form associated with us
			Form _form = FindForm();

			// Only process the menuing if are on the active form
			if ((_form != null) && _form.ContainsFocus)
			{
				Point _pos = new Point(x, y);

				// Check each rectangle for poke having occured
				int _index = 0;
				for(_index=0;_index<_itemLayouts.Count;_index++) 
				{
					MenuItemLayout _dm = _itemLayouts[_index] as MenuItemLayout;

					if (_dm.SelectRect.Contains(_pos) && _dm.Enabled)
					{
						// Is there anything to change ?
						if (_trackItem != _index)
						{
							// Are we entering the menu state?
							if (_selected)
							{
								// Are we leaving a drop-down ... remove it
								if (_popupMenu != null)
								{
									// This flag tells the OpenPopup call that is finishing that
									// the dismissal is a hand-over to another item. Without it,
									// that call would reset the selection state and undo the
									// switch.
									_dismissTransfer = true;
									_popupMenu.Dismiss();
									_dropped = false;
								}
				
								// Remove focus from existing entry
								_trackItem = ChangeSelection(_trackItem, _index);

								// If a popup area then force the redraw
								if (_dm.Chevron || _dm.Command.Items.Count > 0)
									PostMenuMessage(1, 0);
							}
							else
							{
								// Remove focus from existing entry
								_trackItem = ChangeSelection(_trackItem, _index);
							}
						}

						break;
					}
				}

				// Did we not find a menu to enter
				if (!_selected && (_index == _itemLayouts.Count) && (!_manualFocus))
				{
					// Remove drop-down state
					_trackItem = ChangeSelection(_trackItem, -1);
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Reset the tracking state
			_mouseOver = false;

			// Change to nice colors as mouse leaves
			if (!_manualFocus && _trackItem != -1 && !_selected)
				_trackItem = ChangeSelection(_trackItem, -1);

			base.OnMouseLeave(e);
		}

		protected override void OnResize(EventArgs e)
		{
			LayoutItems();
			Invalidate();

			base.OnResize(e);
		}

		internal void PressSelectedItem()
		{
			// Are we entering the menu state?
			if ((_trackItem != -1) && (_selected))
			{
				_dropped = true;
				DrawItem(_trackItem, true);
			}
		}

		protected void ResetSelectionState()
		{
			_ignoreMouseDown = true;
			_selected = false;

			// Should the expanded submenus be collapsed?
			if (_closeSubmenusOnExit)
				SetSubmenuState(_items, false);
		}
		
		protected void LayoutItems()
		{
			int _length;
			if (_orientation == BarOrientation.Horizontal)
				_length = Width;
			else
				_length = Height;

			// Do we need to recalcuate?
			if (_length > 0) 
			{
				int _rows = 0;
				int _vislen = 0;
				_itemLayouts = new ArrayList();

				int _elementGap = _lengthGap + 3;
				// Each row reserves room for the chevron in advance, so the overflow test below
				// already accounts for it.
				_length -= _elementGap + _chevronWidth;

				// Does the control need pendant buttons
				bool _needPendants = _allowPendantButtons && (_rows == 0) && (_activeChild != null);
				
				// Pendants only needed for a maximized child unless items fill multiple rows
				if (_needPendants && !_multiLine && (_activeChild.WindowState != FormWindowState.Maximized)) 
					_needPendants = false;

				// Default the buttons to their top corner positions
				int _x = 0;
				int _y = 0;
				int _widthAdd = 0;
				int _heightAdd = 0;

				if (_needPendants)
				{
					// Size without pendants items
					_length -= 55;

					_minimizeButton.Style = _style;
					_restoreButton.Style = _style;
					_closeButton.Style = _style;

					if (_orientation == BarOrientation.Horizontal)
					{
						// Pendant buttons are on the horizontal right edge
						_x = Width - _pendantGap - _images.ImageSize.Width;
						_y = _pendantGap;
						_widthAdd = -_images.ImageSize.Width;
					}
					else
					{
						// Pendant buttons are on the vertical bottom edge
						_x = _pendantGap;
						_y = Height - _pendantGap - _images.ImageSize.Height;
						_heightAdd = -_images.ImageSize.Height;
					}
				}

				_chevronStartItem = null;
				using (Graphics g = CreateGraphics())
				{
					// Start the paint at the beginning
					int _index = 0;
					int _elem = 0;

					foreach(CommandHost mi in _items) 
					{
						// Fire event to delay the generation of expensive Text values
						mi.OnUpdate(EventArgs.Empty);

						// Only include visible elements
						if (mi.Visible)
						{
							// Work out how much room the new item requires
							int _itemWidth = 0;
							// The text "-" marks a separator, which gets a fixed width instead of
							// a measured one.
							if (mi.Text == "-")
								_itemWidth = _separatorWidth;
							else
							{
								SizeF _stringSize = g.MeasureString(mi.Text, Font);
								// For example, text measured at 40.6 pixels gives a width of 6 +
								// 40 + 1 = 47, since _elementGap is _lengthGap + 3 = 6.
								_itemWidth = _elementGap + (int)_stringSize.Width + 1;
							}

							// Define the rectangle that bounds this element
							Rectangle _bounds;
							if (_orientation == BarOrientation.Horizontal)
								_bounds = new Rectangle(_vislen, _rowHeight * _rows, _itemWidth, _rowHeight);
							else
								_bounds = new Rectangle(_rowBreadth * _rows, _vislen, _rowBreadth, _itemWidth);
						
							_vislen += _itemWidth;
							_elem++;

							// Does this item take us over the edge?							
							if ((_vislen > _length) && (_elem > 1))
							{
								// Move items onto a new row
								if (_multiLine)
								{
									_rows++;
									// The overflowing item starts the new row, so the row's length
									// restarts at its width.
									_elem = 1;
									_vislen = _itemWidth;

									if (_orientation == BarOrientation.Horizontal)
									{
										// Adjust rectangle to next row
										_bounds.X = 0;
										_bounds.Y += _rowHeight;
									}
									else
									{
										_bounds.X += _rowBreadth;
										_bounds.Y = 0;
									}

									// Later rows do not hold the pendants
									if (_needPendants && (_rows == 1))
										_length += 51;
								}
								else
								{
									// Is the selection among the hidden items?
									if (_index <= _trackItem)
										ClearSelection();

									_chevronStartItem = mi;

									if (_orientation == BarOrientation.Horizontal)
									{
										// Cannot fit anymore into one row so place the chevron at the end
										_bounds.Y = 0;
										_bounds.Width = _elementGap + _chevronWidth;
										_bounds.X = Width - _bounds.Width;
										_bounds.Height = _rowHeight;
										// Move the pendant buttons to make room
										_x -= _bounds.Width;
									}
									else
									{
										// Cannot fit anymore into one row so place the chevron at the end
										_bounds.X = 0;
										_bounds.Height = _elementGap + _chevronWidth;
										_bounds.Y = Height - _bounds.Height;
										_bounds.Width = _rowBreadth;
										// Move the pendant buttons to make room
										_y -= _bounds.Height;
									}

									// Add the chevron entry
									_itemLayouts.Add(new MenuItemLayout(_bounds));

									// Finished defining the tab info
									break;
								}
							}

							// Add just the main visible part into the array
							Rectangle _mainTabRect = _bounds;
							// For these styles the clickable part leaves out the strip under the
							// item where the drop shadow is drawn.
							if ((_style == VisualStyle.Standard) ||
								(_style == VisualStyle.Office2003))
							{
								if (_orientation == BarOrientation.Horizontal)
									_mainTabRect.Height -= _boxExpandSides + 3;
								else
									_mainTabRect.Width -= _breadthGap;
							}

							_itemLayouts.Add(new MenuItemLayout(mi, _bounds, _mainTabRect));

							// Move indexing onto next element
							_index++;
						}
					}
				}

				if (_needPendants)
				{
					// Right or Bottom align the pendant buttons
					if (_activeChild.WindowState == FormWindowState.Maximized)
					{
						// Should the pendants be visible
						if (!_minimizeButton.Visible)
						{
							_minimizeButton.Show();
							_restoreButton.Show();
							_closeButton.Show();
						}

						// Disable minimize button if required
						_minimizeButton.Enabled = _activeChild.MinimizeBox;

						// Each position adds the negative offset, so the buttons are laid out
						// close, then restore, then minimize, going left (or up) from the edge.
						_closeButton.Location = new Point(_x, _y);
						_x += _widthAdd;
						_y += _heightAdd;
						_restoreButton.Location = new Point(_x, _y);
						_x += _widthAdd;
						_y += _heightAdd;
						_minimizeButton.Location =  new Point(_x, _y);
					}
					else
					{
						// Should the pendants be visible
						if (_minimizeButton.Visible)
						{
							_minimizeButton.Hide();
							_restoreButton.Hide();
							_closeButton.Hide();
						}
					}
				}
				else
				{
					// Should the pendants be visible
					if ((_minimizeButton != null) && _minimizeButton.Visible)
					{
						_minimizeButton.Hide();
						_restoreButton.Hide();
						_closeButton.Hide();
					}
				}

				// Need to grow/shrink the control to fit exact number of rows
				if (_orientation == BarOrientation.Horizontal)
				{
					// For example, two rows (_rows = 1) with a 24-pixel row height give a height
					// of 48. The bar resizes itself to an exact number of rows.
					int _bestHeight = (_rows+1) * _rowHeight;

					// Do we need to change its height?
					if (Height != _bestHeight)
						Height = _bestHeight;
				}
				else
				{
					int _bestWidth = (_rows+1) * _rowBreadth;

					// Do we need to change its width?
					if (Width != _bestWidth)
						Width = _bestWidth;
				}
			}
		}

		protected void DrawItem(int index, bool hotTrack)
		{
			using (Graphics g = CreateGraphics())
			{
				PaintItem(g, _itemLayouts[index] as MenuItemLayout, hotTrack);
			}
		}

		internal void PaintItem(Graphics g, MenuItemLayout layout, bool hotTrack)
		{
			// Get the rectangle of control to repaint
			Rectangle _r1 = layout.DrawRect;
			CommandHost _mi = layout.Command;

			if (!layout.Separator)
			{
				// Define drawing rectangle
				Rectangle _r2;
				if (layout.Chevron)
					_r2 = new Rectangle(_r1.Left + 3, _r1.Top + 1, _r1.Width - 6, _r1.Height - 2);
				else
					_r2 = new Rectangle(_r1.Left + 3, _r1.Top + 3, _r1.Width - 6, _r1.Height - 6);

				if (layout.Enabled)
				{
					// Should we draw a focus rectangle?
					if (hotTrack)
					{
						Rectangle _r3;
						if (_orientation == BarOrientation.Horizontal)
							_r3 = new Rectangle(_r2.Left - 2, _r2.Top - 1 , _r2.Width + 4, _r2.Height + 1);
						else
						{
							if (!layout.Chevron)
								_r3 = new Rectangle(_r2.Left, _r2.Top - 2, _r2.Width - 2, _r2.Height + 4);
							else
								_r3 = _r2;
						}
				
						switch(_style)
						{
							case VisualStyle.Standard:
							{
								// Is this the current page
								if (_selected)
								{
									// Set colors to use
									g.FillRectangle(Brushes.White, _r3);
									g.FillRectangle(_controlLBrush, _r3);

									// Use alpha channels to fade out the shadow below the control
									Color _startColor1 = Color.FromArgb(64, 0, 0, 0);
									Color _endColor1 = Color.FromArgb(_shadowAlpha, 0, 0, 0);

									Color _startColor2 = Color.FromArgb(0, 0, 0, 0);

									int _rightEdge = _r3.Right + 1;
									int _bottomEdge = _r3.Bottom;

									if ((_dropped && (_orientation == BarOrientation.Horizontal)))
									{
										using (Pen _pen1 = new Pen(_controlColorDark))
											g.DrawRectangle(_pen1, _r3);

										if (layout.Expansion)
										{
											int _ty = _r3.Top;
											int _y = _r3.Bottom + 1;
											int _rowx = _r3.Left + 4;
											int _rowWidth = _r3.Width + 1;
											int _pendantHeight = 4;

											Brush _b1;
											Brush _b2;
											Brush _b3;
											Brush _b4;
											if (_supportsLayered && !_lowColorDepth && _gradientEnabled)
											{
												// A far-off y (or x) coordinate on both points makes
												// the gradient run along one axis only. Here the
												// shadow fades horizontally over 4 pixels.
												_b1 = new LinearGradientBrush(new Point(_rightEdge, 9999), new Point(_rightEdge + 4, 9999), _endColor1, _startColor2);
												_b2 = new LinearGradientBrush(new Point(_rowx + 4, _y - 4), new Point(_rowx, _y + _pendantHeight), _startColor1, _startColor2);
												_b3 = new LinearGradientBrush(new Point(_rowx + _rowWidth - 4 - 2, _y - 4 - 2), new Point(_rowx + _rowWidth, _y + _pendantHeight), _startColor1, _startColor2);
												_b4 = new LinearGradientBrush(new Point(9999, _y), new Point(9999, _y + _pendantHeight), _endColor1, _startColor2);
											}
											else
											{
												// All four brushes share one solid brush, which is
												// why only _b1 is disposed in that case.
												_b1 = new SolidBrush(SystemColors.ControlDark);
												_b2 = _b1;
												_b4 = _b1;
												_b3 = _b1;
											}

											g.FillRectangle(_b1, new Rectangle(_rightEdge, _ty, 4, _bottomEdge-_ty+1));
											g.FillRectangle(_b2, _rowx, _y, 4, _pendantHeight);
											g.FillRectangle(_b3, (_rowx + _rowWidth - 4), _y, 4, _pendantHeight);
											g.FillRectangle(_b4, _rowx + 4, _y, (_rowWidth - (4*2)), _pendantHeight);

											// Alpha channel needs disposing
											if (_supportsLayered && !_lowColorDepth && _gradientEnabled)
											{
												_b1.Dispose();
												_b2.Dispose();
												_b3.Dispose();
												_b4.Dispose();
											}
											else
											{
												// Only 1 brush to dispose
												_b1.Dispose();
											}
										}
									}
									else
									{
										using (Pen _pen1 = new Pen(_controlColorDark))
											g.DrawRectangle(_pen1, _r3);

										// Draw highlight style backdrop
										if (layout.Expansion)
										{
											if (_orientation == BarOrientation.Horizontal)
											{
												// The white line is drawn first, so a translucent
												// control-light pen blends over white rather than
												// over the background.
												g.DrawLine(Pens.White, _r3.Left, _r3.Bottom, _r3.Right, _r3.Bottom);
												g.DrawLine(_controlLPen, _r3.Left, _r3.Bottom, _r3.Right, _r3.Bottom);
												
												int _ty = _r3.Top + 4;

												Brush _b;
												if (_gradientEnabled && !_lowColorDepth && _supportsLayered)
												{
													using(LinearGradientBrush _b1 = new LinearGradientBrush(new Point(_rightEdge - 4, _ty+4), new Point(_rightEdge + 4, _ty), _startColor1, _startColor2))
													{
														g.FillRectangle(_b1, new Rectangle(_rightEdge, _ty, 4, 4));
														_ty += 4;
													}

													_b = new LinearGradientBrush(new Point(_rightEdge, 9999), new Point(_rightEdge + 4, 9999), _endColor1, _startColor2);
												}
												else
												{
													_b = new SolidBrush(SystemColors.ControlDark);
												}

												g.FillRectangle(_b, new Rectangle(_rightEdge, _ty, 4, _bottomEdge-_ty));

												// Release brush used
												_b.Dispose();
											}
											else
											{
												g.DrawLine(Pens.White, _r3.Right, _r3.Top, _r3.Right, _r3.Bottom);
												g.DrawLine(_controlLPen, _r3.Right, _r3.Top, _r3.Right, _r3.Bottom);
		
												// Position the shadow to cover the control
												int _rx = _r3.Left + 4;
									
												Brush _b;
												if (_gradientEnabled && !_lowColorDepth && _supportsLayered)
												{
													if (_style == VisualStyle.Standard)
													{
														using(LinearGradientBrush _m1 = new LinearGradientBrush(new Point(_rx + 4, _bottomEdge+1-4), new Point(_rx, _bottomEdge+1+4), _startColor1, _startColor2))
														{
															g.FillRectangle(_m1, new Rectangle(_rx, _bottomEdge+1, 4, 4));
															_rx += 4;
														}
													}

													_b = new LinearGradientBrush(new Point(9999, _bottomEdge+1), new Point(9999, _bottomEdge+1+4), _endColor1, _startColor2);
												}
												else
												{
													_b = new SolidBrush(SystemColors.ControlDark);
												}

												g.FillRectangle(_b, new Rectangle(_rx, _bottomEdge+1, _bottomEdge-_rx-4, 4));

												// Alpha channel needs disposing
												_b.Dispose();
											}
										}
									}
								}
								else
								{
									// Set colors to use
									using (Pen _pg1 = new Pen(_highlightColorDark))
									{
										g.FillRectangle(Brushes.White, _r3);

										using (SolidBrush _sb = new SolidBrush(_highlightColorLight))
										{
											g.FillRectangle(_sb, _r3);
											g.DrawRectangle(_pg1, _r3);
										}
									}
								}
								break;
							}
							case VisualStyle.Office2003:
							{
								// Is this the current page
								if (_selected)
								{
									// Set colors to use
									if ((_style == VisualStyle.Office2003) && _defaultHighlightBackColor)
									{
										using(Brush _b1 = new LinearGradientBrush(_r3, _colorScheme.PressedLight, _colorScheme.PressedDark, 90))
											g.FillRectangle(_b1, _r3);
									}
									else
									{
										g.FillRectangle(Brushes.White, _r3);
										g.FillRectangle(_controlLBrush, _r3);
									}

									// Use alpha channels to fade out the shadow below the control
									Color _startColor1 = Color.FromArgb(64, 0, 0, 0);
									Color _endColor1 = Color.FromArgb(_shadowAlpha, 0, 0, 0);

									Color _startColor2 = Color.FromArgb(0, 0, 0, 0);

									int _rightEdge = _r3.Right + 1;
									int _bottomEdge = _r3.Bottom;

									if ((_dropped && (_orientation == BarOrientation.Horizontal)))
									{
										if ((_style == VisualStyle.Office2003) && _defaultHighlightBackColor)
										{
											using (Pen _pen1 = new Pen(_colorScheme.PressedBorder))
												g.DrawRectangle(_pen1, _r3);
										}
										else
										{
											using (Pen _pen1 = new Pen(_controlColorDark))
												g.DrawRectangle(_pen1, _r3);
										}

										if (layout.Expansion)
										{
											int _ty = _r3.Top;
											int _y = _r3.Bottom + 1;
											int _rowx = _r3.Left + 4;
											int _rowWidth = _r3.Width + 1;
											int _pendantHeight = 4;

											Brush _b1;
											Brush _b2;
											Brush _b3;
											Brush _b4;
											if (_supportsLayered && !_lowColorDepth && _gradientEnabled)
											{
												_b1 = new LinearGradientBrush(new Point(_rightEdge, 9999), new Point(_rightEdge + 4, 9999), _endColor1, _startColor2);
												_b2 = new LinearGradientBrush(new Point(_rowx + 4, _y - 4), new Point(_rowx, _y + _pendantHeight), _startColor1, _startColor2);
												_b3 = new LinearGradientBrush(new Point(_rowx + _rowWidth - 4 - 2, _y - 4 - 2), new Point(_rowx + _rowWidth, _y + _pendantHeight), _startColor1, _startColor2);
												_b4 = new LinearGradientBrush(new Point(9999, _y), new Point(9999, _y + _pendantHeight), _endColor1, _startColor2);
											}
											else
											{
												_b1 = new SolidBrush(SystemColors.ControlDark);
												_b2 = _b1;
												_b4 = _b1;
												_b3 = _b1;
											}

											g.FillRectangle(_b1, new Rectangle(_rightEdge, _ty, 4, _bottomEdge-_ty+1));
											g.FillRectangle(_b2, _rowx, _y, 4, _pendantHeight);
											g.FillRectangle(_b3, (_rowx + _rowWidth - 4), _y, 4, _pendantHeight);
											g.FillRectangle(_b4, _rowx + 4, _y, (_rowWidth - (4*2)), _pendantHeight);

											// Alpha channel needs disposing
											if (_supportsLayered && !_lowColorDepth && _gradientEnabled)
											{
												_b1.Dispose();
												_b2.Dispose();
												_b3.Dispose();
												_b4.Dispose();
											}
											else
											{
												// Only 1 brush to dispose
												_b1.Dispose();
											}
										}
									}
									else
									{
										if ((_style == VisualStyle.Office2003) && _defaultHighlightBackColor)
										{
											using (Pen _pen1 = new Pen(_colorScheme.PressedBorder))
												g.DrawRectangle(_pen1, _r3);
										}
										else
										{
											using (Pen _pen1 = new Pen(_controlColorDark))
												g.DrawRectangle(_pen1, _r3);
										}

										// Draw highlight style backdrop
										if (layout.Expansion)
										{
											if (_orientation == BarOrientation.Horizontal)
											{
												g.DrawLine(Pens.White, _r3.Left, _r3.Bottom, _r3.Right, _r3.Bottom);
												g.DrawLine(_controlLPen, _r3.Left, _r3.Bottom, _r3.Right, _r3.Bottom);
												
												int _ty = _r3.Top + 4;

												Brush _b;
												if (_gradientEnabled && !_lowColorDepth && _supportsLayered)
												{
													if ((_style == VisualStyle.Standard) || (_style == VisualStyle.Office2003))
													{
														using(LinearGradientBrush _b1 = new LinearGradientBrush(new Point(_rightEdge - 4, _ty+4), new Point(_rightEdge + 4, _ty), _startColor1, _startColor2))
														{
															g.FillRectangle(_b1, new Rectangle(_rightEdge, _ty, 4, 4));
															_ty += 4;
														}

														_b = new LinearGradientBrush(new Point(_rightEdge, 9999), new Point(_rightEdge + 4, 9999), _endColor1, _startColor2);
													}
													else
													{
														_b = new SolidBrush(SystemColors.ControlDark);
													}
												}
												else
												{
													_b = new SolidBrush(SystemColors.ControlDark);
												}

												g.FillRectangle(_b, new Rectangle(_rightEdge, _ty, 4, _bottomEdge-_ty));

												// Release brush used
												_b.Dispose();
											}
											else
											{
												g.DrawLine(Pens.White, _r3.Right, _r3.Top, _r3.Right, _r3.Bottom);
												g.DrawLine(_controlLPen, _r3.Right, _r3.Top, _r3.Right, _r3.Bottom);
		
												// Position the shadow to cover the control
												int _rx = _r3.Left + 4;
									
												Brush _b;
												if (_gradientEnabled && !_lowColorDepth && _supportsLayered && (_style == VisualStyle.Standard))
												{
													using(LinearGradientBrush _m1 = new LinearGradientBrush(new Point(_rx + 4, _bottomEdge+1-4), new Point(_rx, _bottomEdge+1+4), _startColor1, _startColor2))
													{
														g.FillRectangle(_m1, new Rectangle(_rx, _bottomEdge+1, 4, 4));
														_rx += 4;
													}

													_b = new LinearGradientBrush(new Point(9999, _bottomEdge+1), new Point(9999, _bottomEdge+1+4), _endColor1, _startColor2);
												}
												else
												{
													_b = new SolidBrush(SystemColors.ControlDark);
												}

												g.FillRectangle(_b, new Rectangle(_rx, _bottomEdge+1, _bottomEdge-_rx-4, 4));

												// Alpha channel needs disposing
												_b.Dispose();
											}
										}
									}
								}
								else
								{
									if ((_style == VisualStyle.Office2003) && _defaultHighlightBackColor)
									{
										using(Brush _b1 = new LinearGradientBrush(_r3, _colorScheme.HotLight, _colorScheme.HotDark, 90))
											g.FillRectangle(_b1, _r3);

										using (Pen _pen1 = new Pen(_colorScheme.HotBorder))
											g.DrawRectangle(_pen1, _r3);
									}
									else
									{
										g.FillRectangle(Brushes.White, _r3);

										using (SolidBrush _sb = new SolidBrush(_highlightColorLight))
											g.FillRectangle(_sb, _r3);

										// Set colors to use
										using (Pen _pg1 = new Pen(_highlightColorDark))
											g.DrawRectangle(_pg1, _r3);
									}
								}
								break;
							}
							case VisualStyle.Flat2:
							{
								// Is this the current page
								if (_plainAsBlock)
								{
									// Draw with solid background
									using (SolidBrush _brush = new SolidBrush(_highlightColorDark))
										g.FillRectangle(_brush, _r1);
								}
								else if (_selected)
								{
									using (Pen _pLight = new Pen(ControlPaint.LightLight(BackColor)))
									{
										using (Pen _pDark = new Pen(ControlPaint.DarkDark(BackColor)))
										{
											g.DrawLine(_pDark, _r3.Left, _r3.Bottom, _r3.Left, _r3.Top);
											g.DrawLine(_pDark, _r3.Left, _r3.Top, _r3.Right, _r3.Top);
											g.DrawLine(_pLight, _r3.Right, _r3.Top, _r3.Right, _r3.Bottom);
											g.DrawLine(_pLight, _r3.Right, _r3.Bottom, _r3.Left, _r3.Bottom);
										}
									}
								}
								else
								{
									using (Pen _pLight = new Pen(ControlPaint.LightLight(BackColor)))
									{
										using (Pen _pDark = new Pen(ControlPaint.DarkDark(BackColor)))
										{
											g.DrawLine(_pLight, _r3.Left, _r3.Bottom, _r3.Left, _r3.Top);
											g.DrawLine(_pLight, _r3.Left, _r3.Top, _r3.Right, _r3.Top);
											g.DrawLine(_pDark, _r3.Right, _r3.Top, _r3.Right, _r3.Bottom);
											g.DrawLine(_pDark, _r3.Right, _r3.Bottom, _r3.Left, _r3.Bottom);
										}
									}
								}
								break;
							}
						}
					}
				}		

				// Draw the chevron image or the item text
				if (layout.Chevron)
				{
					int _y = _r1.Top;
					int _x = _r1.X + ((_r1.Width - _chevronWidth) / 2);

					// Offset the image when pressed
					if (_selected)
					{
						// The chevron image moves by one pixel while pressed.
						_x += 1;
						_y += 1;
					}

					g.DrawImage(_images.Images[_chevronImage], _x, _y);
				}
				else
				{
					// Display the normal sized text
					StringFormat _format = new StringFormat();

					_format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
					_format.Alignment = StringAlignment.Center;
					_format.LineAlignment = StringAlignment.Center;
					_format.HotkeyPrefix = HotkeyPrefix.Show;

					// Must we rotate the text to see it?
					if (_orientation == BarOrientation.Vertical)
						_format.FormatFlags |= StringFormatFlags.DirectionVertical;

					if (layout.Enabled && Enabled)
					{
						// In flat block mode draw highlight using a different color!
						if (hotTrack && (_style == VisualStyle.Flat2) && _plainAsBlock)
						{
							if (_selected)
							{
								// The pressed look moves the text down and right by 2 pixels in
								// flat block mode.
								_r2.X += 2;
								_r2.Y += 2;
							}

							using (Brush _b1 = new SolidBrush(_captionTextColor))
								g.DrawString(_mi.Text, Font, _b1, _r2, _format);
						}
						else
						{
							// Use appropriate colors
							if (_selected && hotTrack)
							{
								using (Brush _b1 = new SolidBrush(_textColor))
									g.DrawString(_mi.Text, Font, _b1, _r2, _format);
							}
							else
							{
								if (hotTrack)
								{
									using (Brush _b1 = new SolidBrush(_highlightTextColor))
										g.DrawString(_mi.Text, Font, _b1, _r2, _format);
								}
								else
								{
									// Draw inactive elements
									using (Brush _b1 = new SolidBrush(_menuTextColor))
										g.DrawString(_mi.Text, Font, _b1, _r2, _format);
								}
							}
						}
					}
					else
					{
						// Draw a 3D highlight style disabled text
						Rectangle _shadow = _r2;
						// The white copy is drawn one pixel down and right under the gray text,
						// which gives an embossed look.
						_shadow.Offset(1, 1);
						g.DrawString(_mi.Text, Font, Brushes.White, _shadow, _format);
						
						// Draw the cell text
						using (Brush _b1 = new SolidBrush(SystemColors.GrayText))
							g.DrawString(_mi.Text, Font, _b1, _r2, _format);
					}
				}
			}
		}		

		protected void PaintItems(Graphics g)
		{
			for(int _i=0;_i<_itemLayouts.Count;_i++) 
			{
				MenuItemLayout _dm =  _itemLayouts[_i] as MenuItemLayout;
				PaintItem(g, _dm, (_i == _trackItem));
			}
		}

		protected int ChangeSelection(int oldIndex, int newIndex)
		{
			// Calculate only the minimum of repaints
			using (Graphics g = CreateGraphics())
			{
				// Get old focus item
				if (oldIndex != -1)
				{
					MenuItemLayout _dm1 = _itemLayouts[oldIndex] as MenuItemLayout;

					// Reset old element
					PaintItem(g, _itemLayouts[oldIndex] as MenuItemLayout, false);
					// The chevron layout has no command, so no selection events are fired for it.
					if (_dm1.Command != null)
						OnItemDeselected(_dm1.Command);
				}

				// Store new index
				_trackItem = newIndex;
				
				if (_trackItem != -1)
				{
					// Get new button to focus
					MenuItemLayout _dm2 = _itemLayouts[_trackItem] as MenuItemLayout;

					// Highlight new element
					PaintItem(g, _itemLayouts[_trackItem] as MenuItemLayout, true);
					if (_dm2.Command != null)
						OnItemSelected(_dm2.Command);
				}

				// Force the paint to occur now
				Invalidate();	
			}

			return _trackItem;
		}

		protected void ClearSelection()
		{
			// Only continue if already selected
			if (_trackItem != -1)
			{
				MenuItemLayout _dm3 = _itemLayouts[_trackItem] as MenuItemLayout;

				// Fire blur event.
				if (_dm3.Command != null)
					OnItemDeselected(_dm3.Command);

				_trackItem = -1;
			}
		}

		internal void OpenPopup(MenuItemLayout layout, bool selectFirst, bool deselectOnClose)
		{
			// Defeat calculations if control has been removed
			if (IsDisposed)
				return;

			// Get the screen location of the origin
			Rectangle _tabBounds = layout.DrawRect;

			// Adjust the screen position depending on the button style used
			Point _screenOffset;
			// For Standard and Office2003 the popup is pulled up and left to overlap the item's
			// box. The bar item and the popup then join into one outline.
			if ((_style == VisualStyle.Standard) || (_style == VisualStyle.Office2003))
				if (_orientation == BarOrientation.Horizontal)
					_screenOffset = PointToScreen(new Point(layout.DrawRect.Left + 1, _tabBounds.Bottom - 3 - 2));
				else
					_screenOffset = PointToScreen(new Point(layout.DrawRect.Right - _breadthGap, _tabBounds.Top + 2 - 1));
			else
				if (_orientation == BarOrientation.Horizontal)
					_screenOffset = PointToScreen(new Point(layout.DrawRect.Left + 1, _tabBounds.Bottom));
				else
					_screenOffset = PointToScreen(new Point(layout.DrawRect.Right, _tabBounds.Top));
			
			// Calculate top/right position of control
			Point _screenTopRight;
			if ((_style == VisualStyle.Standard) || (_style == VisualStyle.Office2003))
				if (_orientation == BarOrientation.Horizontal)
					_screenTopRight = PointToScreen(new Point(layout.DrawRect.Left + 1, _tabBounds.Top + _breadthGap + 3 - 1));
				else
					_screenTopRight = PointToScreen(new Point(layout.DrawRect.Right - _breadthGap, _tabBounds.Bottom + 3 + 1));
			else
				if (_orientation == BarOrientation.Horizontal)
					_screenTopRight = PointToScreen(new Point(layout.DrawRect.Left + 1, _tabBounds.Top));
				else
					_screenTopRight = PointToScreen(new Point(layout.DrawRect.Right, _tabBounds.Bottom));

			// Allow all the menu items to be the same width
			int _drawableWidth;
			if (_orientation == BarOrientation.Horizontal)
			{
				Rectangle _rect1 = layout.DrawRect;
				_drawableWidth = _rect1.Width-2;
			}
			else
				_drawableWidth = layout.DrawRect.Height - 2;

			// Create the popup menu
			_popupMenu = new PopupMenu();	
			
			// Make the menu look like the bar
			_popupMenu.GradientEnabled = _gradientEnabled;
			_popupMenu.Style = this.Style;
			int _res = 0;

			// Item chosen from the popup
			CommandHost _mi = null;

			// Pass on customized flags
			_popupMenu.PopupShowIcons = _popupShowIcons;
			_popupMenu.PopupShadows = _popupShadows;
			// Popup colors and font are copied only when customized, so an uncustomized popup
			// keeps following its own system defaults.
			if (_defaultSelectedBackColor != true) _popupMenu.BackColor = _controlColor;
			if (_defaultSelectedTextColor != true) _popupMenu.MenuTextColor = _textColor;
			if (_defaultHighlightTextColor != true) _popupMenu.HighlightTextColor = _highlightTextColor;
			if (_defaultHighlightBackColor != true) _popupMenu.HighlightColor = _highlightColor;
			if (_defaultFont != true) _popupMenu.Font = base.Font;
			_popupMenu.AnimateType = _animateType;
			_popupMenu.AnimateStyle = _animateStyle;
			_popupMenu.AnimateTime = _animateTime;

			if (layout.Chevron)
			{
				// Show all the hidden items
				MenuItemCollection2 _subItems = new MenuItemCollection2();
				bool _startAdding = false;
				foreach(CommandHost _item in _items)
				{
					// The comparison is by reference. Every item from the first one that did not
					// fit onward goes into the chevron popup, including invisible ones, which the
					// popup receives as they are.
					if (!_startAdding && (object)_item == (object)_chevronStartItem)
						_startAdding = true;

					if (_startAdding)
						_subItems.Add(_item);
				}

				_mi = _popupMenu.TrackPopup(_screenOffset, _screenTopRight, _orientation, null, _subItems, _drawableWidth, selectFirst, this, _ignoreMouseDown, ref _res, ref _clickSource);
			}
			else
			{
				// Only create the dynamic items at the last minute
				layout.Command.OnPopupStart();
				_popupMenu.Expanded = layout.Command.Items.Expanded;
				_mi = _popupMenu.TrackPopup(_screenOffset, _screenTopRight, _orientation, layout.Command, layout.Command.Items, _drawableWidth, selectFirst, this, _ignoreMouseDown, ref _res, ref _clickSource);
			}

			// Only the first popup of a selection session gets the "ignore mouse down" value set
			// by ResetSelectionState or RunMenuLoop.
			_ignoreMouseDown = false;

			// Keep the submenus expanded if any was expanded
			if (_autoOpenSubmenus && HasOpenSubmenu(_items))
				SetSubmenuState(_items, true);

			// _res is 0 when the popup closed normally. A negative value asks to move to the
			// previous bar item, and a positive value to the next one, with the new popup reopened
			// through the posted message.
			if (_res == 0)
			{
				_mouseOver = false;

				if (!_dismissTransfer)
				{
					ResetSelectionState();
					_dropped = false;

					if (!IsDisposed)
					{
						if (deselectOnClose)
							_trackItem = ChangeSelection(_trackItem, -1);
						else if (_trackItem != -1)
							DrawItem(_trackItem, true);
					}
				}
				else
				{
					// A transferred dismissal is consumed once, so the next normal close resets
					// state again.
					_dismissTransfer = false;
				}
			}

			// Only generate events whilst the menu is on display
			if (!layout.Chevron)
				layout.Command.OnPopupEnd();

			// All events happen in the above synchronous call, after this the control
			// will just be waiting for events, processed when won't be expecting messages
			Application.DoEvents();

			// We not have a menu
			_popupMenu = null;

			// Is the drop-down to be redisplayed?
			if (_res != 0)
			{
				// Which direction are we travelling
				if (_res < 0)
					SelectPreviousItem(true);
				else
					SelectNextItem(true);

				// Need to ignore the next OnMouseMove
				_ignoreMouseMove = true;
				return;
			}

			if (_mi != null)
			{
				if (_manualFocus)
					ExitMenuLoop();

				_mi.OnClick(new MenuClickEventArgs(_clickSource));
			}
		}

		protected bool HasOpenSubmenu(MenuItemCollection2 items)
		{
			// Check all sub items for being expanded
			foreach(CommandHost _item in items)
			{
				// The search is recursive, so a submenu expanded at any depth counts.
				if (_item.Items.Expanded)
					return true;
				else
					if (HasOpenSubmenu(_item.Items))
						return true;
			}

			return false;
		}

		protected void SetSubmenuState(MenuItemCollection2 items, bool state)
		{
			// Set all sub items to the state
			foreach(CommandHost _item in items)
			{
				// The state is applied to every level below the given collection.
				_item.Items.Expanded = state;
				SetSubmenuState(_item.Items, state);
			}
		}

		protected void RunMenuLoop()
		{
			// The guard makes the loop non-reentrant. A second ALT press while the loop is running
			// does not nest another pump.
			if (!_manualFocus) 
			{
				// Mark as being in menu mode
				_manualFocus = true;
				// reset to default state
				_ignoreMouseDown = true;
			
				// Is there a window
				Form _form = FindForm();
				// Deactivating the form must end the loop, otherwise the pump would keep running
				// with the form in the background.
				if (_form != null)
					_form.Deactivate += new EventHandler(OnFormDeactivate);

				_exitLoop = false;
				// Menu mode runs in the application's own message loop: while _manualFocus is set,
				// PreFilterMessage hands each message to ProcessModalMessage. It ends in
				// ExitMenuLoop, which may run from OnFormDeactivate, from a mouse press outside the
				// bar, or from the keys handled there.
			}
		}

		protected void ExitMenuLoop()
		{
			// Only do something if we are displaying a menu
			if (_manualFocus)
			{
				_exitLoop = true;

				Form _form = FindForm();
				if (_form != null)
					_form.Deactivate -= new EventHandler(OnFormDeactivate);

				_manualFocus = false;
			}

			// Check state of menu
			if (_trackItem != -1)
			{
				// Remove focus
				_trackItem = ChangeSelection(_trackItem, -1);
			}
		}

		protected void OnFormDeactivate(object sender, EventArgs e)
		{
			ExitMenuLoop();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Has user specified a custom back color?
			if ((_style == VisualStyle.Office2003) && _defaultBackColor)
				MenuPainter.DrawGradientBackground(e.Graphics, this, _colorScheme.BackgroundLight, _colorScheme.BackgroundDark, _colorScheme.BackgroundBorder, _gradientBackground);
			else
				base.OnPaintBackground(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintItems(e.Graphics);
			
			base.OnPaint(e);
		}

		protected void SelectPreviousItem(bool fromPopup)
		{
			// Only continue if not on top of a drop-down
			if (_popupMenu == null)
			{
				// Remember the current selection
				int _currentIndex = _trackItem;
				int _origin = _currentIndex;
				// Scan each remaining item until a visible one encountered
				for(int _focusPos=0;_focusPos<_itemLayouts.Count;_focusPos++) 
				{
					_currentIndex--;
					if (_currentIndex == _origin)
						break;

					// Indices wrap: stepping back from the first item goes to the last one.
					if (_currentIndex < 0)
						_currentIndex = _itemLayouts.Count - 1;
					
					MenuItemLayout _dm = _itemLayouts[_currentIndex] as MenuItemLayout;
						
					// Ignore non-selectable and separators
					if (!_dm.Separator && (_dm.Chevron || _dm.Command.Enabled) )
					{
						// Only if different from the current one!
						if (_currentIndex != _trackItem)
						{
							// Remove focus from existing entry
							_trackItem = ChangeSelection(_trackItem, _currentIndex);

							// If we are a popup then make sure we stay as popup
							if (_selected && (_dm.Chevron || _dm.Command.Items.Count > 0))
							{
								// Do not alter the second mouse down flag!
								PostMenuMessage(0, 1);
							}

							break;
						}
					}
				}
			}
		}

		protected void SelectNextItem(bool fromPopup)
		{
			// Only continue if not on top of a drop-down
			if (_popupMenu == null)
			{
				// Remember the current selection
				int _currentIndex = _trackItem;
				// Scan each remaining item until a visible one encountered
				for(int _focusPos=0;_focusPos<_itemLayouts.Count;_focusPos++) 
				{
					// Move along list
					_currentIndex++;
					if (_currentIndex >= _itemLayouts.Count)
						_currentIndex = 0;

					MenuItemLayout _dm = _itemLayouts[_currentIndex] as MenuItemLayout;
						
					// Ignore non-selectable and separators
					if (!_dm.Separator && (_dm.Chevron || _dm.Command.Enabled) )
					{
						// Only if different from the current one!
						if (_currentIndex != _trackItem)
						{
							// Remove focus from existing entry
							_trackItem = ChangeSelection(_trackItem, _currentIndex);

							// If we are a popup then make sure we stay as popup
							if (_selected && (_dm.Chevron || _dm.Command.Items.Count > 0))
							{
								// Do not alter the second mouse down flag!
								PostMenuMessage(0, 1);
							}

							break;
						}
					}
				}
			}
		}

		protected void ActivateCurrentItem()
		{
			// Only continue if not on top of a drop-down
			if ((_popupMenu == null) && (_trackItem != -1))
			{
				// We must already be on top of a drop down
				if (!_selected)
				{
					// Get at the current element
					MenuItemLayout _dm = _itemLayouts[_trackItem] as MenuItemLayout;

					// Only need to defeat second mouse down if popup item
					if (_dm.Chevron || _dm.Command.Items.Count >= 0)
					{
						_selected = true;
						_dropped = false;
						DrawItem(_trackItem, true);

						if (_dm.Chevron || _dm.Command.Items.Count > 0)
							PostMenuMessage(0, 1);
					}
					else
					{
						// Normal menu item clicked
						_dm.Command.OnClick(new MenuClickEventArgs(MenuClickEventArgs.ClickSource.Keyboard));

						// Remember where we are
						int _lastFocus = _trackItem;

						// Remove focus from bar
						ClearSelection();

						// Reset back to focus for this menu
						DrawItem(_lastFocus, false);

						// Remove from menu mode
						ExitMenuLoop();
					}
				}
				else
				{
					// Logically this is the same as above!
					MenuItemLayout _dmTemp = _itemLayouts[_trackItem] as MenuItemLayout;
					_dmTemp.Command.OnClick(new MenuClickEventArgs(MenuClickEventArgs.ClickSource.Keyboard));

					// Remember where we are
					int _lastFocusT = _trackItem;

					// Remove focus from bar
					ClearSelection();
					ResetSelectionState();

					// Reset back to focus for this menu
					DrawItem(_lastFocusT, false);

					// Remove from menu mode
					ExitMenuLoop();
				}
			}
		}

		protected void OpenCurrentItem()
		{
			// Only continue if not on top of a drop-down
			if ((_popupMenu == null) && (_trackItem != -1) && !_selected)
			{
				// Get at the current element
				MenuItemLayout _dm = _itemLayouts[_trackItem] as MenuItemLayout;
				
				// Only need to defeat second mouse down if popup item
				if (_dm.Chevron || _dm.Command.Items.Count >= 0)
				{
					// We must already be on top of a drop down
					_selected = true;
					_dropped = false;
					DrawItem(_trackItem, true);

					if (_dm.Chevron || _dm.Command.Items.Count > 0)
						PostMenuMessage(0, 1);
				}
			}
		}

		protected bool ProcessMnemonic(char key)
		{
			// Are not already displaying a menu
			if (!_selected)
			{
				// Check each element for matching shortcut
				for(int _index=0;_index<_itemLayouts.Count;_index++) 
				{
					MenuItemLayout _dm = _itemLayouts[_index] as MenuItemLayout;
					
					// Does this element have a matching shortcut
					if ((_dm.Command != null) &&
						_dm.Command.Enabled &&
						_dm.Command.Visible && 
						(key == _dm.Mnemonic))
					{
						// We are now menuing
						_selected = true;
						_dropped = false;
			
						// Remove focus from existing entry
						if (_trackItem != _index)
						{
							_trackItem = ChangeSelection(_trackItem, _index);
						}
						else
						{
							DrawItem(_trackItem, true);
						}
				
						// Is this a drop down item?
						if (_dm.Chevron || _dm.Command.Items.Count >= 0)
						{
							// Is this a popup item?
							if (_dm.Chevron || _dm.Command.Items.Count > 0)
								PostMenuMessage(0, 1);

							// Press defeated as still being tracked
							return true;
						}
						else
						{
							// Normal menu item clicked
							_dm.Command.OnClick(new MenuClickEventArgs(MenuClickEventArgs.ClickSource.Mnemonic));

							// Remember where we are
							int _lastFocus = _trackItem;

							// Remove focus from bar
							ClearSelection();
							ResetSelectionState();

							// Reset back to focus for this menu
							DrawItem(_lastFocus, false);

							// Remove from menu mode
							ExitMenuLoop();
								
							return false;
						}
					}
				}
			}

			return false;
		}

		protected void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			// Only follow the system font when using it
			if (_defaultFont)
			{
				// Calculate the new size
				ApplyMenuFont(SystemInformation.MenuFont);

				LayoutItems();
				Invalidate();
			}
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			// Only colors still at their system defaults follow a system color change. The text
			// colors are assigned directly, which avoids three extra layout passes.
			if (_defaultBackColor)
				BackColor = SystemColors.Control;

			if (_defaultHighlightBackColor)
				HighlightColor = SystemColors.Highlight;

			if (_defaultSelectedBackColor)
				ControlColor = SystemColors.Control;

			if (_defaultTextColor)
				_menuTextColor = SystemColors.MenuText;

			if (_defaultHighlightTextColor)
				_highlightTextColor = SystemColors.MenuText;

			if (_defaultSelectedTextColor)
				_textColor = SystemColors.MenuText;

			LayoutItems();
			Invalidate();

			base.OnSystemColorsChanged(e);
		}

		/// <summary>This method will be called for every message in the queue for the application, before the message is dispatched to the appropriate control or form.</summary>
		public bool PreFilterMessage(ref Message msg)
		{
			// Get the form associated with us
			Form _form = FindForm();

			// Mono reports the release of ALT, and of F10, as WM_KEYUP where Windows sends
			// WM_SYSKEYUP.
			if ((msg.Msg == WM_KEYUP) && (((int)msg.WParam == (int)Keys.Menu) || ((int)msg.WParam == (int)Keys.F10)))
				msg.Msg = WM_SYSKEYUP;

			// While a drop-down is open its own filter takes the messages; in menu mode they go to
			// ProcessModalMessage.
			if (_popupMenu != null)
				return false;
			if (_manualFocus)
			{
				WinMessage _msg = new WinMessage();
				_msg.Handle = msg.HWnd;
				_msg.Message = msg.Msg;
				_msg.WParam = msg.WParam;
				_msg.LParam = msg.LParam;
				return ProcessModalMessage(ref _msg);
			}

			// By default we do not process the message
			bool _intercept = false;

			// If our form is in focus then use this (without a window manager no form is active)
			if ((_form != null) && ((_form == Form.ActiveForm) || (Form.ActiveForm == null)) && _form.ContainsFocus)
				_intercept = true;
			else
			{
				// If floating we also need callbacks
				if (Form.ActiveForm is FloatWindow)
					_intercept = true;
			}

			if (_intercept)
			{
				switch(msg.Msg)
				{
					case WM_KEYDOWN:
						// Only interested if enabled and ALT is not held
						if (Enabled && ((((int)msg.LParam) & 0x20000000) == 0))
						{
							// Get status of Ctrl+Shift+Alt keys
							ushort _ks1 = KeyState(Keys.Shift);
							ushort _ks2 = KeyState(Keys.Control);
							ushort _ks3 = KeyState(Keys.Alt);
						
							// Process the key press
							int _wParam = (int)msg.WParam;
							// The high bit of GetKeyState means the key is down. The modifier
							// flags are added to the virtual key to build a Keys value that can be
							// compared with a Shortcut. For example, S with Ctrl held gives Keys.S
							// + Keys.Control, which is Shortcut.CtrlS.
							if ((_ks1 & 0x8000) != 0) _wParam += (int)Keys.Shift;
							if ((_ks2 & 0x8000) != 0) _wParam += (int)Keys.Control;
							if ((_ks3 & 0x8000) != 0) _wParam += (int)Keys.Alt;

							// Any matching menu item?
							Shortcut _sc = (Shortcut)_wParam;
							// Returning true stops the message from being dispatched, so a matched
							// shortcut never reaches the focused control.
							return ProcessShortcut(_sc, _items);
						}
						break;
					case WM_SYSKEYUP:
						if (Enabled)
						{
							// User released ALT key, or pressed F10, so enter menu mode
							if (((int)msg.WParam == (int)Keys.Menu) ||
								(((int)msg.WParam == (int)Keys.F10) && (_altKeyBlocked != true)))
							{
								// Check that there is not a shortcut matching
								if ((int)msg.WParam == (int)Keys.F10)
								{
									// Get status of Ctrl+Shift+Alt keys
									ushort _ks1 = KeyState(Keys.Shift);
									ushort _ks2 = KeyState(Keys.Control);
									ushort _ks3 = KeyState(Keys.Alt);
							
									// Generate the potential shortcut
									int _wParam = (int)msg.WParam;
									if ((_ks1 & 0x8000) != 0) _wParam += (int)Keys.Shift;
									if ((_ks2 & 0x8000) != 0) _wParam += (int)Keys.Control;
									if ((_ks3 & 0x8000) != 0) _wParam += (int)Keys.Alt;

									// Any matching menu item, then allow it to be used
									Shortcut _sc = (Shortcut)_wParam;
									// An F10 combination bound to a menu item must still run as a
									// shortcut, so menu mode is not entered for it.
									if(HasShortcut(_sc, _items))
										return true;
								}

								// With no laid-out items there is nothing to select, but the
								// ALT/F10 release is still swallowed.
								if (_itemLayouts.Count > 0)
								{
									// Select the first selectable item if nothing selected
									if (_trackItem == -1)
									{
										for(int _index=0;_index<_itemLayouts.Count;_index++)
										{
											MenuItemLayout _dm = _itemLayouts[_index] as MenuItemLayout;

											if (!_dm.Separator && (_dm.Chevron || _dm.Command.Enabled))
											{
												// ChangeSelection is passed -1 so that no previous
												// item is repainted or deselected.
												_trackItem = ChangeSelection(-1, _index);
												break;
											}
										}
									}

									// Enter the menu mode
									RunMenuLoop();
								}

								// Prevent any other windows from seeing this message
								return true;
							}
						}
						break;
					case WM_SYSKEYDOWN:
						if (Enabled)
						{
							// User may have pressed ALT with another key to generate a shortcut
							if ((int)msg.WParam != (int)Keys.Menu)
							{
								// Get status of Ctrl+Shift+Alt keys
								ushort _ks1 = KeyState(Keys.Shift);
								ushort _ks2 = KeyState(Keys.Control);
								ushort _ks3 = KeyState(Keys.Alt);
							
								// Process the key press
								int _wParam = (int)msg.WParam;
								if ((_ks1 & 0x8000) != 0) _wParam += (int)Keys.Shift;
								if ((_ks2 & 0x8000) != 0) _wParam += (int)Keys.Control;
								if ((_ks3 & 0x8000) != 0) _wParam += (int)Keys.Alt;

								// Any matching menu item?
								Shortcut _sc = (Shortcut)_wParam;
								if(ProcessShortcut(_sc, _items))
									return true;

								// Any matching mnemonic?
								if (ProcessMnemonic((char)(int)msg.WParam))
								{
									// Ensure the menu state is activated
									if (!_manualFocus)
										RunMenuLoop();

									// Defeat the message
									return true;
								}
							}
						}
						break;
				}
			}

			return false;
		}
		
		/// <summary>Filters the messages pumped while the menu loop is running.</summary>
		internal bool ProcessModalMessage(ref WinMessage msg)
		{
			bool _ret = false;

			// Process the different windows messages
			switch(msg.Message)
			{
				case WM_NCLBUTTONDOWN:
				case WM_NCRBUTTONDOWN:
				case WM_NCMBUTTONDOWN:
				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
				case WM_MBUTTONDOWN:
				case WM_XBUTTONDOWN:
				{
					// The cursor position is mapped into the bar's client coordinates. The test
					// below compares it with ClientRectangle, so a press outside the bar's client
					// area ends menu mode. The message is still dispatched afterwards.
					Point _pos = PointToClient(Control.MousePosition);

					// Kill menu on any mouse down outside our boundary
					if (!ClientRectangle.Contains(_pos))
						ExitMenuLoop();
				}
					break;
				case WM_KEYDOWN:
				{
					// Process the key press
					ushort _ks1 = KeyState(Keys.Shift);
					ushort _ks2 = KeyState(Keys.Control);
					// Inside the modal loop ALT is not folded in, so Escape and the arrow keys
					// match with or without it.
					int _wParam = (int)msg.WParam;
					int _keyData = _wParam;
					if ((_ks1 & 0x8000) != 0) _keyData += (int)Keys.Shift;
					if ((_ks2 & 0x8000) != 0) _keyData += (int)Keys.Control;

					// Check for ESC
					if (_keyData == (int)Keys.Escape)
					{
						// While a drop-down is open, it owns the selection and clears it itself.
						if ((_trackItem != -1) && (_popupMenu == null))
							_trackItem = ChangeSelection(_trackItem, -1);

						// Finished with the menu system
						ExitMenuLoop();
							
						// Defeat the key so PreFilterMessage does not see it
						_ret = true;
					}
					else if (_keyData == (int)Keys.Left)
					{
						if (_orientation == BarOrientation.Horizontal)
							SelectPreviousItem(false);

						// Ignore the next OnMouseMove as the new tab is shifting under
						// the cursor and would otherwise become highlighted
						if (_selected) _ignoreMouseMove = true;
						
						_ret = true;
					}
					else if (_keyData == (int)Keys.Right)
					{
						if (_orientation == BarOrientation.Horizontal)
							SelectNextItem(false);
						else
							OpenCurrentItem();

						// Ignore the next OnMouseMove as the new tab is shifting under
						// the cursor and would otherwise become highlighted
						if (_selected) _ignoreMouseMove = true;

						_ret = true;
					}
					else if (_keyData == (int)Keys.Enter)
					{
						ActivateCurrentItem();
						
						_ret = true;
					}
					else if (_keyData == (int)Keys.Down)
					{
						if (_orientation == BarOrientation.Horizontal)
							OpenCurrentItem();
						else
							SelectNextItem(false);
					
						_ret = true;
					}
					else if (_keyData == (int)Keys.Up)
					{
						SelectPreviousItem(false);

						_ret = true;
					}
					else
					{
						// Current shortcut
						Shortcut _sc1 = (Shortcut)_keyData;
						
						// Is this part of a shortcut; then process it
						if (ProcessShortcut(_sc1, _items))
						{
							// Remove the menu mode
							ExitMenuLoop();
						}
						else
						{
							// Process the key
							ProcessMnemonic((char)(int)msg.WParam);

							// Ignore the next OnMouseMove as the new tab is shifting under
							// the cursor and would otherwise become highlighted
							if (_selected)
								_ignoreMouseMove = true;
						}

						_ret = true;
					}
				}
					break;
				case WM_KEYUP:
					// Key ups are swallowed so that no control sees a release without its matching
					// press while the menu is active.
					_ret = true;
					break;
				case WM_SYSKEYUP:
					// ALT released or F10 pressed, leave the menu mode
					if (((int)msg.WParam == (int)Keys.Menu) ||
						(((int)msg.WParam == (int)Keys.F10) && (_altKeyBlocked != true)))
					{
						// Pressing ALT/F10 again leaves menu mode, except when F10 forms a
						// shortcut for some item.
						bool _shortcutFound = false;

						if ((int)msg.WParam == (int)Keys.F10)
						{
							// Get status of Ctrl+Shift+Alt keys
							ushort _ks1 = KeyState(Keys.Shift);
							ushort _ks2 = KeyState(Keys.Control);
							ushort _ks3 = KeyState(Keys.Alt);
							int _wParam = (int)msg.WParam;
							if ((_ks1 & 0x8000) != 0) _wParam += (int)Keys.Shift;
							if ((_ks2 & 0x8000) != 0) _wParam += (int)Keys.Control;
							if ((_ks3 & 0x8000) != 0) _wParam += (int)Keys.Alt;

							// Any matching menu item, then allow it to be used
							Shortcut _sc = (Shortcut)_wParam;
							if(HasShortcut(_sc, _items))
								_shortcutFound = true;
						}

						if (!_shortcutFound)
						{
							if (_trackItem != -1 && _popupMenu == null)
								_trackItem = ChangeSelection(_trackItem, -1);

							ExitMenuLoop();
						}

						// Prevent any other windows from seeing this message
						_ret = true;
					}
					break;
				case WM_SYSKEYDOWN:
					// Ignore the ALT key itself
					if ((int)msg.WParam != (int)Keys.Menu)
					{
						// Get status of Ctrl+Shift+Alt keys
						ushort _ks1 = KeyState(Keys.Shift);
						ushort _ks2 = KeyState(Keys.Control);
						ushort _ks3 = KeyState(Keys.Alt);
								
						// Process the key press
						int _wParam = (int)msg.WParam;
						if ((_ks1 & 0x8000) != 0) _wParam += (int)Keys.Shift;
						if ((_ks2 & 0x8000) != 0) _wParam += (int)Keys.Control;
						if ((_ks3 & 0x8000) != 0) _wParam += (int)Keys.Alt;
					
						// Any matching menu item?
						Shortcut _sc = (Shortcut)_wParam;
						if(ProcessShortcut(_sc, _items))
						{
							// Remove menu mode
							ExitMenuLoop();
						}
						else
						{
							// Any matching mnemonic?
							ProcessMnemonic((char)(int)msg.WParam);

							// Ignore the next OnMouseMove as the new tab is shifting under
							// the cursor and would otherwise become highlighted
							if (_selected)
								_ignoreMouseMove = true;
						}
						
						// Prevent any other windows from seeing this message
						_ret = true;
					}
					break;
			}

			return _ret;
		}

		/// <summary>Search all menu entries looking for a match</summary>
		protected virtual bool ProcessShortcut(Shortcut shortcut, MenuItemCollection2 items)
		{
			// Scan all entries for a match
			foreach(CommandHost _mc in items)
			{
				// OnUpdate runs before Enabled and Shortcut are read, so items can refresh their
				// state just in time. The first match in depth-first order wins, and disabled
				// parents are still searched.
				_mc.OnUpdate(EventArgs.Empty);

				// Only process enabled items
				if (_mc.Enabled)
				{
					// Does the shortcut match this item?
					if (_mc.Shortcut == shortcut) 
					{
						// Yes, generate event
						_mc.OnClick(new MenuClickEventArgs(MenuClickEventArgs.ClickSource.Shortcut));

						// Defeat the message
						return true;
					}
				}

				if (_mc.Items.Count > 0)
				{
					if (ProcessShortcut(shortcut, _mc.Items))
					{
						// Prevent caller from continuing searches
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>Search all menu entries looking for a match</summary>
		protected virtual bool HasShortcut(Shortcut shortcut, MenuItemCollection2 items)
		{
			// Scan all entries for a match
			foreach(CommandHost _mc in items)
			{
				// This method only tests for a match and never fires OnClick.
				_mc.OnUpdate(EventArgs.Empty);
				
				// Only detect keypresses for enabled items
				if (_mc.Enabled)
				{
					// Does the shortcut match this item?
					if (_mc.Shortcut == shortcut) 
					{
						// Defeat the message
						return true;
					}
				}

				if (_mc.Items.Count > 0)
				{
					if (HasShortcut(shortcut, _mc.Items))
					{
						// Prevent caller from continuing searches
						return true;
					}
				}
			}

			return false;
		}

		protected void HandleMenuMessage(ref Message m)
		{
			// Ignore message is not tracking a menu!
			if (_trackItem != -1)
			{
				MenuItemLayout _dm = _itemLayouts[_trackItem] as MenuItemLayout;
				// lParam selects the first popup entry (used for keyboard opens). wParam clears
				// the bar selection when the popup closes without navigation (used for mouse
				// opens).
				OpenPopup(_dm, (m.LParam != IntPtr.Zero), (m.WParam != IntPtr.Zero));
			}
		}

		protected void RejectMouseActivate(ref Message m)
		{
			// Ask to be given all the keys
			m.Result = (IntPtr)DLGC_WANTALLKEYS;
		}

		/// <summary>Queues a drop-down message, handled once the current message is done.</summary>
		private void PostMenuMessage(int wParam, int lParam)
		{
			_menuMessagePending = true;
			BeginInvoke(new MethodInvoker(delegate
			{
				_menuMessagePending = false;
				Message _m = Message.Create(Handle, _dropDownMessage, (IntPtr)wParam, (IntPtr)lParam);
				HandleMenuMessage(ref _m);
			}));
		}

		/// <summary>The high bit is set while the modifier key is held, as GetKeyState reports it.</summary>
		private static ushort KeyState(Keys modifier)
		{
			return (ushort)(((Control.ModifierKeys & modifier) != 0) ? 0x8000 : 0);
		}

		protected override void WndProc(ref Message m)
		{
			// Handle the drop-down messages
			if (m.Msg == _dropDownMessage)
				HandleMenuMessage(ref m);
			else
			{
				switch(m.Msg)
				{
					case WM_GETDLGCODE:
						// WM_GETDLGCODE is answered without the base handler. Asking for all keys
						// keeps dialog navigation from taking the arrow and tab keys.
						RejectMouseActivate(ref m);
						return;
				}
			}

			// Pass onto the base handler
			base.WndProc (ref m);
		}
#endregion

#region Internal Classes
		// Used to trap windows messages for the MDI client window
		private class MdiClientHook : NativeWindow
		{
			protected override void WndProc(ref Message m)
			{
				switch(m.Msg)
				{
					// Dropping these messages stops the MDI client from installing a native menu
					// on the host form, which would duplicate this bar.
					case WM_MDISETMENU:
					case WM_MDIREFRESHMENU:
						// Ignore these two messages!
						return;
				}

				// Let base class do the rest
				base.WndProc (ref m);
			}
		}
#endregion
	}
}
