/*
 * Holds the state of a Windows Forms Control subclass: layout constants, appearance settings, GDI+
 * pens and brushes, scroll bars, timers, selection and drag state, and one backing delegate field
 * per event. Each change-notification event uses explicit add and remove accessors that lock the
 * control instance and merge or strip handlers in its own backing field. Each protected virtual
 * On...Changed method reads one backing field into a local and, if it is not null, invokes it with
 * the control as sender and EventArgs.Empty. The raiser names do not match the event names, so the
 * pairing between them is fixed only by the shared backing field. A handler runs only if it was
 * added before the matching raiser is called.
 */
namespace App.Ui.Controls 
{
	// Standard Assembly References
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Drawing.Text;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Xml.Serialization;
	using System.Drawing.Printing;
	
	[
		System.ComponentModel.DefaultProperty("ViewControllers"), 
		ToolboxBitmap(typeof(GroupedTreeView))
	]
	internal partial class GroupedTreeView : Control
	{
		#region Constant Values
		/// <summary>
		/// These private constants are fixed at compile time and visible only inside this class.
		/// DefaultButtonSize and DefaultCheckSize both hold 13 but are separate constants, so
		/// either can change without affecting the other.
		/// </summary>
		private const int DefaultNodeWidth = 120;
		private const int DefaultButtonSize = 13;
		private const int DefaultCheckSize = 13;
		private const int DefaultItemHeight = 15;
		#endregion
		
		// Class Declarations
		private static ImageList defaultImages;
		/// <summary>
		/// defaultImages above is static, so one ImageList reference is shared by every
		/// GroupedTreeView instance. The instance fields from here on have no initializer, except
		/// drawingCache, so each starts at its type default: false, 0, null, Color.Empty,
		/// Point.Empty, Rectangle.Empty or the enum value whose number is zero.
		/// </summary>
		private bool use3DBorder;
		private Size borderSize;
		private Color borderColor;
		private BorderStyle2 borderStyle;
		private Border3DStyle border3DStyle;
		private BorderPadding contentPadding;
		private ButtonBorderStyle buttonBorderStyle;
		private BoxStyle buttonBoxStyle;
		private bool showButtons;
		private int buttonWidth;
		private int buttonHeight;
		private int buttonSpacing;
		private Color buttonBackColor;
		private Color buttonForeColor;
		private Color buttonBorderColor;
		private Color buttonHoverColor;
		private LineStyle lineStyle;
		/// <summary>
		/// Pen and Brush wrap GDI+ handles and implement IDisposable. An object stored in one of
		/// these fields holds its handle until it is disposed or finalized, and replacing the field
		/// value does not dispose the old object.
		/// </summary>
		private Pen lightPen;
		private Pen darkPen;
		private Pen darkDarkPen;
		private Brush lightBrush;
		private ConnectorMode connectorMode;
		private ConnectorMode rootConnectorMode;
		private CheckHitArea checkHitArea;
		private BoxStyle checkBoxStyle;
		private int checkWidth;
		private int checkHeight;
		private int checkSpacing;
		private int checkMargin;
		private Color checkBackColor;
		private Color checkForeColor;
		private Color checkBorderColor;
		private Color checkHoverColor;
		private Color checkDisabledColor;
		private Color focusColor;
		private Color selectionColor;
		private Pen focusPen;
		private Pen selectionPen;
		private Brush hoverBrush;
		private Brush selectedBrush;
		private Brush disabledBrush;
		private Brush plusBrush;
		private Brush minusBrush;
		private Brush lineBrush;
		private Brush arrowBrush;
		private Point scrollOffset;
		/// <summary>
		/// Panel, VScrollBar and HScrollBar are ordinary Windows Forms controls. They are shown
		/// only after they are added to a Controls collection, and they start as null until
		/// created.
		/// </summary>
		private Panel cornerPanel;
		private VScrollBar verticalScrollBar;
		private HScrollBar horizontalScrollBar;
		private bool ignoreScroll;
		private bool scrollBarsVisible;
		private int fullyVisibleCount;
		private int scrollItemCount;
		private ScrollBarVisibility verticalScrollBarVisibility;
		private ScrollBarVisibility horizontalScrollBarVisibility;
		private MeasureUnit scrollUnit;
		private ImageList imageList;
		private int imageIndex;
		private int selectedImageIndex;
		private int indent;
		private int itemHeight;
		private Font groupFont;
		private bool showLines;
		private bool showRootLines;
		private bool showPlusMinus;
		private bool showCheckBoxes;
		private bool showImages;
		private bool fullRowSelect;
		private bool hotTracking;
		private bool multiSelect;
		private bool labelEdit;
		private bool hideSelection;
		private int groupIndent;
		private int groupHeight;
		private int groupSpacing;
		private int groupPadding;
		private int groupBorderWidth;
		private Color groupBackColor;
		private Color groupForeColor;
		private Color groupBorderColor;
		private Color groupGradientStartColor;
		private Color groupGradientEndColor;
		private Color groupHoverBackColor;
		private Color groupHoverForeColor;
		private Color groupSelectedColor;
		private GroupColorStyle groupColorStyle;
		private FontStyle groupFontStyle;
		private FontStyle groupHoverFontStyle;
		private GroupBorderStyle groupBorderStyle;
		private GradientColorMode groupGradientMode;
		private TextAngle groupTextAngle;
		private ClickAction groupClickAction;
		private ClickAction groupDoubleClickAction;
		/// <summary>
		/// This fully qualified System.Drawing.Text.TextRenderingHint and the short name on
		/// textRenderingHint further down refer to the same enum, which the using directive for
		/// System.Drawing.Text imports.
		/// </summary>
		private System.Drawing.Text.TextRenderingHint groupTextRenderingHint;
		private Pen gridPen;
		private int nodeIndent;
		private int nodeHeight;
		private bool showGridLines;
		private bool showNodeBorders;
		private bool useNodeGradient;
		private bool trackNodeHover;
		private Color nodeBackColor;
		private Color nodeForeColor;
		private Color nodeGradientStartColor;
		private Color nodeGradientEndColor;
		private GradientColorMode nodeGradientMode;
		private TextAngle nodeTextAngle;
		private Brush textBrush;
		private Pen linePen;
		private TreeNodeItem hotNode;
		private TreeNodeItem activeNode;
		private TreeNodeItem focusedNode;
		private Point mouseDownPoint;
		private bool isMouseDown;
		private bool isDragging;
		private bool isEditing;
		private bool isUpdating;
		private bool isInitializing;
		private bool isSorted;
		private bool allowNodeDrag;
		private bool allowNodeDrop;
		private bool scrollOnDrag;
		private bool validateNodes;
		private int updateCount;
		private int editDelay;
		private int dragThreshold;
		private string pathSeparator;
		private Color nodeHoverBackColor;
		private Color nodeHoverForeColor;
		private Color nodeSelectedBackColor;
		private Color nodeSelectedForeColor;
		private Color nodeDisabledForeColor;
		/// <summary>
		/// ContextMenu is the classic Windows Forms menu type, not ContextMenuStrip. Both menu
		/// fields start as null.
		/// </summary>
		private ContextMenu nodeContextMenu;
		private ContextMenu groupContextMenu;
		private TooltipPopup tooltipPopup;
		private FontStyle nodeFontStyle;
		private FontStyle nodeHoverFontStyle;
		private IndentStyle indentStyle;
		private ClickAction nodeClickAction;
		private ClickAction nodeDoubleClickAction;
		private TextRenderingHint textRenderingHint;
		private Brush borderBrush;
		private Brush selectedBrushValue;
		private Brush hoverBrushValue;
		/// <summary>
		/// Only System.Windows.Forms among the imported namespaces defines Timer, so these are
		/// Windows Forms timers. Their Tick handlers run on the UI thread that owns the control,
		/// and only while that thread pumps messages.
		/// </summary>
		private Timer tooltipTimer;
		private bool tooltipVisible;
		private bool tooltipsEnabled;
		private TreeNodeItem tooltipNode;
		private TreeNodeItem editNode;
		private TextBox nodeEditor;
		private Timer editTimer;
		private TreeNodeItem anchorNode;
		private ActivationMode activationMode;
		/// <summary>
		/// Hashtable is non-generic, so keys and values are object and reads need casts. Calling
		/// Add with a key that is already present throws ArgumentException, while the indexer
		/// setter overwrites the existing entry.
		/// </summary>
		private Hashtable selectedNodes;
		private TreeNodeItem pendingNode;
		private bool scrollingUp;
		private Timer scrollTimer;
		private Timer pendingActionTimer;
		private Hashtable dragData;
		private DragDropEffects dragEffect;
		private TreeNodeItem dropTargetNode;
		private Point dragStartPoint;
		private int dragOffsetX;
		private int dragOffsetY;
		private Font hotFont;
		private Font selectedFont;
		private bool invalidatePending;
		private bool needsRebuild;
		private bool isLayoutSuspended;
		private bool clientAreaValid;
		private bool contentAreaValid;
		private Rectangle clientArea;
		private Rectangle contentArea;
		private Rectangle clipArea;
		/// <summary>
		/// ArrayList is also non-generic and accepts null and duplicate entries, so a node can
		/// appear more than once unless the code adding it checks first.
		/// </summary>
		private ArrayList visibleNodes;
		private Hashtable nodeBounds;
		private Size contentSize;
		/// <summary>
		/// App.Ui.Rendering is not among the using directives, so ThemePart and ColorScheme are
		/// written with their full namespace.
		/// </summary>
		private App.Ui.Rendering.ThemePart buttonTheme;
		private App.Ui.Rendering.ThemePart checkTheme;
		private App.Ui.Rendering.ColorScheme themeCache;
		private NodeCollection nodes;
		private ITabBehavior treeBehavior;
		private ITabBehavior listBehavior;
		private ITabBehavior groupBehavior;
		private ITabPainter treePainter;
		private ITabPainter listPainter;
		private ITabPainter groupPainter;
		private ViewControllerKind viewControllerKind;
		private Color selectedInactiveColor;
		private Color selectedInactiveForeColor;
		private FontStyle nodeSelectedFontStyle;
		private bool useHotFontStyle;
		private bool useSelectedFontStyle;
		private int smallScrollChange;
		private int largeScrollChange;
		private NodeSelectionMode selectionMode;
		private TreeNodeItem anchorDragNode;
		/// <summary>
		/// drawingCache is the only instance field with an initializer. Each control gets its own
		/// empty Hashtable before any constructor body runs, so code reading it never sees null.
		/// </summary>
		private Hashtable drawingCache = new Hashtable();
		private ITabPainter alternateGroupController;
		private ITabBehavior alternateNodeController;
		private ContextMenu blankContextMenu;
		private Color boxBackground;
		private Color boxBorderColor;
		private Color boxColor;
		private int boxLength;
		private ConnectorMode boxUse;
		private BoxStyle boxVisibility;
		private Color checkBackground;
		private int checkBorderThickness;
		private BoxStyle checkBoxes;
		private int checkLength;
		private Color checkMixed;
		private CheckHitArea checkStyle;
		private Color checkTick;
		private Hashtable controlHash;
		private ITabPainter defaultGroupController;
		private ITabBehavior defaultNodeController;
		private bool groupAutoFill;
		private GradientColorMode groupBackColorMode;
		private TextAngle groupBackDirection;
		private bool groupBackGradient;
		private GroupColorStyle groupColorMode;
		private ITabPainter groupController;
		private bool groupDelayedEditing;
		private ClickAction groupExpand1;
		private ClickAction groupExpand2;
		private bool groupExpandOnDragHover;
		private bool groupExpandable;
		private int groupExtraChildBottom;
		private int groupExtraChildIndent;
		private int groupExtraChildTop;
		private int groupExtraHeight;
		private int groupExtraLeft;
		private FontStyle groupHotFontStyle;
		private bool groupHotFontUse;
		private bool groupHotTrack;
		private Color groupImageBackColor;
		private GradientColorMode groupImageBackColorMode;
		private TextAngle groupImageBackDirection;
		private bool groupImageBackGradient;
		private bool groupImageBorder;
		private bool groupImageColumn;
		private Color groupImageColumnBack;
		private int groupImageGap;
		private Color groupImageLineColor;
		private Color groupImageSelectBack;
		private bool groupImageVisible;
		private int groupImageWidth;
		private Color groupLineColor;
		private bool groupMutualExclusive;
		private bool groupSelect;
		private Color groupSelectBack;
		private Color groupSelectBackNoFocus;
		private FontStyle groupSelectFontStyle;
		private bool groupSelectFontUse;
		private Color groupSelectFore;
		private Color groupTrackBack;
		private Color groupTrackFore;
		private Color hotCheckBackground;
		private Color hotCheckMixed;
		private Color hotCheckTick;
		private bool ignoreSizeStringChanges;
		private IndentStyle indicatorStyle;
		private Color lineColor;
		private LineStyle lineType;
		private ConnectorMode lineUse;
		private int lineWidth;
		private int maximumLineIndent;
		private bool mouseWheel;
		private bool mustDrawBoxOnNodesWithNoChildren;
		private ITabBehavior nodeController;
		private bool nodeDelayedEditing;
		private bool nodeEditable;
		private ClickAction nodeExpand1;
		private ClickAction nodeExpand2;
		private bool nodeExpandOnDragHover;
		private bool nodeFullWidth;
		private bool nodeLabelEdit;
		private int nodeMaxHeight;
		private bool nodeMutualExclusive;
		private bool nodeSelect;
		private int nodeSpacing;
		private bool nodeToolTips;
		private bool nodeToolTipsUse;
		private int postCheckGap;
		private int preCheckGap;
		private Panel scrollPanel;
		/// <summary>
		/// Backing store for ViewControllersChanged. A null value means there are no subscribers,
		/// and OnViewControllersChanged checks for exactly that before invoking.
		/// </summary>
		private EventHandler viewControllersChangedHandler;
		/// <summary>
		/// Each propertyChangedNHandler field backs the PropertyChangedN event with the same
		/// number. The numbering runs 1 through 9, then 102 upward in steps of 10 to 462, so there
		/// is no field 10 or 11.
		/// </summary>
		private EventHandler propertyChanged1Handler;
		private EventHandler propertyChanged2Handler;
		private EventHandler propertyChanged3Handler;
		private EventHandler propertyChanged4Handler;
		private EventHandler propertyChanged5Handler;
		private EventHandler propertyChanged6Handler;
		private EventHandler propertyChanged7Handler;
		private EventHandler propertyChanged8Handler;
		private EventHandler propertyChanged9Handler;
		private EventHandler propertyChanged102Handler;
		private EventHandler propertyChanged112Handler;
		private EventHandler propertyChanged122Handler;
		private EventHandler propertyChanged132Handler;
		private EventHandler propertyChanged142Handler;
		private EventHandler propertyChanged152Handler;
		private EventHandler propertyChanged162Handler;
		private EventHandler propertyChanged172Handler;
		private EventHandler propertyChanged182Handler;
		private EventHandler propertyChanged192Handler;
		private EventHandler propertyChanged202Handler;
		private EventHandler propertyChanged212Handler;
		private EventHandler propertyChanged222Handler;
		private EventHandler propertyChanged232Handler;
		private EventHandler propertyChanged242Handler;
		private EventHandler propertyChanged252Handler;
		private EventHandler propertyChanged262Handler;
		private EventHandler propertyChanged272Handler;
		private EventHandler propertyChanged282Handler;
		private EventHandler propertyChanged292Handler;
		private EventHandler propertyChanged302Handler;
		private EventHandler propertyChanged312Handler;
		private EventHandler propertyChanged322Handler;
		private EventHandler propertyChanged332Handler;
		private EventHandler propertyChanged342Handler;
		private EventHandler propertyChanged352Handler;
		private EventHandler propertyChanged362Handler;
		private EventHandler propertyChanged372Handler;
		private EventHandler propertyChanged382Handler;
		private EventHandler propertyChanged392Handler;
		private EventHandler propertyChanged402Handler;
		private EventHandler propertyChanged412Handler;
		private EventHandler propertyChanged422Handler;
		private EventHandler propertyChanged432Handler;
		private EventHandler propertyChanged442Handler;
		private EventHandler propertyChanged452Handler;
		private EventHandler propertyChanged462Handler;
		private EventHandler eventHandler48;
		private EventHandler eventHandler49;
		private EventHandler eventHandler50;
		private EventHandler eventHandler51;
		private EventHandler eventHandler52;
		private EventHandler eventHandler53;
		private EventHandler eventHandler54;
		private EventHandler eventHandler55;
		private EventHandler eventHandler56;
		private EventHandler eventHandler57;
		private EventHandler eventHandler58;
		private EventHandler eventHandler59;
		private EventHandler eventHandler60;
		private EventHandler eventHandler61;
		private EventHandler eventHandler62;
		private EventHandler eventHandler63;
		private EventHandler eventHandler64;
		private EventHandler eventHandler65;
		private EventHandler eventHandler66;
		private EventHandler eventHandler67;
		private EventHandler eventHandler68;
		private EventHandler eventHandler69;
		private EventHandler eventHandler70;
		private EventHandler eventHandler71;
		private EventHandler eventHandler72;
		private EventHandler eventHandler73;
		private EventHandler eventHandler74;
		private EventHandler eventHandler75;
		private EventHandler eventHandler76;
		private EventHandler eventHandler77;
		private EventHandler eventHandler78;
		private EventHandler eventHandler79;
		private EventHandler eventHandler80;
		private EventHandler eventHandler81;
		private EventHandler eventHandler82;
		private EventHandler eventHandler83;
		private EventHandler eventHandler84;
		private EventHandler eventHandler85;
		private EventHandler eventHandler86;
		private EventHandler eventHandler87;
		private EventHandler eventHandler88;
		private EventHandler eventHandler89;
		private EventHandler eventHandler90;
		private EventHandler eventHandler91;
		private EventHandler eventHandler92;
		private EventHandler eventHandler93;
		private EventHandler eventHandler94;
		private EventHandler eventHandler95;
		private EventHandler eventHandler96;
		private EventHandler eventHandler97;
		private EventHandler eventHandler98;
		private EventHandler eventHandler99;
		private EventHandler eventHandler100;
		private EventHandler eventHandler101;
		private EventHandler eventHandler102;
		private EventHandler eventHandler103;
		private EventHandler eventHandler104;
		private EventHandler eventHandler105;
		private EventHandler eventHandler106;
		private EventHandler eventHandler107;
		private EventHandler eventHandler108;
		private EventHandler eventHandler109;
		private EventHandler eventHandler110;
		private EventHandler eventHandler111;
		private EventHandler eventHandler112;
		private EventHandler eventHandler113;
		private DragEventHandler dragHandler1;
		private EventHandler eventHandler114;
		private DragEventHandler dragHandler2;
		private DragEventHandler dragHandler3;
		private NodeEventHandler nodeHandler1;
		private NodeActionHandler actionHandler1;
		private NodeEventHandler nodeHandler2;
		private NodeEventHandler nodeHandler3;
		private NodeCheckEventHandler checkHandler;
		private NodeActionHandler2 action2Handler1;
		private NodeActionHandler actionHandler2;
		private NodeActionHandler actionHandler3;
		private NodeActionHandler2 action2Handler2;
		private NodeActionHandler actionHandler4;
		private NodeActionHandler2 action2Handler3;
		private NodeActionHandler actionHandler5;
		private NodeActionHandler2 action2Handler4;
		private NodeActionHandler actionHandler6;
		private NodeChangeHandler changeHandler1;
		private NodeChangeHandler changeHandler2;
		private NodeActionHandler2 action2Handler5;
		private CancelEventHandler cancelHandler;
		private NodeEventHandler nodeHandler4;
		private NodeActionHandler actionHandler7;
		private NodeEventHandler nodeHandler5;
		private NodeEventHandler nodeHandler6;
		
		#region Property Changed Events
		
		/// <summary>
		/// The event uses explicit accessors, so its delegate lives in
		/// viewControllersChangedHandler rather than in a compiler-generated field. The Category
		/// attribute lists it under Property Changed in the designer's event grid.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler ViewControllersChanged
		{
			// MethodImplOptions.Synchronized on an instance accessor locks this control object for
			// the duration of the call. Without the lock, two threads subscribing at once could
			// both read the old delegate, and one of the two combinations would be lost.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// When the field is null, Delegate.Combine returns value itself; otherwise it
				// appends value to the invocation list. Subscribing the same handler twice makes
				// it run twice per raise. The cast is needed because Combine returns the base
				// Delegate type.
				viewControllersChangedHandler = (EventHandler) Delegate.Combine(viewControllersChangedHandler, value);
			}
			// The lock taken here is the control instance itself. Any other code that does
			// lock(this) on the same control therefore contends with every subscribe and
			// unsubscribe.
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				// Delegate.Remove drops only the last occurrence of value. A handler that was
				// never added leaves the field unchanged, and removing the sole handler sets the
				// field back to null, which the raiser reads as no subscribers.
				viewControllersChangedHandler = (EventHandler) Delegate.Remove(viewControllersChangedHandler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnNodeContextMenuChanged through propertyChanged1Handler. Subscribers receive
		/// only the control and EventArgs.Empty, so they must read any new value from the control
		/// itself.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged1
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Same pattern as the accessors above: the combine runs under the instance lock.
				// The result is written back to the field, because delegates are immutable and
				// Combine builds a new list.
				propertyChanged1Handler = (EventHandler) Delegate.Combine(propertyChanged1Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged1Handler = (EventHandler) Delegate.Remove(propertyChanged1Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnBackgroundContextMenuChanged, which reads propertyChanged2Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged2
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged2Handler = (EventHandler) Delegate.Combine(propertyChanged2Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged2Handler = (EventHandler) Delegate.Remove(propertyChanged2Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnPathDelimiterChanged through propertyChanged3Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged3
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged3Handler = (EventHandler) Delegate.Combine(propertyChanged3Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged3Handler = (EventHandler) Delegate.Remove(propertyChanged3Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnLineWidthChanged through propertyChanged4Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged4
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged4Handler = (EventHandler) Delegate.Combine(propertyChanged4Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged4Handler = (EventHandler) Delegate.Remove(propertyChanged4Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnLineColorChanged through propertyChanged5Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged5
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged5Handler = (EventHandler) Delegate.Combine(propertyChanged5Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged5Handler = (EventHandler) Delegate.Remove(propertyChanged5Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnLineStyleChanged through propertyChanged6Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged6
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged6Handler = (EventHandler) Delegate.Combine(propertyChanged6Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged6Handler = (EventHandler) Delegate.Remove(propertyChanged6Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnBoxLengthChanged through propertyChanged7Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged7
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged7Handler = (EventHandler) Delegate.Combine(propertyChanged7Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged7Handler = (EventHandler) Delegate.Remove(propertyChanged7Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnBoxDrawingModeChanged through propertyChanged8Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged8
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged8Handler = (EventHandler) Delegate.Combine(propertyChanged8Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged8Handler = (EventHandler) Delegate.Remove(propertyChanged8Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnShowBoxWithoutChildrenChanged through propertyChanged9Handler. This is the
		/// last single-digit event; the next one is numbered 102.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged9
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged9Handler = (EventHandler) Delegate.Combine(propertyChanged9Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged9Handler = (EventHandler) Delegate.Remove(propertyChanged9Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnBoxSignColorChanged through propertyChanged102Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged102
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged102Handler = (EventHandler) Delegate.Combine(propertyChanged102Handler, value);
			}
			// Removal takes the same instance lock as addition, so a remove cannot interleave with
			// an add on another thread and restore a handler that was just dropped.
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged102Handler = (EventHandler) Delegate.Remove(propertyChanged102Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnBoxBorderColorChanged through propertyChanged112Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged112
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged112Handler = (EventHandler) Delegate.Combine(propertyChanged112Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged112Handler = (EventHandler) Delegate.Remove(propertyChanged112Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnBoxFillColorChanged through propertyChanged122Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged122
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged122Handler = (EventHandler) Delegate.Combine(propertyChanged122Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged122Handler = (EventHandler) Delegate.Remove(propertyChanged122Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnBoxDisplayModeChanged through propertyChanged132Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged132
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged132Handler = (EventHandler) Delegate.Combine(propertyChanged132Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged132Handler = (EventHandler) Delegate.Remove(propertyChanged132Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnLineDisplayModeChanged through propertyChanged142Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged142
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged142Handler = (EventHandler) Delegate.Combine(propertyChanged142Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged142Handler = (EventHandler) Delegate.Remove(propertyChanged142Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnLinesColumnWidthChanged through propertyChanged152Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged152
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged152Handler = (EventHandler) Delegate.Combine(propertyChanged152Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged152Handler = (EventHandler) Delegate.Remove(propertyChanged152Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckStyleChanged through propertyChanged162Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged162
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged162Handler = (EventHandler) Delegate.Combine(propertyChanged162Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged162Handler = (EventHandler) Delegate.Remove(propertyChanged162Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckSizeChanged through propertyChanged172Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged172
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged172Handler = (EventHandler) Delegate.Combine(propertyChanged172Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged172Handler = (EventHandler) Delegate.Remove(propertyChanged172Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckGapChanged through propertyChanged182Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged182
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged182Handler = (EventHandler) Delegate.Combine(propertyChanged182Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged182Handler = (EventHandler) Delegate.Remove(propertyChanged182Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckImageGapChanged through propertyChanged192Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged192
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged192Handler = (EventHandler) Delegate.Combine(propertyChanged192Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged192Handler = (EventHandler) Delegate.Remove(propertyChanged192Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckDrawingModeChanged through propertyChanged202Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged202
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// If value is a delegate of a type other than EventHandler, the compiler rejects
				// the subscription, so Combine always sees matching delegate types here.
				propertyChanged202Handler = (EventHandler) Delegate.Combine(propertyChanged202Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged202Handler = (EventHandler) Delegate.Remove(propertyChanged202Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckBorderWidthChanged through propertyChanged212Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged212
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged212Handler = (EventHandler) Delegate.Combine(propertyChanged212Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged212Handler = (EventHandler) Delegate.Remove(propertyChanged212Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckBorderColorChanged through propertyChanged222Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged222
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged222Handler = (EventHandler) Delegate.Combine(propertyChanged222Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged222Handler = (EventHandler) Delegate.Remove(propertyChanged222Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckInteriorColorChanged through propertyChanged232Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged232
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged232Handler = (EventHandler) Delegate.Combine(propertyChanged232Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged232Handler = (EventHandler) Delegate.Remove(propertyChanged232Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckHotInteriorColorChanged through propertyChanged242Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged242
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged242Handler = (EventHandler) Delegate.Combine(propertyChanged242Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged242Handler = (EventHandler) Delegate.Remove(propertyChanged242Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckTickColorChanged through propertyChanged252Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged252
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged252Handler = (EventHandler) Delegate.Combine(propertyChanged252Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged252Handler = (EventHandler) Delegate.Remove(propertyChanged252Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckHotTickColorChanged through propertyChanged262Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged262
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged262Handler = (EventHandler) Delegate.Combine(propertyChanged262Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged262Handler = (EventHandler) Delegate.Remove(propertyChanged262Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckMixedColorChanged through propertyChanged272Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged272
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged272Handler = (EventHandler) Delegate.Combine(propertyChanged272Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged272Handler = (EventHandler) Delegate.Remove(propertyChanged272Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnCheckHotMixedColorChanged through propertyChanged282Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged282
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged282Handler = (EventHandler) Delegate.Combine(propertyChanged282Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged282Handler = (EventHandler) Delegate.Remove(propertyChanged282Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnVerticalScrollUnitChanged through propertyChanged292Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged292
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged292Handler = (EventHandler) Delegate.Combine(propertyChanged292Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged292Handler = (EventHandler) Delegate.Remove(propertyChanged292Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnTextRenderingHintChanged through propertyChanged302Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged302
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged302Handler = (EventHandler) Delegate.Combine(propertyChanged302Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged302Handler = (EventHandler) Delegate.Remove(propertyChanged302Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnNodeForeColorChanged through propertyChanged312Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged312
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged312Handler = (EventHandler) Delegate.Combine(propertyChanged312Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged312Handler = (EventHandler) Delegate.Remove(propertyChanged312Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnNodeBackColorChanged through propertyChanged322Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged322
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged322Handler = (EventHandler) Delegate.Combine(propertyChanged322Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged322Handler = (EventHandler) Delegate.Remove(propertyChanged322Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnHotTrackColorChanged through propertyChanged332Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged332
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged332Handler = (EventHandler) Delegate.Combine(propertyChanged332Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged332Handler = (EventHandler) Delegate.Remove(propertyChanged332Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnHotTrackForeColorChanged through propertyChanged342Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged342
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged342Handler = (EventHandler) Delegate.Combine(propertyChanged342Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged342Handler = (EventHandler) Delegate.Remove(propertyChanged342Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnSelectedColorChanged through propertyChanged352Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged352
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged352Handler = (EventHandler) Delegate.Combine(propertyChanged352Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged352Handler = (EventHandler) Delegate.Remove(propertyChanged352Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnSelectedInactiveColorChanged through propertyChanged362Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged362
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged362Handler = (EventHandler) Delegate.Combine(propertyChanged362Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged362Handler = (EventHandler) Delegate.Remove(propertyChanged362Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnSelectedForeColorChanged through propertyChanged372Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged372
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged372Handler = (EventHandler) Delegate.Combine(propertyChanged372Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged372Handler = (EventHandler) Delegate.Remove(propertyChanged372Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnSelectedInactiveForeColorChanged through propertyChanged382Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged382
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged382Handler = (EventHandler) Delegate.Combine(propertyChanged382Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged382Handler = (EventHandler) Delegate.Remove(propertyChanged382Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnNodeHotFontStyleChanged through propertyChanged392Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged392
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged392Handler = (EventHandler) Delegate.Combine(propertyChanged392Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged392Handler = (EventHandler) Delegate.Remove(propertyChanged392Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnNodeSelectedFontStyleChanged through propertyChanged402Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged402
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged402Handler = (EventHandler) Delegate.Combine(propertyChanged402Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged402Handler = (EventHandler) Delegate.Remove(propertyChanged402Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnUseHotFontStyleChanged through propertyChanged412Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged412
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged412Handler = (EventHandler) Delegate.Combine(propertyChanged412Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged412Handler = (EventHandler) Delegate.Remove(propertyChanged412Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnUseSelectedFontStyleChanged through propertyChanged422Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged422
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged422Handler = (EventHandler) Delegate.Combine(propertyChanged422Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged422Handler = (EventHandler) Delegate.Remove(propertyChanged422Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnSmallScrollChangeChanged through propertyChanged432Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged432
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged432Handler = (EventHandler) Delegate.Combine(propertyChanged432Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged432Handler = (EventHandler) Delegate.Remove(propertyChanged432Handler, value);
			}
		}
		
		/// <summary>
		/// Raised by OnLargeScrollChangeChanged through propertyChanged442Handler.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged442
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged442Handler = (EventHandler) Delegate.Combine(propertyChanged442Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged442Handler = (EventHandler) Delegate.Remove(propertyChanged442Handler, value);
			}
		}
		
		/// <summary>
		/// Backed by propertyChanged452Handler and built with the same locked combine and remove
		/// pattern as the events above.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event EventHandler PropertyChanged452
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				propertyChanged452Handler = (EventHandler) Delegate.Combine(propertyChanged452Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged452Handler = (EventHandler) Delegate.Remove(propertyChanged452Handler, value);
			}
		}
		
		/// <summary>
		/// System.EventHandler is written in full here, but it is the same type as the EventHandler
		/// used elsewhere, so this event behaves exactly like the others.
		/// </summary>
		[
			Category("Property Changed")
		]
		public event System.EventHandler PropertyChanged462
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add 
			{
				propertyChanged462Handler = (System.EventHandler) Delegate.Combine(propertyChanged462Handler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				propertyChanged462Handler = (System.EventHandler) Delegate.Remove(propertyChanged462Handler, value);
			}
		}
		
		#endregion
		#region Property change raisers
		/// <summary>
		/// The field is copied into a local before the null check because delegates are immutable.
		/// If another thread removes the last handler between the check and the call, the local
		/// still holds the old list, so the call cannot throw NullReferenceException. Handlers run
		/// synchronously on the caller's thread in subscription order, and an exception from one
		/// skips the rest and propagates to whoever called this method.
		/// </summary>
		protected virtual void OnViewControllersChanged() { EventHandler handler = viewControllersChangedHandler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// The invocation happens only in this base body. An override that does not call base
		/// therefore stops PropertyChanged1 from reaching its subscribers.
		/// </summary>
		protected virtual void OnNodeContextMenuChanged() { EventHandler handler = propertyChanged1Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// No lock is taken when reading, unlike add and remove. The single field read is atomic,
		/// so the raiser sees either the list before a concurrent subscription or the list after
		/// it.
		/// </summary>
		protected virtual void OnBackgroundContextMenuChanged() { EventHandler handler = propertyChanged2Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// PropertyChanged3 is the event raised here, even though the method name mentions a path
		/// delimiter. Subscribe to PropertyChanged3 to observe this call.
		/// </summary>
		protected virtual void OnPathDelimiterChanged() { EventHandler handler = propertyChanged3Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// A handler added while this call is running is not invoked until the next raise, because
		/// the local snapshot was taken before the call started.
		/// </summary>
		protected virtual void OnLineWidthChanged() { EventHandler handler = propertyChanged4Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// A handler removed while this call is running can still be invoked once, since the
		/// snapshot taken above still contains it.
		/// </summary>
		protected virtual void OnLineColorChanged() { EventHandler handler = propertyChanged5Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnLineStyleChanged() { EventHandler handler = propertyChanged6Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnBoxLengthChanged() { EventHandler handler = propertyChanged7Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// If the same handler was subscribed twice, it runs twice here, once for each occurrence
		/// in the invocation list.
		/// </summary>
		protected virtual void OnBoxDrawingModeChanged() { EventHandler handler = propertyChanged8Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// This is the last raiser for the single-digit events. Every raiser after this one targets
		/// a field numbered 102 or higher.
		/// </summary>
		protected virtual void OnShowBoxWithoutChildrenChanged() { EventHandler handler = propertyChanged9Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnBoxSignColorChanged() { EventHandler handler = propertyChanged102Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnBoxBorderColorChanged() { EventHandler handler = propertyChanged112Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnBoxFillColorChanged() { EventHandler handler = propertyChanged122Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnBoxDisplayModeChanged() { EventHandler handler = propertyChanged132Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnLineDisplayModeChanged() { EventHandler handler = propertyChanged142Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnLinesColumnWidthChanged() { EventHandler handler = propertyChanged152Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// The raisers from here through OnCheckHotMixedColorChanged target fields 162 to 282 in
		/// steps of 10, in the same order as the events are declared above.
		/// </summary>
		protected virtual void OnCheckStyleChanged() { EventHandler handler = propertyChanged162Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckSizeChanged() { EventHandler handler = propertyChanged172Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckGapChanged() { EventHandler handler = propertyChanged182Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckImageGapChanged() { EventHandler handler = propertyChanged192Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckDrawingModeChanged() { EventHandler handler = propertyChanged202Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckBorderWidthChanged() { EventHandler handler = propertyChanged212Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckBorderColorChanged() { EventHandler handler = propertyChanged222Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckInteriorColorChanged() { EventHandler handler = propertyChanged232Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckHotInteriorColorChanged() { EventHandler handler = propertyChanged242Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckTickColorChanged() { EventHandler handler = propertyChanged252Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckHotTickColorChanged() { EventHandler handler = propertyChanged262Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckMixedColorChanged() { EventHandler handler = propertyChanged272Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnCheckHotMixedColorChanged() { EventHandler handler = propertyChanged282Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// OnVerticalScrollUnitChanged fires PropertyChanged292. The name does not appear in the
		/// event name, so the backing field is the only link between them.
		/// </summary>
		protected virtual void OnVerticalScrollUnitChanged() { EventHandler handler = propertyChanged292Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// Raises PropertyChanged302 with EventArgs.Empty. Subscribers must read the current hint
		/// from the control, because the arguments carry no value.
		/// </summary>
		protected virtual void OnTextRenderingHintChanged() { EventHandler handler = propertyChanged302Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnNodeForeColorChanged() { EventHandler handler = propertyChanged312Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnNodeBackColorChanged() { EventHandler handler = propertyChanged322Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnHotTrackColorChanged() { EventHandler handler = propertyChanged332Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnHotTrackForeColorChanged() { EventHandler handler = propertyChanged342Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// From here the raisers pair active and inactive selection colors: 352 and 362 for back
		/// colors, 372 and 382 for fore colors.
		/// </summary>
		protected virtual void OnSelectedColorChanged() { EventHandler handler = propertyChanged352Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnSelectedInactiveColorChanged() { EventHandler handler = propertyChanged362Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnSelectedForeColorChanged() { EventHandler handler = propertyChanged372Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnSelectedInactiveForeColorChanged() { EventHandler handler = propertyChanged382Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// Font-style raisers come next: 392 for hot and 402 for selected, followed by 412 and 422
		/// for the flags that switch those styles on.
		/// </summary>
		protected virtual void OnNodeHotFontStyleChanged() { EventHandler handler = propertyChanged392Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnNodeSelectedFontStyleChanged() { EventHandler handler = propertyChanged402Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnUseHotFontStyleChanged() { EventHandler handler = propertyChanged412Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnUseSelectedFontStyleChanged() { EventHandler handler = propertyChanged422Handler; if (handler != null) handler(this, EventArgs.Empty); }
		/// <summary>
		/// The scroll-step raisers close the list: small change fires PropertyChanged432 and large
		/// change fires PropertyChanged442.
		/// </summary>
		protected virtual void OnSmallScrollChangeChanged() { EventHandler handler = propertyChanged432Handler; if (handler != null) handler(this, EventArgs.Empty); }
		protected virtual void OnLargeScrollChangeChanged() { EventHandler handler = propertyChanged442Handler; if (handler != null) handler(this, EventArgs.Empty); }
		#endregion
	}
}
