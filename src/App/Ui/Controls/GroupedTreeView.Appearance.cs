using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Security.Permissions;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// Provides a flexible method of viewing a tree structure.
	/// </summary>
	internal partial class GroupedTreeView : Control
	{
		/// <summary>
		/// Occurs when a node is about to expand.
		/// </summary>
		[Category("Nodes")]
		public event NodeEventHandler NodeExpanding;

		/// <summary>
		/// Occurs when a node has expanded.
		/// </summary>
		[Category("Nodes")]
		public event NodeCheckEventHandler NodeExpanded2;

		/// <summary>
		/// Occurs when a node is about to collapse.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler2 NodeCollapsing;

		/// <summary>
		/// Occurs when a node has collapsed.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler NodeCollapsed;

		/// <summary>
		/// Occurs when a node is about to be selected.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler NodeSelecting;

		/// <summary>
		/// Occurs when a node has been selected.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler2 NodeSelected2;

		/// <summary>
		/// Occurs when a node is about to be dragged.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler NodeDragging;

		/// <summary>
		/// Occurs when a node has been dragged.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler2 NodeDragged;

		/// <summary>
		/// Occurs when a node is about to be edited.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler NodeEditing;

		/// <summary>
		/// Occurs when a node has been edited.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler2 NodeEdited;

		/// <summary>
		/// Occurs when a node is activated.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler NodeActivated;

		/// <summary>
		/// Occurs when the check state of a node is about to change.
		/// </summary>
		[Category("Nodes")]
		public event NodeChangeHandler NodeCheckChanging;

		/// <summary>
		/// Occurs when the check state of a node has changed.
		/// </summary>
		[Category("Nodes")]
		public event NodeChangeHandler NodeCheckChanged;

		/// <summary>
		/// Occurs when a mouse button is pressed over a node.
		/// </summary>
		[Category("Nodes")]
		public event NodeActionHandler2 NodeMouseDown;

		/// <summary>
		/// Occurs when a context menu is about to be shown.
		/// </summary>
		[Category("Nodes")]
		public event CancelEventHandler NodeContextOpening;

		/// <summary>
		/// Occurs when a group is about to expand.
		/// </summary>
		[Category("Group")]
		public event NodeEventHandler GroupExpanding;

		/// <summary>
		/// Occurs when a group has been selected.
		/// </summary>
		[Category("Group")]
		public event NodeActionHandler GroupSelected;

		/// <summary>
		/// Occurs when a group is about to be edited.
		/// </summary>
		[Category("Group")]
		public event NodeEventHandler GroupEditing;

		/// <summary>
		/// Occurs when a group is activated.
		/// </summary>
		[Category("Group")]
		public event NodeEventHandler GroupActivated;
	
		// Class constructor
		static GroupedTreeView()
		{
			// Load the shared indicator images
			defaultImages = CursorLoader.LoadBitmapStrip(typeof(GroupedTreeView), 
													"Crownwood.DotNetMagic.Resources.Indicators.bmp",
													new Size(13, 13), 
													new Point(0, 0));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupedTreeView"/> class.
		/// </summary>
		public GroupedTreeView()
		{
			// Bootstrap runs first so anything it sets up exists before styles, resources and
			// controllers are created below.
			Bootstrap.Initialize();

			// Define our base style
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
					 ControlStyles.AllPaintingInWmPaint |
					 ControlStyles.DoubleBuffer, true);

            // We want a double click event
            SetStyle(ControlStyles.StandardDoubleClick, true);

			// The named visual style classes let themed boxes, checks and buttons be drawn with
			// the current Windows theme.
			buttonTheme = new ThemePart(this, "TreeView");
			checkTheme = new ThemePart(this, "Button");

			// Create holder classes
			themeCache = new ColorScheme();
			nodes = new NodeCollection(this);
			contentPadding = new BorderPadding();
			contentPadding.PaddingChanged += new EventHandler(OnBorderPaddingChanged);

			// Both style and colour-map changes on either style object go through one handler, so
			// theme changes repaint the tree and its buttons alike.
			buttonTheme.StyleChanged += new EventHandler(OnStyleChanged);
			buttonTheme.ColorMapChanged += new EventHandler(OnStyleChanged);
			checkTheme.StyleChanged += new EventHandler(OnStyleChanged);
			checkTheme.ColorMapChanged += new EventHandler(OnStyleChanged);

			// Create the controllers
			defaultNodeController = new NodeRenderer();
			defaultGroupController = new TreeNodePainter();
			alternateNodeController = new AlternateNodeController();
			alternateGroupController = new AlternateGroupController();
			
			// Create the timers
			tooltipTimer = new System.Windows.Forms.Timer();
			// The tooltip appears only after the pointer rests on a node for 1000 ms.
			tooltipTimer.Interval = 1000;
			tooltipTimer.Tick += new EventHandler(OnTooltipTick);

			pendingActionTimer = new System.Windows.Forms.Timer();
			// Hover processing uses a shorter 250 ms delay, so it reacts well before the tooltip
			// shows.
			pendingActionTimer.Interval = 250;
			pendingActionTimer.Tick += new EventHandler(OnPendingActionTick);

			scrollTimer = new System.Windows.Forms.Timer();
			// While dragging near an edge the view auto-scrolls at most once every 500 ms.
			scrollTimer.Interval = 500;
			scrollTimer.Tick += new EventHandler(OnScrollTick);

			editTimer = new System.Windows.Forms.Timer();
			// Refreshes are batched and run at most once every 500 ms.
			editTimer.Interval = 500;
			editTimer.Tick += new EventHandler(OnEditTick);

			// Update fields related to look&feel
			UpdateCachedLookAndFeel();

			// Scrolling starts at the top-left with no pixel offset.
			scrollOffset = Point.Empty;

			visibleNodes = new ArrayList();
			
			// This table holds the selected nodes as its keys; SelectedNode, NodeIndex and
			// DetachAllNodes all read it.
			selectedNodes = new Hashtable();

			controlHash = new Hashtable();

			// Apply the default property values
			ResetBorderDefaults();
			// The defaults are applied through the public setters, so the change notifications and
			// cache updates they raise also run during construction.
			ResetLineDefaults();
			ResetBoxDefaults();
			ResetCheckDefaults();
			ResetScrollDefaults();
			// Layout is invalidated and the scrollbars are updated after the line, box, check and
			// scroll defaults, since those values drive the node sizes.
			InvalidateLayout();
			UpdateScrollbars();
			ResetGroupDefaults();
			ResetImageList();
			ResetImageIndex();
			ResetNodeDefaults();
			ResetNodeContextMenu();
			ResetBackgroundContextMenu();
			ResetGroupColors();
			ResetPathDelimiter();
			ResetNodeEditOnDelayedClick();
			ResetGroupEditOnDelayedClick();
			ResetUpdateImmediately();
			ResetShowNodeTooltips();
			ResetUseNodeSpecificTooltips();

			// We need to know when the user changes windows colors
			Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		/// <summary>
		/// Gets and sets the current node controller object.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITabBehavior NodeController
		{
			get { return nodeController; }

			set
			{
				// The outgoing controller is told it is detached before being replaced, so it can
				// unhook from this control; on first assignment there is none to detach.
				if (nodeController != null)
					nodeController.OnDetached(this);
				
				// A null value means "use the default for the current ViewControllers setting",
				// which is how ResetNodeController works; any ViewControllers value outside
				// Alternate and Default would leave the previous controller in place.
				if (value == null)
				{
					switch (ViewControllers)
					{
						case ViewControllerKind.Alternate:
							nodeController = alternateNodeController;
							break;
						case ViewControllerKind.Default:
							nodeController = defaultNodeController;
							break;
					}
				}
				else
					nodeController = value;

				// The new controller is attached before the caches and layout are rebuilt, because
				// UpdateAll and InvalidateLayout go through the controller now in force.
				nodeController.OnAttached(this);

				UpdateAll();
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Reset the NodeController value back to default.
		/// </summary>
		public void ResetNodeController()
		{
			// Null picks the controller that matches the current ViewControllers setting.
			this.NodeController = null;
		}

		/// <summary>
		/// Gets and sets the current group controller object.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITabPainter GroupController
		{
			get { return groupController; }

			set
			{
				// The outgoing group controller finishes its frame before the replacement is
				// chosen, mirroring the detach step for node controllers.
				if (groupController != null)
					groupController.FinishFrame(this);
				
				// Null falls back to the default or alternate group controller chosen by
				// ViewControllers, so ResetGroupController follows that setting rather than always
				// picking the default.
				if (value == null)
				{
					switch (ViewControllers)
					{
						case ViewControllerKind.Alternate:
							groupController = alternateGroupController;
							break;
						case ViewControllerKind.Default:
							groupController = defaultGroupController;
							break;
					}
				}
				else
					groupController = value;

				// PrepareFrame runs on the new controller before UpdateAll and InvalidateLayout,
				// which rely on it.
				groupController.PrepareFrame(this);

				UpdateAll();
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Reset the GroupController value back to default.
		/// </summary>
		public void ResetGroupController()
		{
			this.GroupController = null;
		}

		/// <summary>
		/// Gets and sets a value used for determining the default ViewController objects.
		/// </summary>
		[Category("Nodes")]
		[Description("Which view controllers should be used.")]
		[DefaultValue(typeof(ViewControllerKind), "Default")]
		public ViewControllerKind ViewControllers
		{
			get { return viewControllerKind; }
			set
			{
				// Remember setting
				viewControllerKind = value;

				// Change in style therefore change in defaults
				switch(viewControllerKind)
				{
					// Switching the kind replaces both controllers together, overwriting any
					// custom node or group controller set earlier; a custom controller has to be
					// set again after changing this property.
					case ViewControllerKind.Alternate:
						NodeController = alternateNodeController;
						GroupController = alternateGroupController;
						break;
					case ViewControllerKind.Default:
						NodeController = defaultNodeController;
						GroupController = defaultGroupController;
						break;
				}

				// Each controller setter has already refreshed the caches and layout, and this
				// runs them once more after the change notification, so handlers see the final
				// pair of controllers.
				OnViewControllersChanged();
				UpdateAll();
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Reset the ViewControllers value back to default.
		/// </summary>
		public void ResetViewControllers() 
		{
			this.ViewControllers = ViewControllerKind.Default;
		}

		/// <summary>
		/// Gets an index over the selected nodes.
		/// </summary>
		[Browsable(false)]
		public NodeIndex NodeIndex
		{
			// A new index object wraps the live selection table on every read, so it reflects
			// later selection changes instead of a snapshot.
			get { return new NodeIndex(selectedNodes); }
		}

		/// <summary>
		/// Gets and sets the SelectedNode property.
		/// </summary>
		[Browsable(false)]
		public TreeNodeItem SelectedNode
		{
			get 
			{
				// If the focused node is selected then return it
				if (focusedNode != null && focusedNode.IsSelected)
					return focusedNode;

				// Otherwise return the first selected node
				if (selectedNodes.Count != 0)
				{
					// A Hashtable has no defined key order, so "first selected" is whichever key
					// enumeration gives first, not the earliest selected.
					foreach (TreeNodeItem node in selectedNodes.Keys)
						return node;
				}

				return null;
			}

			set
			{
				// The assignment is ignored for null, when selection is turned off, or when the
				// node's controller refuses it; setting null never clears the selection.
				if (value != null && SelectionMode != NodeSelectionMode.None && value.Controller.CanStartDrag(this, value)) 
					SelectNode(value);
			}
		}

		/// <summary>
		/// Detach all the selected nodes.
		/// </summary>
		public void DetachAllNodes()
		{
			// DetachNode is called while enumerating the selection table's keys; if it removes the
			// node from that table the enumeration throws, so this loop relies on DetachNode
			// leaving the table's key set unchanged.
			foreach (TreeNodeItem node in selectedNodes.Keys)
				DetachNode(node);

			// The selection-changed notification is raised once after all nodes are handled, not
			// once per node.
			OnSelectionChanged();
		}

		/// <summary>
		/// Gets and sets the node that has the focus.
		/// </summary>
		[Browsable(false)]
		public TreeNodeItem FocusedNode
		{
			get { return focusedNode; }
			set { SetFocusedNode(value); }
		}

		/// <summary>
		/// Gets a collection of all the root nodes.
		/// </summary>
		[Category("Nodes")]
		[Description("The collection of root nodes.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("Crownwood.DotNetMagic.Controls.NodeCollectionEditor", typeof(System.Drawing.Design.UITypeEditor))] 
		public NodeCollection Nodes
		{
			get { return nodes; }
		}

		/// <summary>
		/// Gets and sets the ContextMenu shown when right clicking over a node.
		/// </summary>
		[Category("Nodes")]
		[Description("ContextMenu to show on right clicking a Node.")]
		[DefaultValue(null)]
		public ContextMenu NodeContextMenu
		{
			get { return nodeContextMenu; }
			set
			{
				if (nodeContextMenu != value)
				{
					nodeContextMenu = value;
					OnNodeContextMenuChanged();
				}
			}
		}

		/// <summary>
		/// Reset the NodeContextMenu value back to default.
		/// </summary>
		public void ResetNodeContextMenu() 
		{
			this.NodeContextMenu = null;
		}

		/// <summary>
		/// Gets and sets the ContextMenu shown when right clicking not over a node.
		/// </summary>
		[Category("Nodes")]
		[Description("ContextMenu to show on right clicking outside of any Node.")]
		[DefaultValue(null)]
		public ContextMenu BackgroundContextMenu
		{
			get { return blankContextMenu; }
			set
			{
				if (blankContextMenu != value)
				{
					blankContextMenu = value;
					OnBackgroundContextMenuChanged();
				}
			}
		}

		/// <summary>
		/// Reset the BackgroundContextMenu value back to default.
		/// </summary>
		public void ResetBackgroundContextMenu() 
		{
			this.BackgroundContextMenu = null;
		}

		/// <summary>
		/// Gets and sets the delimiter character used for path separators.
		/// </summary>
		[Category("Nodes")]
		[Description("Delimiter string that the node path uses.")]
		[DefaultValue("\\")]
		public string PathDelimiter
		{
			get { return pathSeparator; }
			set 
			{ 
				if (pathSeparator != value)
				{
					pathSeparator = value;
					OnPathDelimiterChanged();
				}
			}
		}

		/// <summary>
		/// Reset the PathDelimiter value back to default.
		/// </summary>
		public void ResetPathDelimiter() 
		{
			// A single backslash is the default path separator.
			this.PathDelimiter = "\\";
		}

		/// <summary>
		/// Gets and sets the Color used as the background.
		/// </summary>
		[DefaultValue(typeof(Color), "Window")]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		/// <summary>
		/// Resets the property value back to its default value.
		/// </summary>
		public override void ResetBackColor()
		{
			// Use the Windows color scheme
			BackColor = SystemColors.Window;
		}

		/// <summary>
		/// Gets the BorderPadding property.
		/// </summary>
		[Category("Border")]
		[Description("Specifies indentation between border and inside drawing")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public BorderPadding BorderPadding
		{
			get { return contentPadding; }
		}

		/// <summary>
		/// Resets the BorderPadding property to its default value.
		/// </summary>
		public void ResetBorderPadding()
		{
			contentPadding.ResetLeft();
			contentPadding.ResetTop();
			contentPadding.ResetRight();
			contentPadding.ResetBottom();
        }
		
		/// <summary>
		/// Property determines if and how any borders are drawn.
		/// </summary>
		[Category("Border")]
		[DefaultValue(typeof(BorderStyle2), "Theme")]
		[Description("Indicates whether or not the tree control should have a border.")]
		public BorderStyle2 BorderStyle
		{
			get { return borderStyle; }
			set 
			{
				if (borderStyle != value) 
				{
					borderStyle = value;

					// Non-client metrics depend on the border style, so they are recomputed with a
					// temporary Graphics before the borders and scrollbars are laid out again.
					using (Graphics g = CreateGraphics())
						UpdateBorderMetrics(g);

					// Update scrollbar values
					UpdateBorders();
					// The scrollbars are updated after the borders because the border thickness
					// reduces the client area they cover.
					UpdateScrollbars();
				}
			}
		}

		/// <summary>
		/// Resets the property value back to its default value.
		/// </summary>
		public void ResetBorderStyle()
		{
			BorderStyle = BorderStyle2.Theme;
		}
		
		/// <summary>
		/// Gets and sets the control border color.
		/// </summary>
		[Category("Border")]
		[DefaultValue(typeof(Color), "WindowText")]
		[Description("The color used to draw the non-3D border styles.")]
		public Color BorderLineColor
		{
			get { return borderColor; }
			set 
			{
				if (borderColor != value) 
				{
					borderColor = value;
					UpdateBorderColors();
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Resets the property value back to its default value.
		/// </summary>
		public void ResetBorderLineColor()
		{
			// Use the Windows color scheme
			BorderLineColor = SystemColors.WindowText;
		}

		/// <summary>
		/// Gets a reference to the Panel holding the content.
		/// </summary>
		[Browsable(false)]
		public System.Windows.Forms.Panel ContentPanel { get { return scrollPanel; } }

		/// <summary>
		/// Gets and sets the width of lines.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(1)]
		[Description("Defines the width of lines.")]
		public int LineWidth 
		{
			get { return lineWidth; }
			set
			{
				if (lineWidth != value)
				{
					// Remember new value
					lineWidth = value;

					// Update cache
					UpdateLinesCache();
					OnLineWidthChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the LineWidth value back to default.
		/// </summary>
		public void ResetLineWidth() 
		{
			this.LineWidth = 1;
		}

		/// <summary>
		/// Gets and sets the color used for drawing lines.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(Color), "GrayText")]
		[Description("Defines the color of lines.")]
		public Color LineColor 
		{
			get { return lineColor; }
			set
			{
				if (lineColor != value)
				{
					// Remember new value
					lineColor = value;

					// Update cache
					UpdateLinesCache();
					OnLineColorChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the LineColor value back to default.
		/// </summary>
		public void ResetLineColor() 
		{
			this.LineColor = SystemColors.GrayText;
		}

		/// <summary>
		/// Gets and sets the style apply to drawing lines.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(LineStyle), "Dot")]
		[Description("Defines the style used for lines.")]
		public LineStyle LineStyle 
		{
			get { return lineType; }
			set
			{
				if (lineType != value)
				{
					// Remember new value
					lineType = value;

					// Update cache
					UpdateLinesCache();
					OnLineStyleChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the LineStyle value back to default.
		/// </summary>
		public void ResetLineStyle() 
		{
			this.LineStyle = LineStyle.Dot;
		}

		/// <summary>
		/// Gets and sets the length of box edges.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(9)]
		[Description("Defines length used for drawing box.")]
		public int BoxLength 
		{
			get { return boxLength; }
			set
			{
				if (boxLength != value)
				{
					// Has to have a minimum value
					boxLength = value;
					// The length is clamped to at least 1 pixel, so 0 or a negative value becomes
					// 1; the getter can return a value other than the one just set.
					if (boxLength < 1)
						boxLength = 1;

					OnBoxLengthChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the BoxLength value back to default.
		/// </summary>
		public void ResetBoxLength() 
		{
			this.BoxLength = 9;
		}

		/// <summary>
		/// Gets and sets the box drawing style.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(BoxStyle), "Themed")]
		[Description("Determines how Boxes are drawn.")]
		public BoxStyle BoxDrawingMode 
		{
			get { return boxVisibility; }
			set
			{
				if (boxVisibility != value)
				{
					// Remember new value
					boxVisibility = value;

					OnBoxDrawingModeChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the BoxDrawingMode value back to default.
		/// </summary>
		public void ResetBoxDrawingMode() 
		{
			this.BoxDrawingMode = BoxStyle.Themed;
		}

		/// <summary>
		/// Gets and sets if boxes are drawn on nodes with no children.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(false)]
		[Description("Should box be drawn when node has no children.")]
		public bool ShowBoxWithoutChildren 
		{
			get { return mustDrawBoxOnNodesWithNoChildren; }
			set
			{
				if (mustDrawBoxOnNodesWithNoChildren != value)
				{
					// Remember new value
					mustDrawBoxOnNodesWithNoChildren = value;

					OnShowBoxWithoutChildrenChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the ShowBoxWithoutChildren value back to default.
		/// </summary>
		public void ResetShowBoxWithoutChildren() 
		{
			this.ShowBoxWithoutChildren = false;
		}

		/// <summary>
		/// Gets and sets the color used for drawing box signs.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(Color), "WindowText")]
		[Description("Defines the color of box signs.")]
		public Color BoxSignColor 
		{
			get { return boxColor; }
			set
			{
				if (boxColor != value)
				{
					// Remember new value
					boxColor = value;

					// Update cache
					UpdateLinesCache();
					OnBoxSignColorChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the BoxSignColor value back to default.
		/// </summary>
		public void ResetBoxSignColor() 
		{
			this.BoxSignColor = SystemColors.WindowText;
		}

		/// <summary>
		/// Gets and sets the color used for drawing box borders.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(Color), "GrayText")]
		[Description("Defines the color of box borders.")]
		public Color BoxBorderColor 
		{
			get { return boxBorderColor; }
			set
			{
				if (boxBorderColor != value)
				{
					// Remember new value
					boxBorderColor = value;

					// Update cache
					UpdateLinesCache();
					OnBoxBorderColorChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the BoxBorderColor value back to default.
		/// </summary>
		public void ResetBoxBorderColor() 
		{
			this.BoxBorderColor = SystemColors.GrayText;
		}

		/// <summary>
		/// Gets and sets the color used for drawing box background.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(Color), "Window")]
		[Description("Defines the color of box borders.")]
		public Color BoxFillColor 
		{
			get { return boxBackground; }
			set
			{
				if (boxBackground != value)
				{
					// Remember new value
					boxBackground = value;

					// Update cache
					UpdateLinesCache();
					OnBoxFillColorChanged();

					// Redraw
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the BoxFillColor value back to default.
		/// </summary>
		public void ResetBoxFillColor() 
		{
			this.BoxFillColor = SystemColors.Window;
		}

		/// <summary>
		/// Gets and sets the how boxes are used.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(ConnectorMode), "Everywhere")]
		[Description("Determine when Boxes are displayed.")]
		public ConnectorMode BoxDisplayMode 
		{
			get { return boxUse; }
			set
			{
				if (boxUse != value)
				{
					// Remember new value
					boxUse = value;

					OnBoxDisplayModeChanged();

					// Force a redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the BoxDisplayMode value back to default.
		/// </summary>
		public void ResetBoxDisplayMode() 
		{
			this.BoxDisplayMode = ConnectorMode.Everywhere;
		}

		/// <summary>
		/// Gets and sets the how lines are used.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(typeof(ConnectorMode), "Everywhere")]
		[Description("Determine when Lines are displayed.")]
		public ConnectorMode LineDisplayMode 
		{
			get { return lineUse; }
			set
			{
				if (lineUse != value)
				{
					// Remember new value
					lineUse = value;

					OnLineDisplayModeChanged();

					// Force a redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the LineDisplayMode value back to default.
		/// </summary>
		public void ResetLineDisplayMode() 
		{
			this.LineDisplayMode = ConnectorMode.Everywhere;
		}

		/// <summary>
		/// Gets and sets the width of the lines column.
		/// </summary>
		[Category("Lines and Boxes")]
		[DefaultValue(19)]
		[Description("Defines the width of the lines column.")]
		public int LinesColumnWidth 
		{
			get { return maximumLineIndent; }
			set
			{
				if (maximumLineIndent != value)
				{
					// Remember new value
					maximumLineIndent = value;

					OnLinesColumnWidthChanged();

					// Force a redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the LinesColumnWidth value back to default.
		/// </summary>
		public void ResetLinesColumnWidth() 
		{
			this.LinesColumnWidth = 19;
		}

		/// <summary>
		/// Gets and sets the style applies to check boxes.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(CheckHitArea), "None")]
		[Description("Define the style of checkboxes.")]
		public CheckHitArea CheckStyle 
		{
			get { return checkStyle; }
			set
			{
				if (checkStyle != value)
				{
					// Remember new value
					checkStyle = value;

					OnCheckStyleChanged();

					// Update caches
					UpdateAll();

					// Redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the CheckStyle value back to default.
		/// </summary>
		public void ResetCheckStyle() 
		{
			this.CheckStyle = CheckHitArea.None;
		}
		
		/// <summary>
		/// Gets and sets the length of a check box.
		/// </summary>
		[Category("Check")]
		[DefaultValue(13)]
		[Description("Define size for drawing a checkbox.")]
		public int CheckSize 
		{
			get { return checkLength; }
			set
			{
				if (checkLength != value)
				{
					// Remember new value
					checkLength = value;

					// ensure checks are at least a minimum size
					if (checkLength < 9) checkLength = 9;

					OnCheckSizeChanged();
					UpdateAll();

					// Redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the CheckSize value back to default.
		/// </summary>
		public void ResetCheckSize() 
		{
			this.CheckSize = 13;
		}

		/// <summary>
		/// Gets and sets the gap between start of node and check.
		/// </summary>
		[DefaultValue(1)]
		[Category("Check")]
		[Description("Pixel gap between start of node and start of check.")]
		public int CheckGap 
		{
			get { return preCheckGap; }
			set
			{
				if (preCheckGap!= value)
				{
					// Remember new value
					preCheckGap = value;
					// A negative gap becomes 0, so the check never starts before the node.
					if (preCheckGap < 0) preCheckGap = 0;

					OnCheckGapChanged();

					// Update caches
					UpdateAll();

					// Redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the CheckGap value back to default.
		/// </summary>
		public void ResetCheckGap() 
		{
			this.CheckGap = 1;
		}

		/// <summary>
		/// Gets and sets the gap between end of check and start of image.
		/// </summary>
		[Category("Check")]
		[DefaultValue(3)]
		[Description("Pixel gap between end of check and start of image.")]
		public int CheckImageGap 
		{
			get { return postCheckGap; }
			set
			{
				if (postCheckGap!= value)
				{
					// Remember new value
					postCheckGap = value;
					// A negative gap becomes 0, so the image never overlaps the check.
					if (postCheckGap < 0) postCheckGap = 0;

					OnCheckImageGapChanged();

					// Update caches
					UpdateAll();

					// Redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the CheckImageGap value back to default.
		/// </summary>
		public void ResetCheckImageGap() 
		{
			this.CheckImageGap = 3;
		}

		/// <summary>
		/// Gets and sets the check box drawing style.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(BoxStyle), "Themed")]
		[Description("Define how checkboxes are drawn.")]
		public BoxStyle CheckDrawingMode 
		{
			get { return checkBoxes; }
			set
			{
				if (checkBoxes != value)
				{
					// Remember new value
					checkBoxes = value;

					OnCheckDrawingModeChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckDrawingMode value back to default.
		/// </summary>
		public void ResetCheckDrawingMode() 
		{
			this.CheckDrawingMode = BoxStyle.Themed;
		}

		/// <summary>
		/// Gets and sets the thickness of the check border.
		/// </summary>
		[Category("Check")]
		[DefaultValue(1)]
		[Description("Width of the check border.")]
		public int CheckBorderWidth 
		{
			get { return checkBorderThickness; }
			set
			{
				if (checkBorderThickness != value)
				{
					// Remember new value
					checkBorderThickness = value;

					OnCheckBorderWidthChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckBorderWidth value back to default.
		/// </summary>
		public void ResetCheckBorderWidth() 
		{
			this.CheckBorderWidth = 1;
		}

		/// <summary>
		/// Gets and sets the color used for drawing check borders.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(Color), "ControlDarkDark")]
		[Description("Defines the color of check borders.")]
		public Color CheckBorderColor 
		{
			get { return checkBorderColor; }
			set
			{
				if (checkBorderColor != value)
				{
					// Remember new value
					checkBorderColor = value;

					// Update caches
					UpdateCheckColorCache();
					OnCheckBorderColorChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckBorderColor value back to default.
		/// </summary>
		public void ResetCheckBorderColor() 
		{
			this.CheckBorderColor = SystemColors.ControlDarkDark;
		}

		/// <summary>
		/// Gets and sets the color used for drawing check background.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(Color), "Window")]
		[Description("Defines the color inside the check box.")]
		public Color CheckInteriorColor 
		{
			get { return checkBackground; }
			set
			{
				if (checkBackground != value)
				{
					// Remember new value
					checkBackground = value;

					// Update caches
					UpdateCheckColorCache();
					OnCheckInteriorColorChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckInteriorColor value back to default.
		/// </summary>
		public void ResetCheckInteriorColor() 
		{
			this.CheckInteriorColor = SystemColors.Window;
		}

		/// <summary>
		/// Gets and sets the color used for drawing hot check background.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(Color), "Window")]
		[Description("Defines the color inside the check box when hot tracked.")]
		public Color CheckHotInteriorColor 
		{
			get { return hotCheckBackground; }
			set
			{
				if (hotCheckBackground != value)
				{
					// Remember new value
					hotCheckBackground = value;

					// Update caches
					UpdateCheckColorCache();
					OnCheckHotInteriorColorChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckHotInteriorColor value back to default.
		/// </summary>
		public void ResetCheckHotInteriorColor() 
		{
			this.CheckHotInteriorColor = SystemColors.Window;
		}

		/// <summary>
		/// Gets and sets the color used for drawing ticked color.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(Color), "ControlText")]
		[Description("Defines the ticked color inside the check box.")]
		public Color CheckTickColor 
		{
			get { return checkTick; }
			set
			{
				if (checkTick != value)
				{
					// Remember new value
					checkTick = value;

					// Update caches
					UpdateCheckColorCache();
					OnCheckTickColorChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckTickColor value back to default.
		/// </summary>
		public void ResetCheckTickColor() 
		{
			this.CheckTickColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Gets and sets the color used for drawing hot ticked color.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(Color), "ControlText")]
		[Description("Defines the ticked color inside the check box when hot tracking.")]
		public Color CheckHotTickColor 
		{
			get { return hotCheckTick; }
			set
			{
				if (hotCheckTick != value)
				{
					// Remember new value
					hotCheckTick = value;

					// Update caches
					UpdateCheckColorCache();
					OnCheckHotTickColorChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckHotTickColor value back to default.
		/// </summary>
		public void ResetCheckHotTickColor() 
		{
			this.CheckHotTickColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Gets and sets the color used for drawing mixed color.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(Color), "ControlText")]
		[Description("Defines the mixed color inside the check box.")]
		public Color CheckMixedColor 
		{
			get { return checkMixed; }
			set
			{
				if (checkMixed != value)
				{
					// Remember new value
					checkMixed = value;

					// Update caches
					UpdateCheckColorCache();
					OnCheckMixedColorChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckMixedColor value back to default.
		/// </summary>
		public void ResetCheckMixedColor() 
		{
			this.CheckMixedColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Gets and sets the color used for drawing hot mixed color.
		/// </summary>
		[Category("Check")]
		[DefaultValue(typeof(Color), "ControlText")]
		[Description("Defines the mixed color inside the check box when hot tracking.")]
		public Color CheckHotMixedColor 
		{
			get { return hotCheckMixed; }
			set
			{
				if (hotCheckMixed != value)
				{
					// Remember new value
					hotCheckMixed = value;

					// Update caches
					UpdateCheckColorCache();
					OnCheckHotMixedColorChanged();

					// Force redisplay
					RefreshDrawing();
				}
			}
		}

		/// <summary>
		/// Reset the CheckHotMixedColor value back to default.
		/// </summary>
		public void ResetCheckHotMixedColor() 
		{
			this.CheckHotMixedColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Gets and sets the scrolling granularity for the vertical scroll bar.
		/// </summary>
		[Category("Scrolling")]
		[DefaultValue(typeof(MeasureUnit), "Node")]
		[Description("Defines the vertical scrolling granularity.")]
		public MeasureUnit VerticalScrollUnit 
		{
			get { return scrollUnit; }
			set
			{
				if (scrollUnit != value)
				{
					scrollUnit = value;
					// Pixel and node units measure the offset differently, so the stored offset is
					// cleared instead of converted and the view goes back to the top.
					scrollOffset = Point.Empty;

					OnVerticalScrollUnitChanged();
						
					// Redraw
					InvalidateLayout();
				}
			}
		}

		/// <summary>
		/// Reset the VerticalScrollUnit value back to default.
		/// </summary>
		public void ResetVerticalScrollUnit() 
		{
			this.VerticalScrollUnit = MeasureUnit.Node;
		}
	}
}
