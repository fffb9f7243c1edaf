/*
 * Provides a panel with a title bar docked against one edge that can be pinned open or collapsed
 * to just the title bar, and that can slide its content out while the pointer hovers and back in
 * after it leaves. An inner container carries the title bar and the public content Panel, and
 * LayoutChildren places both inside the border from the shared length, edge, expanded and sliding
 * state. Hover and leave timers are fed by the title bar's mouse events and by an application-wide
 * mouse-move filter, and they start a slide timer whose ticks resize the control step by step.
 * Most appearance properties forward to the title bar, and most of its events are re-raised with
 * this control as the sender.
 */
namespace App.Ui.Controls {
   using System;
   using System.Drawing;
   using System.ComponentModel;
   using System.Windows.Forms;
   using App.Ui.Rendering;
   
   /// <summary>
   /// The control takes part in designer initialization through ISupportInitialize, so layout can
   /// be held back until all properties are set. It also registers itself as an application message
   /// filter so it can see mouse moves outside its own bounds.
   /// </summary>
   [DefaultEvent("TitleBarTextChanged")]
   [DefaultProperty("TitleBarText")]
   [ToolboxBitmap( typeof( SlidingTitleBar ) )]
   internal class SlidingTitleBar : Control, ISupportInitialize, IMessageFilter {
      /// <summary>
      /// Window message id for mouse moves; PreFilterMessage reacts only to this one.
      /// </summary>
      private const int WM_MOUSEMOVE = 0x0200;
      private const int WM_SETREDRAW = 0x000B;
      
      /// <summary>
      /// True between BeginInit and EndInit. While it is set, LayoutChildren returns at once, so a
      /// burst of property resets does not lay out the children again and again.
      /// </summary>
      private bool initializing;
      
      /// <summary>
      /// Pinned state behind Open. When false the control normally shows only its title bar, but
      /// hovering can still slide the panel out without changing this flag.
      /// </summary>
      private bool open;
      private bool showArrows;
      
      /// <summary>
      /// Whether the panel is shown or is sliding out. It matches open after the Open setter runs,
      /// and differs from it only while a closed control is peeked open by hovering. Each slide
      /// tick reads it to decide the direction.
      /// </summary>
      private bool expanded;
      /// <summary>
      /// Thickness of the title bar across its edge: the height for Top and Bottom, the width for
      /// Left and Right. LayoutChildren caps it at the container's size.
      /// </summary>
      private int length;
      
      private Side edge;
      /// <summary>
      /// Public content panel. Its last laid-out size is kept while collapsed and is the distance
      /// each slide covers.
      /// </summary>
      private Panel panel;
      /// <summary>
      /// Inner panel inset by the border. It carries both the title bar and the content panel, and
      /// LayoutChildren sizes it first.
      /// </summary>
      private Panel container;
      private TitleBar titleBar;
      
      private BorderStyle borderStyle;
      private Color borderColor;
      /// <summary>
      /// Border thickness derived from BorderStyle, empty for None. It insets the container and is
      /// added twice to the collapsed size during slides.
      /// </summary>
      private Size borderSize;
      
      /// <summary>
      /// True while the slide timer animates. It makes LayoutChildren keep the panel's size and
      /// only move it, and it is cleared on the last step.
      /// </summary>
      private bool sliding;
      /// <summary>
      /// Set once the leave timer has been started, so repeated mouse moves outside the bounds do
      /// not restart it. The leave tick checks it, so a cancelled leave does nothing.
      /// </summary>
      private bool leavePending;
      /// <summary>
      /// Set when the hover timer starts. The hover tick slides out only while it is still set, so
      /// leaving the title bar before the delay ends cancels the slide.
      /// </summary>
      private bool hoverPending;
      private bool slideOnHover;
      /// <summary>
      /// Current step of the slide, counted up from 0 by each tick; reaching slideSteps ends the
      /// animation. The Open setter and CollapseSlide set it one short of the end, so a single
      /// direct tick jumps to the final size.
      /// </summary>
      private int slideStep;
      private int slideSteps;
      /// <summary>
      /// Total slide time in milliseconds, split evenly over slideSteps to give the slide timer's
      /// interval.
      /// </summary>
      private int slideDuration;
      
      /// <summary>
      /// Drives the step animation; its interval is recomputed each time a slide starts.
      /// </summary>
      private Timer slideTimer;
      /// <summary>
      /// The leave and hover timers share the HoverDelay interval, and each stops itself on its
      /// first tick, so they act as one-shot delays.
      /// </summary>
      private Timer leaveTimer;
      private Timer hoverTimer;
      
      /// <summary>
      /// Backing delegates for the events below. Each event stores handlers through explicit add
      /// and remove accessors, and the matching On method raises it with this control as the
      /// sender.
      /// </summary>
      private EventHandler edgeChanged;
      private EventHandler showArrowsChanged;
      private EventHandler lengthChanged;
      private EventHandler openChanged;
      private EventHandler slideOnHoverChanged;
      private EventHandler slideStepsChanged;
      private EventHandler slideDurationChanged;
      private EventHandler hoverDelayChanged;
      private EventHandler borderStyleChanged;
      private EventHandler borderColorChanged;
      private EventHandler titleTextChanged;
      private EventHandler titleBarLayoutChanged;
      private EventHandler titleForeColorChanged;
      private EventHandler titleBackColorChanged;
      private EventHandler titleBarIconChanged;
      private EventHandler titleBarFontChanged;
      private EventHandler titleBarMouseEnter;
      private EventHandler titleBarMouseLeave;
      private EventHandler titleBarKeyDown;
      private EventHandler titleBarKeyUp;
      private EventHandler titleBarClick;
      private EventHandler titleBarDoubleClick;
      private EventHandler titleBarRightClick;
      private EventHandler titleBarGotFocus;
      private EventHandler titleBarLostFocus;
      private EventHandler titleBarEnabledChanged;
      private EventHandler titleBarVisibleChanged;
      private EventHandler titleBarResize;
      private EventHandler titleBarMove;
      private EventHandler titleBarDragEnter;
      private EventHandler titleBarDragLeave;
      private EventHandler titleBarDragOver;
      private EventHandler titleBarDragDrop;
      private EventHandler titleBarMouseWheel;
      private EventHandler titleBarPaint;
      private EventHandler titleBarInvalidated;
      private EventHandler titleBarHelpRequested;
      private EventHandler titleBarScroll;
      private EventHandler titleBarLocationChanged;
      private EventHandler titleBarSizeChanged;
      private EventHandler titleBarHandleCreated;
      
      /// <summary>
      /// Raised after Edge changes, once the title bar has been re-docked, laid out and given its
      /// new arrow.
      /// </summary>
      [Category("SlidingTitleBar")]
      public event EventHandler EdgeChanged {
         add { edgeChanged += value; }
         remove { edgeChanged -= value; }
      }
      
      [Category("SlidingTitleBar")]
      public event EventHandler ShowArrowsChanged {
         add { showArrowsChanged += value; }
         remove { showArrowsChanged -= value; }
      }
      
      [Category("SlidingTitleBar")]
      public event EventHandler LengthChanged {
         add { lengthChanged += value; }
         remove { lengthChanged -= value; }
      }
      
      /// <summary>
      /// Raised by the Open setter after the size has already jumped to its final value. Changing
      /// Edge while closed raises it twice: once for the temporary open and once for closing again.
      /// </summary>
      [Category("SlidingTitleBar")]
      public event EventHandler OpenChanged {
         add { openChanged += value; }
         remove { openChanged -= value; }
      }
      
      [Category("SlidingTitleBar")]
      public event EventHandler SlideOnHoverChanged {
         add { slideOnHoverChanged += value; }
         remove { slideOnHoverChanged -= value; }
      }
      
      [Category("SlidingTitleBar")]
      public event EventHandler SlideStepsChanged {
         add { slideStepsChanged += value; }
         remove { slideStepsChanged -= value; }
      }
      
      [Category("SlidingTitleBar")]
      public event EventHandler SlideDurationChanged {
         add { slideDurationChanged += value; }
         remove { slideDurationChanged -= value; }
      }
      
      [Category("SlidingTitleBar")]
      public event EventHandler HoverDelayChanged {
         add { hoverDelayChanged += value; }
         remove { hoverDelayChanged -= value; }
      }
      
      [ Category("Appearance") ]
      public event EventHandler BorderStyleChanged {
         add { borderStyleChanged += value; }
         remove { borderStyleChanged -= value; }
      }

      [ Category("Appearance") ]
      public event EventHandler BorderColorChanged {
         add { borderColorChanged += value; }
         remove { borderColorChanged -= value; }
      }

      /// <summary>
      /// The TitleBar group of events re-raises the inner title bar's events through the handlers
      /// wired in CreateTitleBar, replacing the sender with this control.
      /// </summary>
      [Category("TitleBar")]
      public event EventHandler TitleTextChanged {
         add { titleTextChanged += value; }
         remove { titleTextChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarLayoutChanged {
         add { titleBarLayoutChanged += value; }
         remove { titleBarLayoutChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleForeColorChanged {
         add { titleForeColorChanged += value; }
         remove { titleForeColorChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBackColorChanged {
         add { titleBackColorChanged += value; }
         remove { titleBackColorChanged -= value; }
      }

      [Category("TitleBar")]
      public event EventHandler TitleBarIconChanged {
         add { titleBarIconChanged += value; }
         remove { titleBarIconChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarFontChanged {
         add { titleBarFontChanged += value; }
         remove { titleBarFontChanged -= value; }
      }

      [Category("TitleBar")]
      public event EventHandler TitleBarMouseEnter {
         add { titleBarMouseEnter += value; }
         remove { titleBarMouseEnter -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarMouseLeave {
         add { titleBarMouseLeave += value; }
         remove { titleBarMouseLeave -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarKeyDown {
         add { titleBarKeyDown += value; }
         remove { titleBarKeyDown -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarKeyUp {
         add { titleBarKeyUp += value; }
         remove { titleBarKeyUp -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarClick {
         add { titleBarClick += value; }
         remove { titleBarClick -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarDoubleClick {
         add { titleBarDoubleClick += value; }
         remove { titleBarDoubleClick -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarRightClick {
         add { titleBarRightClick += value; }
         remove { titleBarRightClick -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarGotFocus {
         add { titleBarGotFocus += value; }
         remove { titleBarGotFocus -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarLostFocus {
         add { titleBarLostFocus += value; }
         remove { titleBarLostFocus -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarEnabledChanged {
         add { titleBarEnabledChanged += value; }
         remove { titleBarEnabledChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarVisibleChanged {
         add { titleBarVisibleChanged += value; }
         remove { titleBarVisibleChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarResize {
         add { titleBarResize += value; }
         remove { titleBarResize -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarMove {
         add { titleBarMove += value; }
         remove { titleBarMove -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarDragEnter {
         add { titleBarDragEnter += value; }
         remove { titleBarDragEnter -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarDragLeave {
         add { titleBarDragLeave += value; }
         remove { titleBarDragLeave -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarDragOver {
         add { titleBarDragOver += value; }
         remove { titleBarDragOver -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarDragDrop {
         add { titleBarDragDrop += value; }
         remove { titleBarDragDrop -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarMouseWheel {
         add { titleBarMouseWheel += value; }
         remove { titleBarMouseWheel -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarPaint {
         add { titleBarPaint += value; }
         remove { titleBarPaint -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarInvalidated {
         add { titleBarInvalidated += value; }
         remove { titleBarInvalidated -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarHelpRequested {
         add { titleBarHelpRequested += value; }
         remove { titleBarHelpRequested -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarScroll {
         add { titleBarScroll += value; }
         remove { titleBarScroll -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarLocationChanged {
         add { titleBarLocationChanged += value; }
         remove { titleBarLocationChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarSizeChanged {
         add { titleBarSizeChanged += value; }
         remove { titleBarSizeChanged -= value; }
      }
      
      [Category("TitleBar")]
      public event EventHandler TitleBarHandleCreated {
         add { titleBarHandleCreated += value; }
         remove { titleBarHandleCreated -= value; }
      }

      /// <summary>
      /// Builds the child controls, resets the properties to their defaults while layout is held
      /// back, lays out, and then starts listening to application messages.
      /// </summary>
      public SlidingTitleBar() : base() {
         App.Ui.Rendering.Bootstrap.Initialize();
         
         // This control paints in WM_PAINT into a double buffer. A resize repaints the whole
         // client area, so the border drawn in OnPaint follows the new size.
         SetStyle( ControlStyles.UserPaint, true );
         SetStyle( ControlStyles.ResizeRedraw, true );
         SetStyle( ControlStyles.AllPaintingInWmPaint, true );
         SetStyle( ControlStyles.DoubleBuffer, true );
         
         // Both flags start true, so ResetOpen below finds nothing to change and the control
         // starts open without running a slide step.
         open = true;
         expanded = true;
         
         // Order matters. The timers must exist before HoverDelay and Open touch them, the
         // container before the title bar and panel are added to it, and the title bar before
         // Length reads its font.
         CreateTimers();
         CreateContainer();
         CreateTitleBar();
         CreatePanel();
         
         // Holds back LayoutChildren while the resets below run; otherwise the Length, Edge and
         // BorderStyle setters would each lay out again.
         BeginInit();
         
         // The Length default is twice the title bar font height; for example, a font height of 13
         // gives 26.
         ResetLength();
         ResetEdge();
         ResetOpen();
         ResetBorderStyle();
         ResetBorderColor();
         ResetSlideSteps();
         ResetSlideDuration();
         ResetSlideOnHover();
         ResetHoverDelay();
         ResetText();
         ResetTextAlignment();
         ResetLineAlignment();
         ResetTitleForeColor();
         ResetTitleBackColor();
         ResetTitleBarFont();
         ResetStyle();
         ResetPreText();
         ResetPostText();
         ResetPreTextSeparator();
         ResetPostTextSeparator();
         ResetPadLeft();
         ResetPadRight();
         ResetPadTop();
         ResetPadBottom();
         ResetGradientColor();
         ResetInactiveBackColor();
         ResetInactiveForeColor();
         ResetIcon();
         ResetImage();
         ResetImageList();
         ResetImageIndex();
         ResetIconPosition();
         ResetImageTextGap();
         ResetBackgroundMode();
         ResetGradientMode();
         ResetActiveGradientColor();
         ResetInactiveGradientColor();
         ResetImageEdgeGap();
         ResetArrowEdgeGap();
         ResetArrowPosition();
         ResetTextRenderingHint();
         
         // Starts 200 pixels wide and as tall as the default Length.
         Size = new Size( 200, ( TitleBarFont.Height * 2 ) );
         
         // EndInit clears the flag and performs the first layout.
         EndInit();
         
         // UpdateArrows is called directly because ShowArrows keeps its default, so its setter,
         // one of the callers of UpdateArrows, never runs here.
         LayoutChildren();
         UpdateArrows();
         
         // Registers PreFilterMessage for the messages the application dispatches; Dispose removes
         // it again.
         Application.AddMessageFilter( this );
      }
   
      /// <summary>
      /// Start of designer initialization: suppresses LayoutChildren until EndInit.
      /// </summary>
      public void BeginInit() {
         initializing = true;
      }

      /// <summary>
      /// Clears the flag and lays out once with all properties in place.
      /// </summary>
      public void EndInit() {
         initializing = false;
         
         LayoutChildren();
      }

      /// <summary>
      /// Hidden from serialization so the designer does not persist the inner container; content
      /// goes through Panel instead.
      /// </summary>
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public new Control.ControlCollection Controls {
         get { return base.Controls; }
      }
      
      /// <summary>
      /// Serialized by content, so the designer writes out controls added to the panel even though
      /// the property itself is read-only.
      /// </summary>
      [Category("Appearance")]
      [Description("Child panel displayed by the title bar.")]
      [Browsable( false )]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public Panel Panel {
         get { return panel; }
      }

      [Category("Appearance")]
      [DefaultValue(true)]
      [Description("Is the child control opened for viewing.")]
      public bool Open {
         get { return open; }
         // Pinning or unpinning applies at once, with no animation. Any slide, hover or leave
         // timer is stopped, and one direct tick at the last step sets the final size.
         set {
            if ( open != value ) {
               open = value;
               expanded = value;
               
               // Stopping the timers keeps a running slide or a pending hover or leave from later
               // undoing the new state.
               slideTimer.Stop();
               leaveTimer.Stop();
               hoverTimer.Stop();
               
               // Worked case with 4 steps: slideStep becomes 3, and the tick below raises it to 4.
               // It then stops the slide timer, clears sliding, updates the arrow and uses a
               // fraction of 1, giving the full or collapsed size.
               slideStep = slideSteps - 1;
               
               OnSlideTimerTick( slideTimer, EventArgs.Empty );
               
               OnOpenChanged();
            }
         }
      }
      protected virtual void OnOpenChanged() {
         if ( openChanged != null ) {
            openChanged( this, EventArgs.Empty );
         }
      }
      
      /// <summary>
      /// Open is already true after construction, so during the constructor this call changes
      /// nothing.
      /// </summary>
      public void ResetOpen() {
         Open = true;
      }

      /// <summary>
      /// Ends a hover peek immediately. Only when the control is not pinned open but its panel is
      /// out does it mark the panel collapsed and jump to the collapsed size through one direct
      /// last-step tick; OpenChanged is not raised.
      /// </summary>
      public void CollapseSlide() {
         if ( !Open && expanded ) {
            expanded = false;
            
            slideTimer.Stop();
            leaveTimer.Stop();
            hoverTimer.Stop();
            
            slideStep = slideSteps - 1;
            
            OnSlideTimerTick( slideTimer, EventArgs.Empty );
         }
      }
      
      [Category("Appearance")]
      [DefaultValue(true)]
      [Description("Slide out when mouse hovers over control.")]
      public bool SlideOnHover {
         get { return slideOnHover; }
         set {
            // Only decides whether entering the title bar starts the hover timer; an expansion
            // already under way is not affected.
            if ( slideOnHover != value ) {
               slideOnHover = value;
               
               OnSlideOnHoverChanged();
            }
         }
      }
      protected virtual void OnSlideOnHoverChanged() {
         if ( slideOnHoverChanged != null ) {
            slideOnHoverChanged( this, EventArgs.Empty );
         }
      }

      public void ResetSlideOnHover() {
         SlideOnHover = true;
      }
      
      [Category("Appearance")]
      [DefaultValue(4)]
      [Description("Number of steps when sliding child.")]
      public int SlideSteps {
         get { return slideSteps; }
         set {
            // Clamped before the comparison, so 0 or a negative value is stored as 1. This keeps
            // the step fraction and the interval division from dividing by zero.
            if ( value < 1 ) { value = 1; }
            
            if ( slideSteps != value ) {
               slideSteps = value;
               
               OnSlideStepsChanged();
            }
         }
      }
      protected virtual void OnSlideStepsChanged() {
         if ( slideStepsChanged != null ) {
            slideStepsChanged( this, EventArgs.Empty );
         }
      }

      public void ResetSlideSteps() {
         SlideSteps = 4;
      }
      
      [Category("Appearance")]
      [DefaultValue(150)]
      [Description("Number of milliseconds for toal slide duration.")]
      public int SlideDuration {
         get { return slideDuration; }
         set {
            if ( slideDuration != value ) {
               // Values below 1 are stored as 1.
               if ( value < 1 ) { value = 1; }
               
               slideDuration = value;
               
               OnSlideDurationChanged();
            }
         }
      }
      protected virtual void OnSlideDurationChanged() {
         if ( slideDurationChanged != null ) {
            slideDurationChanged( this, EventArgs.Empty );
         }
      }

      public void ResetSlideDuration() {
         SlideDuration = 150;
      }
      
      [Category("Appearance")]
      [DefaultValue(333)]
      [Description("Number of milliseconds before hovering takes effect.")]
      public int HoverDelay {
         // The delay lives in the timers rather than in a field. Reading returns the hover timer's
         // interval, and setting writes the same value to the leave timer so both delays stay
         // equal.
         get { return hoverTimer.Interval; }
         set {
            if ( hoverTimer.Interval != value ) {
               // Values below 1 are passed straight to Timer.Interval, which throws
               // ArgumentOutOfRangeException for them.
               hoverTimer.Interval = value;
               leaveTimer.Interval = value;
               
               OnHoverDelayChanged();
            }
         }
      }
      protected virtual void OnHoverDelayChanged() {
         if ( hoverDelayChanged != null ) {
            hoverDelayChanged( this, EventArgs.Empty );
         }
      }

      public void ResetHoverDelay() {
         HoverDelay = 333;
      }
      
      [Category("Appearance")]
      [DefaultValue(typeof(BorderStyle), "FixedSingle")]
      [Description("Indicates the presence of a border around the control.")]
      public BorderStyle BorderStyle {
         get { return borderStyle; }
         set {
            // The border thickness follows the style: FixedSingle uses the system border size,
            // Fixed3D the 3D border size, and None leaves it empty. The children are laid out
            // again because the container is inset by this thickness.
            if ( borderStyle != value ) {
               borderStyle = value;
               
               borderSize = Size.Empty;
               switch ( borderStyle ) {
                  case BorderStyle.FixedSingle:
                     borderSize = SystemInformation.BorderSize;
                     break;
                  case BorderStyle.Fixed3D:
                     borderSize = SystemInformation.Border3DSize;
                     break;
               }
               
               LayoutChildren();
               
               OnBorderStyleChanged();
               
               Invalidate();
            }
         }
      }
      protected virtual void OnBorderStyleChanged() {
         if ( borderStyleChanged != null ) {
            borderStyleChanged( this, EventArgs.Empty );
         }
      }

      public void ResetBorderStyle() {
         BorderStyle = BorderStyle.FixedSingle;
      }
      
      [Category("Appearance")]
      [DefaultValue(typeof(Color), "WindowFrame")]
      [Description("Color used to draw the border.")]
      public Color BorderColor {
         get { return borderColor; }
         set {
            // Only the FixedSingle border is drawn with this color; the Fixed3D border in OnPaint
            // does not use it.
            if ( borderColor != value ) {
               borderColor = value;
               
               OnBorderColorChanged();
               
               Invalidate();
            }
         }
      }
      protected virtual void OnBorderColorChanged() {
         if ( borderColorChanged != null ) {
            borderColorChanged( this, EventArgs.Empty );
         }
      }

      public void ResetBorderColor() {
         BorderColor = SystemColors.WindowFrame;
      }
      
      [Category("TitleBar")]
      [Description("Defines the font to use in the TitleBar.")]
      public Font TitleBarFont {
         get { return titleBar.Font; }
         set { titleBar.Font = value; }
      }

      public void ResetTitleBarFont() {
         titleBar.ResetFont();
      }
      
      [Category("TitleBar")]
      [Description("Length used for the TitleBar.")]
      public int Length {
         get { return length; }
         // No change check here: every assignment lays out and raises LengthChanged. A value
         // larger than the container is capped at layout time, not stored capped.
         set {
            length = value;
            
            LayoutChildren();
            
            OnLengthChanged();
         }
      }
      protected virtual void OnLengthChanged() {
         if ( lengthChanged != null ) {
            lengthChanged( this, EventArgs.Empty );
         }
      }
      /// <summary>
      /// The designer writes Length only when it differs from twice the current font height, the
      /// same value ResetLength restores.
      /// </summary>
      private bool ShouldSerializeLength() {
         return !( Length == ( titleBar.Font.Height * 2 ) );
      }

      public void ResetLength() {
         Length = ( titleBar.Font.Height * 2 );
      }
      
      [Category("TitleBar")]
      [DefaultValue(typeof(Side), "Top")]
      [Description("Edge to place the TitleBar against.")]
      public Side Edge {
         get { return edge; }
         // A closed control is opened first, so the title bar is re-docked while the panel has its
         // full size. After a layout for the new edge it is closed again, which collapses along
         // the new edge.
         set {
            if ( edge != value ) {
               bool wasOpen = Open;
      
               if ( !wasOpen ) {
                  Open = true;
               }
               
               edge = value;
               
               // Orientation is horizontal for Top and Bottom and vertical for Left and Right.
               if ( ( edge == Side.Top ) || ( edge == Side.Bottom ) ) {
                  titleBar.Orientation = App.Ui.Rendering.BarOrientation.Horizontal;
               }
               else {
                  titleBar.Orientation = App.Ui.Rendering.BarOrientation.Vertical;
               }
               switch ( edge ) {
                  case Side.Top:
                     titleBar.Dock = DockStyle.Top;
                     break;
                  case Side.Left:
                     titleBar.Dock = DockStyle.Left;
                     break;
                  case Side.Right:
                     titleBar.Dock = DockStyle.Right;
                     break;
                  case Side.Bottom:
                     titleBar.Dock = DockStyle.Bottom;
                     break;
               }
               
               // This layout runs while the control is still open, so the panel takes its full
               // size against the new edge before Open = false measures the collapse from it.
               if ( !wasOpen ) {
                  LayoutChildren();
                  Open = false;
               }
               
               LayoutChildren();
               
               UpdateArrows();
               
               OnEdgeChanged();
            }
         }
      }
      protected virtual void OnEdgeChanged() {
         if ( edgeChanged != null ) {
            edgeChanged( this, EventArgs.Empty );
         }
      }

      public void ResetEdge() {
         Edge = Side.Top;
      }
      
      [Category("Appearance")]
      [DefaultValue(false)]
      [Description("Should arrows or a pin be shown.")]
      public bool ShowArrows {
         get { return showArrows; }
         set {
            // With arrows off, the title bar shows a pin state instead; UpdateArrows picks between
            // the two.
            if ( showArrows != value ) {
               showArrows = value;
               
               UpdateArrows();
               
               OnShowArrowsChanged();
            }
         }
      }
      protected virtual void OnShowArrowsChanged() {
         if ( showArrowsChanged != null ) {
            showArrowsChanged( this, EventArgs.Empty );
         }
      }

      public void ResetShowArrows() {
         ShowArrows = false;
      }
      
      [Category("TitleBar")]
      [DefaultValue( "Sliding TitleBar" )]
      public string Text {
         get { return titleBar.Text; }
         set { titleBar.Text = value; }
      }

      public void ResetText() {
         Text = "Sliding TitleBar";
      }
      
      [Category("TitleBar")]
      [DefaultValue(typeof(Color), "ActiveCaption")]
      public Color TitleBackColor {
         get { return titleBar.BackColor; }
         set { titleBar.BackColor = value; }
      }

      public void ResetTitleBackColor() {
         TitleBackColor = SystemColors.ActiveCaption;
      }
      
      [Category("TitleBar")]
      [DefaultValue(typeof(Color), "ActiveCaptionText")]
      public Color TitleForeColor {
         get { return titleBar.ForeColor; }
         set { titleBar.ForeColor = value; }
      }

      public void ResetTitleForeColor() {
         TitleForeColor = SystemColors.ActiveCaptionText;
      }
      
      [Category("TitleBar")]
      [Description("Determine where the text is postitioned across.")]
      [DefaultValue(typeof(StringAlignment), "Near")]
      public StringAlignment TextAlignment {
         get { return titleBar.TextAlignment; }
         set { titleBar.TextAlignment = value; }
      }

      public void ResetTextAlignment() {
         TextAlignment = StringAlignment.Near;
      }
      
      [Category("TitleBar")]
      [Description("Visual style of the control.")]
      [DefaultValue(typeof(App.Ui.Rendering.VisualStyle), "Office2003")]
      [RefreshProperties(RefreshProperties.All)]
      public App.Ui.Rendering.VisualStyle Style {
         get { return titleBar.Style; }
         set { titleBar.Style = value; }
      }

      public void ResetStyle() {
         Style = App.Ui.Rendering.VisualStyle.Office2003;
      }
      
      [Category("TitleBar")]
      [DefaultValue("")]
      [Description("Text to prefix the title.")]
      [Localizable(true)]
      public string PreText {
         get { return titleBar.PreText; }
         set { titleBar.PreText = value; }
      }
      public void ResetPreText() {
         PreText = string.Empty;
      }
      
      [DefaultValue("")]
      [Category("TitleBar")]
      [Description("Text to postfix the title.")]
      [Localizable(true)]
      public string PostText {
         get { return titleBar.PostText; }
         set { titleBar.PostText = value; }
      }
      public void ResetPostText() {
         PostText = string.Empty;
      }
      
      [Category("TitleBar")]
      [Description("Separator between PreText and Text.")]
      [Localizable(true)]
      [DefaultValue( " - " )]
      public string PreTextSeparator {
         get { return titleBar.PreTextSeparator; }
         set { titleBar.PreTextSeparator = value; }
      }
      public void ResetPreTextSeparator() {
         PreTextSeparator = " - ";
      }
      
      [Category("TitleBar")]
      [Description("Separator between Text and PostText.")]
      [Localizable(true)]
      [DefaultValue( " - " )]
      public string PostTextSeparator {
         get { return titleBar.PostTextSeparator; }
         set { titleBar.PostTextSeparator = value; }
      }
      public void ResetPostTextSeparator() {
         PostTextSeparator = " - ";
      }
      
      [Category("TitleBar")]
      [DefaultValue(3)]
      [Description("Gap between left edge and start of drawn items.")]
      public int PadLeft {
         get { return titleBar.PadLeft; }
         set { titleBar.PadLeft = value; }
      }
      public void ResetPadLeft() {
         PadLeft = 3;
      }
      
      [Category("TitleBar")]
      [DefaultValue(3)]
      [Description("Gap between right edge and end of drawn items.")]
      public int PadRight {
         get { return titleBar.PadRight; }
         set { titleBar.PadRight = value; }
      }
      public void ResetPadRight() {
         PadRight = 3;
      }
      
      [Category("TitleBar")]
      [DefaultValue(3)]
      [Description("Gap between top edge and start of drawn items.")]
      public int PadTop {
         get { return titleBar.PadTop; }
         set { titleBar.PadTop = value; }
      }
      public void ResetPadTop() {
         PadTop = 3;
      }
      
      [Category("TitleBar")]
      [DefaultValue(3)]
      [Description("Gap between bottom edge and end of drawn items.")]
      public int PadBottom {
         get { return titleBar.PadBottom; }
         set { titleBar.PadBottom = value; }
      }
      public void ResetPadBottom() {
         PadBottom = 3;
      }
      
      [Category("TitleBar")]
      [Description("Determine colors used when drawing a gradient background.")]
      [DefaultValue(typeof(Color), "Empty")]
      public Color GradientColor {
         get { return titleBar.GradientColor; }
         set { titleBar.GradientColor = value; }
      }
      public void ResetGradientColor() {
         GradientColor = Color.Empty;
      }
      
      [Category("TitleBar")]
      [Description("Specifies the rendering hint to use when drawing text.")]
      [DefaultValue(typeof(System.Drawing.Text.TextRenderingHint), "SystemDefault")]
      public System.Drawing.Text.TextRenderingHint TextRenderingHint {
         get { return titleBar.TextRenderingHint; }
         set { titleBar.TextRenderingHint = value; }
      }
      public void ResetTextRenderingHint() {
         TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
      }
      
      [Category("TitleBar")]
      [DefaultValue(typeof(StringAlignment), "Center")]
      [Description("Determine where items are postitioned downwards.")]
      public StringAlignment LineAlignment {
         get { return titleBar.LineAlignment; }
         set { titleBar.LineAlignment = value; }
      }
      public void ResetLineAlignment() {
         LineAlignment = StringAlignment.Center;
      }
      
      [Category("TitleBar")]
      [Description("Background color used when drawing the control inactive.")]
      [DefaultValue(typeof(Color), "InactiveCaption")]
      public Color InactiveBackColor {
         get { return titleBar.InactiveBackColor; }
         set { titleBar.InactiveBackColor = value; }
      }
      public void ResetInactiveBackColor() {
         InactiveBackColor = SystemColors.InactiveCaption;
      }
      
      [Category("TitleBar")]
      [Description("Text color used when drawing the control inactive.")]
      [DefaultValue(typeof(Color), "InactiveCaptionText")]
      public Color InactiveForeColor {
         get { return titleBar.InactiveForeColor; }
         set { titleBar.InactiveForeColor = value; }
      }
      public void ResetInactiveForeColor() {
         InactiveForeColor = SystemColors.InactiveCaptionText;
      }
      
      [Category("TitleBar")]
      [DefaultValue((Icon)null)]
      [Description("Icon to draw in the title.")]
      public Icon Icon {
         get { return titleBar.Icon; }
         set { titleBar.Icon = value; }
      }
      public void ResetIcon() {
         Icon = null;
      }
      
      [Category("TitleBar")]
      [Description("Image to draw in the title.")]
      [DefaultValue((Image)null)]
      public Image Image {
         get { return titleBar.Image; }
         set { titleBar.Image = value; }
      }
      public void ResetImage() {
         Image = null;
      }
      
      [Category("TitleBar")]
      [DefaultValue((ImageList)null)]
      [Description("Source of images associated with ImageIndex.")]
      public ImageList ImageList {
         get { return titleBar.ImageList; }
         set { titleBar.ImageList = value; }
      }
      public void ResetImageList() {
         ImageList = null;
      }
      
      [Category("TitleBar")]
      [DefaultValue(0)]
      [Description("Index into associated ImageList.")]
      public int ImageIndex {
         get { return titleBar.ImageIndex; }
         set { titleBar.ImageIndex = value; }
      }
      public void ResetImageIndex() {
         ImageIndex = 0;
      }
      
      [Category("TitleBar")]
      [DefaultValue(typeof(Proximity), "Near")]
      [Description("Position of image/icon.")]
      public Proximity IconPosition {
         get { return titleBar.IconPosition; }
         set { titleBar.IconPosition = value; }
      }
      public void ResetIconPosition() {
         this.IconPosition = Proximity.Near;
      }
      
      [Category("TitleBar")]
      [DefaultValue(3)]
      [Description("Gap between image and start of text.")]
      public int ImageTextGap {
         get { return titleBar.ImageTextGap; }
         set { titleBar.ImageTextGap = value; }
      }
      public void ResetImageTextGap() {
         ImageTextGap = 3;
      }
      
      [Category("TitleBar")]
      [Description("Policy used to draw the background.")]
      public BackgroundMode BackgroundMode {
         get { return titleBar.BackgroundMode; }
         set { titleBar.BackgroundMode = value; }
      }
      /// <summary>
      /// The default depends on Style. Plain counts Gradient as the default and any other style
      /// counts None; only a value other than that default is serialized.
      /// </summary>
      private bool ShouldSerializeBackgroundMode() {
         if ( Style == App.Ui.Rendering.VisualStyle.Plain ) {
            return !( this.BackgroundMode == BackgroundMode.Gradient );
         }
         else {
            return !( this.BackgroundMode == BackgroundMode.None );
         }
      }

      /// <summary>
      /// Restored by the title bar itself.
      /// </summary>
      public void ResetBackgroundMode() {
         titleBar.ResetBackgroundMode();
      }
      
      [Category("TitleBar")]
      [Description("Determine colors used when drawing a gradient background.")]
      public GradientStyle GradientMode {
         get { return titleBar.GradientMode; }
         set { titleBar.GradientMode = value; }
      }
      /// <summary>
      /// Same pattern as BackgroundMode: Plain defaults to Normal and other styles default to
      /// Reversed.
      /// </summary>
      private bool ShouldSerializeGradientMode() {
         if ( Style == App.Ui.Rendering.VisualStyle.Plain ) {
            return !( this.GradientMode == GradientStyle.Normal );
         }
         else {
            return !( this.GradientMode == GradientStyle.Reversed );
         }
      }
      
      public void ResetGradientMode() {
         titleBar.ResetGradientMode();
      }
      
      [Category("TitleBar")]
      [Description("Second color available for active gradients.")]
      public Color ActiveGradientColor {
         get { return titleBar.ActiveGradientColor; }
         set { titleBar.ActiveGradientColor = value; }
      }
      /// <summary>
      /// Serialized only when the color differs from what the title bar reports as its default,
      /// which ResetActiveGradientColor restores through the title bar.
      /// </summary>
      private bool ShouldSerializeActiveGradientColor() {
         return ( ActiveGradientColor != titleBar.DefaultActiveGradientColor() );
      }

      public void ResetActiveGradientColor() {
         titleBar.ResetActiveGradientColor();
      }
      
      [Category("TitleBar")]
      [Description("Second color available for inactive gradients.")]
      public Color InactiveGradientColor {
         get { return titleBar.InactiveGradientColor; }
         set { titleBar.InactiveGradientColor = value; }
      }
      /// <summary>
      /// Same comparison as for the active gradient color, against the title bar's inactive
      /// default.
      /// </summary>
      private bool ShouldSerializeInactiveGradientColor() {
         return ( InactiveGradientColor != titleBar.DefaultInactiveGradientColor() );
      }

      public void ResetInactiveGradientColor() {
         titleBar.ResetInactiveGradientColor();
      }
      
      [Category("TitleBar")]
      [DefaultValue(0)]
      [Description("Gap between edge and start of image.")]
      public int ImageEdgeGap {
         get { return titleBar.ImageEdgeGap; }
         set { titleBar.ImageEdgeGap = value; }
      }
      public void ResetImageEdgeGap() {
         ImageEdgeGap = 0;
      }

      [Category("TitleBar")]
      [DefaultValue(3)]
      [Description("Gap between edge and start of arrow.")]
      public int ArrowEdgeGap {
         get { return titleBar.ArrowEdgeGap; }
         set { titleBar.ArrowEdgeGap = value; }
      }
      public void ResetArrowEdgeGap() {
         ArrowEdgeGap = 3;
      }
      
      [Category("TitleBar")]
      [Description("Position of arrow.")]
      [DefaultValue(typeof( Proximity ), "Far")]
      public Proximity ArrowPosition {
         get { return titleBar.ArrowPosition; }
         set { titleBar.ArrowPosition = value; }
      }
      public void ResetArrowPosition() {
         ArrowPosition = Proximity.Far;
      }
      
      /// <summary>
      /// Watches mouse moves across the application to notice when the pointer leaves an unpinned,
      /// expanded control, including from its panel, which the title bar's own MouseLeave does not
      /// see. It returns false on every path, so no message is consumed.
      /// </summary>
      public bool PreFilterMessage( ref Message message ) {
         // FindForm gives null while the control is not on a form, and then the filter does
         // nothing.
         Form form = FindForm();
         
         // Runs only when the form that hosts this control holds the focus (Mono has no active form
         // without a window manager). Mouse moves over other windows are ignored here.
         if ( form != null && form.ContainsFocus ) {
            // Does nothing once this control is disposed.
            if ( !IsDisposed ) {
               App.Ui.Win32.NativeSize point;
               Rectangle bounds;
               
               switch ( message.Msg ) {
                  case WM_MOUSEMOVE:
                     // Only an unpinned control slides, so moves are ignored while Open is true.
                     if ( !Open ) {
                        // LParam packs the x coordinate in its low 16 bits and y in the next 16,
                        // relative to the client area of the window in message.HWnd; for example,
                        // 0x00320064 gives x 100 and y 50.
                        point.Width = ( ( int ) ( ( IntPtr )message.LParam ) & 0xFFFF );
                        point.Height = ( ( ( int ) ( ( IntPtr )message.LParam ) ) >> 16 ) & 0xFFFF;

                        // Converted to screen coordinates through the WinForms control that owns
                        // that window, so they can be compared with this control's screen
                        // rectangle.
                        Control source = Control.FromHandle( message.HWnd );
                        if ( source != null ) {
                           Point screen = source.PointToScreen( new Point( point.Width, point.Height ) );
                           point.Width = screen.X;
                           point.Height = screen.Y;
                        }
                  
                        // This control's client area in screen coordinates. Because the whole
                        // control grows, it includes the panel while the panel is out.
                        bounds = RectangleToScreen( ClientRectangle );
                              
                        // The pointer is back inside, so a leave already timed is cancelled. This
                        // keeps the panel out while the pointer moves from the title bar into the
                        // panel.
                        if ( bounds.Contains( new Point( point.Width, point.Height ) ) ) {
                           if ( leavePending ) {
                              leaveTimer.Stop();
                              
                              leavePending = false;
                           }
                        }
                        else {
                           // The pointer is outside while the panel is out: start the leave delay
                           // once, and let the flag stop later moves from restarting it.
                           if ( !leavePending && expanded ) {
                              leaveTimer.Start();
                              
                              leavePending = true;
                           }
                        }
                     }
                     // Returning false lets the mouse move reach its target as usual.
                     return false;
               } 
            }
         }
         
         return false;
      }

      /// <summary>
      /// Stops and disposes the timers first so no tick runs against a disposed control. It then
      /// removes the message filter registered in the constructor and detaches the forwarding
      /// handlers from the title bar.
      /// </summary>
      protected override void Dispose( bool disposing ) {
         if ( disposing ) {
            slideTimer.Stop();
            leaveTimer.Stop();
            hoverTimer.Stop();
            
            slideTimer.Dispose();
            leaveTimer.Dispose();
            hoverTimer.Dispose();

            Application.RemoveMessageFilter( this );

            titleBar.TextChanged -= new EventHandler( OnTitleTextChanged );
            titleBar.TitleBarClick -= new EventHandler( OnTitleBarClick );
            titleBar.TitleBarDoubleClick -= new EventHandler( OnTitleBarDoubleClick );
            titleBar.ForeColorChanged -= new EventHandler( OnTitleForeColorChanged );
            titleBar.BackColorChanged -= new EventHandler( OnTitleBackColorChanged );
            titleBar.TitleBarLayoutChanged -= new EventHandler( OnTitleBarLayoutChanged );
            titleBar.TitleBarRightClick -= new EventHandler( OnTitleBarRightClick );
            titleBar.TitleBarGotFocus -= new EventHandler( OnTitleBarGotFocus );
            titleBar.TitleBarLostFocus -= new EventHandler( OnTitleBarLostFocus );
            titleBar.TitleBarEnabledChanged -= new EventHandler( OnTitleBarEnabledChanged );
            titleBar.TitleBarVisibleChanged -= new EventHandler( OnTitleBarVisibleChanged );
            titleBar.TitleBarResize -= new EventHandler( OnTitleBarResize );
            titleBar.TitleBarMove -= new EventHandler( OnTitleBarMove );
            titleBar.TitleBarDragEnter -= new EventHandler( OnTitleBarDragEnter );
            titleBar.TitleBarSizeChanged -= new EventHandler( OnTitleBarSizeChanged );
            titleBar.TitleBarIconChanged -= new EventHandler( OnTitleBarIconChanged );
            titleBar.TitleBarFontChanged -= new EventHandler( OnTitleBarFontChanged );
            titleBar.TitleBarPaint -= new EventHandler( OnTitleBarPaint );
            titleBar.TitleBarMouseWheel -= new EventHandler( OnTitleBarMouseWheel );
            titleBar.TitleBarHelpRequested -= new EventHandler( OnTitleBarHelpRequested );
            titleBar.TitleBarInvalidated -= new EventHandler( OnTitleBarInvalidated );
            titleBar.TitleBarScroll -= new EventHandler( OnTitleBarScroll );
            titleBar.TitleBarDragLeave -= new EventHandler( OnTitleBarDragLeave );
            titleBar.TitleBarKeyDown -= new EventHandler( OnTitleBarKeyDown );
            titleBar.TitleBarKeyUp -= new EventHandler( OnTitleBarKeyUp );
            titleBar.TitleBarMouseEnter -= new EventHandler( OnTitleBarMouseEnter );
            titleBar.TitleBarMouseLeave -= new EventHandler( OnTitleBarMouseLeave );
            titleBar.TitleBarDragOver -= new EventHandler( OnTitleBarDragOver );
            titleBar.TitleBarDragDrop -= new EventHandler( OnTitleBarDragDrop );
            titleBar.TitleBarLocationChanged -= new EventHandler( OnTitleBarLocationChanged );
            titleBar.TitleBarHandleCreated -= new EventHandler( OnTitleBarHandleCreated );
         }
         
         base.Dispose( disposing );
      }

      /// <summary>
      /// Keeps the children in step with every size change, including those made by the slide ticks
      /// for the Top and Left edges.
      /// </summary>
      protected override void OnResize( EventArgs e ) {
         base.OnResize( e );
         
         LayoutChildren();
      }

      /// <summary>
      /// The border is drawn over the outer ClientRectangle, in the strip left free because the
      /// container is inset by borderSize.
      /// </summary>
      protected override void OnPaint( PaintEventArgs e ) {
         base.OnPaint( e );
      
         switch ( BorderStyle ) {
            case BorderStyle.FixedSingle:
               ControlPaint.DrawBorder( e.Graphics, ClientRectangle, BorderColor, ButtonBorderStyle.Solid );
               break;
            case BorderStyle.Fixed3D:
               ControlPaint.DrawBorder3D( e.Graphics, ClientRectangle, Border3DStyle.Sunken );
               break;
         }
      }
      
      /// <summary>
      /// Forwarders like this one re-raise a title bar event to this control's subscribers, passing
      /// this control as sender and the original arguments unchanged.
      /// </summary>
      protected virtual void OnTitleTextChanged( object sender, EventArgs e ) {
         if ( titleTextChanged != null ) {
            titleTextChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBarClick( object sender, EventArgs e ) {
         if ( titleBarClick != null ) {
            titleBarClick( this, e );
         }
      }
      
      protected virtual void OnTitleBarDoubleClick( object sender, EventArgs e ) {
         if ( titleBarDoubleClick != null ) {
            titleBarDoubleClick( this, e );
         }
      }
      
      protected virtual void OnTitleForeColorChanged( object sender, EventArgs e ) {
         if ( titleForeColorChanged != null ) {
            titleForeColorChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBackColorChanged( object sender, EventArgs e ) {
         if ( titleBackColorChanged != null ) {
            titleBackColorChanged( this, e );
         }
      }
      
      private void OnTitleBarLayoutChanged( object sender, EventArgs e ) {
         if ( titleBarLayoutChanged != null ) {
            titleBarLayoutChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBarFocusChanged( object sender, EventArgs e ) {
         if ( titleBarDoubleClick != null ) {
            titleBarDoubleClick( this, e );
         }
      }
      
      protected virtual void OnTitleBarRightClick( object sender, EventArgs e ) {
         if ( titleBarRightClick != null ) {
            titleBarRightClick( this, e );
         }
      }
      
      protected virtual void OnTitleBarGotFocus( object sender, EventArgs e ) {
         if ( titleBarGotFocus != null ) {
            titleBarGotFocus( this, e );
         }
      }
      
      protected virtual void OnTitleBarLostFocus( object sender, EventArgs e ) {
         if ( titleBarLostFocus != null ) {
            titleBarLostFocus( this, e );
         }
      }
      
      protected virtual void OnTitleBarEnabledChanged( object sender, EventArgs e ) {
         if ( titleBarEnabledChanged != null ) {
            titleBarEnabledChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBarVisibleChanged( object sender, EventArgs e ) {
         if ( titleBarVisibleChanged != null ) {
            titleBarVisibleChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBarResize( object sender, EventArgs e ) {
         if ( titleBarResize != null ) {
            titleBarResize( this, e );
         }
      }
      
      protected virtual void OnTitleBarMove( object sender, EventArgs e ) {
         if ( titleBarMove != null ) {
            titleBarMove( this, e );
         }
      }
      
      protected virtual void OnTitleBarDragEnter( object sender, EventArgs e ) {
         if ( titleBarDragEnter != null ) {
            titleBarDragEnter( this, e );
         }
      }
      
      protected virtual void OnTitleBarSizeChanged( object sender, EventArgs e ) {
         if ( titleBarSizeChanged != null ) {
            titleBarSizeChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBarHandleCreated( object sender, EventArgs e ) {
         if ( titleBarHandleCreated != null ) {
            titleBarHandleCreated( this, e );
         }
      }
      
      protected virtual void OnTitleBarIconChanged( object sender, EventArgs e ) {
         if ( titleBarIconChanged != null ) {
            titleBarIconChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBarFontChanged( object sender, EventArgs e ) {
         if ( titleBarFontChanged != null ) {
            titleBarFontChanged( this, e );
         }
      }
      
      protected virtual void OnTitleBarPaint( object sender, EventArgs e ) {
         if ( titleBarPaint != null ) {
            titleBarPaint( this, e );
         }
      }
      
      protected virtual void OnTitleBarMouseWheel( object sender, EventArgs e ) {
         if ( titleBarMouseWheel != null ) {
            titleBarMouseWheel( this, e );
         }
      }
      
      protected virtual void OnTitleBarHelpRequested( object sender, EventArgs e ) {
         if ( titleBarHelpRequested != null ) {
            titleBarHelpRequested( this, e );
         }
      }
      
      protected virtual void OnTitleBarInvalidated( object sender, EventArgs e ) {
         if ( titleBarInvalidated != null ) {
            titleBarInvalidated( this, e );
         }
      }
      
      protected virtual void OnTitleBarScroll( object sender, EventArgs e ) {
         if ( titleBarScroll != null ) {
            titleBarScroll( this, e );
         }
      }
      
      protected virtual void OnTitleBarDragLeave( object sender, EventArgs e ) {
         if ( titleBarDragLeave != null ) {
            titleBarDragLeave( this, e );
         }
      }
      
      protected virtual void OnTitleBarKeyDown( object sender, EventArgs e ) {
         if ( titleBarKeyDown != null ) {
            titleBarKeyDown( this, e );
         }
      }
      
      protected virtual void OnTitleBarKeyUp( object sender, EventArgs e ) {
         if ( titleBarKeyUp != null ) {
            titleBarKeyUp( this, e );
         }
      }
      
      protected virtual void OnTitleBarMouseEnter( object sender, EventArgs e ) {
         if ( titleBarMouseEnter != null ) {
            titleBarMouseEnter( this, e );
         }
      }
      
      protected virtual void OnTitleBarMouseLeave( object sender, EventArgs e ) {
         if ( titleBarMouseLeave != null ) {
            titleBarMouseLeave( this, e );
         }
      }
      
      protected virtual void OnTitleBarDragDrop( object sender, EventArgs e ) {
         if ( titleBarDragDrop != null ) {
            titleBarDragDrop( this, e );
         }
      }
      
      protected virtual void OnTitleBarDragOver( object sender, EventArgs e ) {
         if ( titleBarDragOver != null ) {
            titleBarDragOver( this, e );
         }
      }
      
      protected virtual void OnTitleBarLocationChanged( object sender, EventArgs e ) {
         if ( titleBarLocationChanged != null ) {
            titleBarLocationChanged( this, e );
         }
      }
      
      /// <summary>
      /// The timers are created idle; their intervals come from HoverDelay and from each slide
      /// start.
      /// </summary>
      private void CreateTimers() {
         slideTimer = new Timer();
         slideTimer.Tick += new EventHandler( OnSlideTimerTick );
         
         hoverTimer = new Timer();
         hoverTimer.Tick += new EventHandler( OnHoverTimerTick );
         
         leaveTimer = new Timer();
         leaveTimer.Tick += new EventHandler( OnLeaveTimerTick );
      }

      /// <summary>
      /// The container is this control's only direct child.
      /// </summary>
      private void CreateContainer() {
         container = new Panel();

         Controls.Add( container );
      }

      /// <summary>
      /// MouseEnter and MouseLeave drive the hover and leave delays, and ButtonClick toggles Open.
      /// The other handlers only forward events.
      /// </summary>
      private void CreateTitleBar() {
         titleBar = new TitleBar();
         titleBar.MouseEnter += new EventHandler( OnTitleBarEntered );
         titleBar.MouseLeave += new EventHandler( OnTitleBarExited );
         
         titleBar.TextChanged                 += new EventHandler( OnTitleTextChanged );
         titleBar.TitleBarClick               += new EventHandler( OnTitleBarClick );
         titleBar.TitleBarDoubleClick         += new EventHandler( OnTitleBarDoubleClick );
         titleBar.ForeColorChanged            += new EventHandler( OnTitleForeColorChanged );
         titleBar.BackColorChanged            += new EventHandler( OnTitleBackColorChanged );
         titleBar.TitleBarLayoutChanged       += new EventHandler( OnTitleBarLayoutChanged );
         titleBar.TitleBarRightClick          += new EventHandler( OnTitleBarRightClick );
         titleBar.TitleBarGotFocus            += new EventHandler( OnTitleBarGotFocus );
         titleBar.TitleBarLostFocus           += new EventHandler( OnTitleBarLostFocus );
         titleBar.TitleBarEnabledChanged      += new EventHandler( OnTitleBarEnabledChanged );
         titleBar.TitleBarVisibleChanged      += new EventHandler( OnTitleBarVisibleChanged );
         titleBar.TitleBarResize              += new EventHandler( OnTitleBarResize );
         titleBar.TitleBarMove                += new EventHandler( OnTitleBarMove );
         titleBar.TitleBarDragEnter           += new EventHandler( OnTitleBarDragEnter );
         titleBar.TitleBarSizeChanged         += new EventHandler( OnTitleBarSizeChanged );
         titleBar.TitleBarIconChanged         += new EventHandler( OnTitleBarIconChanged );
         titleBar.TitleBarFontChanged         += new EventHandler( OnTitleBarFontChanged );
         titleBar.TitleBarPaint               += new EventHandler( OnTitleBarPaint );
         titleBar.TitleBarMouseWheel          += new EventHandler( OnTitleBarMouseWheel );
         titleBar.TitleBarHelpRequested       += new EventHandler( OnTitleBarHelpRequested );
         titleBar.TitleBarInvalidated         += new EventHandler( OnTitleBarInvalidated );
         titleBar.TitleBarScroll              += new EventHandler( OnTitleBarScroll );
         titleBar.TitleBarDragLeave           += new EventHandler( OnTitleBarDragLeave );
         titleBar.TitleBarKeyDown             += new EventHandler( OnTitleBarKeyDown );
         titleBar.TitleBarKeyUp               += new EventHandler( OnTitleBarKeyUp );
         titleBar.TitleBarMouseEnter          += new EventHandler( OnTitleBarMouseEnter );
         titleBar.TitleBarMouseLeave          += new EventHandler( OnTitleBarMouseLeave );
         titleBar.TitleBarDragOver            += new EventHandler( OnTitleBarDragOver );
         titleBar.TitleBarDragDrop            += new EventHandler( OnTitleBarDragDrop );
         titleBar.TitleBarLocationChanged     += new EventHandler( OnTitleBarLocationChanged );
         titleBar.ButtonClick                 += new EventHandler( OnButtonClick );
         titleBar.TitleBarHandleCreated       += new EventHandler( OnTitleBarHandleCreated );

         container.Controls.Add( titleBar );
      }

      /// <summary>
      /// The panel is the second child of the container, added after the title bar.
      /// </summary>
      private void CreatePanel() {
         panel = new Panel();
         panel.BackColor = SystemColors.ControlLight;
         
         container.Controls.Add( panel );
      }
      
      /// <summary>
      /// Lays out in three steps: inset by the border to place the container, cut the title bar
      /// from the chosen side, then place the panel in what is left. For example, a 200 by 128
      /// control with a 1-pixel border and Length 26 on Top gives a 198 by 126 container at (1,1),
      /// a 198 by 26 title bar at (0,0), and a 198 by 100 panel at (0,26).
      /// </summary>
      private void LayoutChildren() {
         if ( !initializing ) {
            // There is nothing to place before CreateTitleBar has run.
            if ( titleBar != null ) {
               Rectangle area = ClientRectangle;
         
               area.Inflate( -borderSize.Width, -borderSize.Height );
         
               container.SetBounds( area.X, area.Y, area.Width, area.Height );
         
               area = container.ClientRectangle;
         
               // The title bar extent is capped at the container size along the edge's axis, so an
               // oversized Length fills the container and leaves an empty remaining area.
               int extent = length;
         
               if ( ( Edge == Side.Top ) || ( Edge == Side.Bottom ) ) {
                  if ( extent > area.Height ) {
                     extent = area.Height;
                  }
               }
               else {
                  if ( extent > area.Width ) {
                     extent = area.Width;
                  }
               }
         
               Side side = Edge;
               switch ( side ) {
                  case Side.Top:
                     titleBar.SetBounds( area.Left, area.Top, area.Width, extent );
                     area.Y += extent;
                     area.Height -= extent;
                     break;
                  case Side.Bottom:
                     titleBar.SetBounds( area.Left, ( area.Bottom - extent ), area.Width, extent );
                     area.Height -= extent;
                     break;
                  case Side.Left:
                     titleBar.SetBounds( area.Left, area.Top, extent, area.Height );
                     area.X += extent;
                     area.Width -= extent;
                     break;
                  case Side.Right:
                     titleBar.SetBounds( ( area.Right - extent ), area.Top, extent, area.Height );
                     area.Width -= extent;
                     break;
               }
         
               // During a slide the panel keeps the size it had when last laid out expanded and is
               // only moved. For Top it is aligned to the container's bottom, for Left to its
               // right, and for Bottom and Right to the start of the remaining area, so a growing
               // or shrinking control shows more or less of it.
               if ( sliding ) {
                  switch ( Edge ) {
                     case Side.Top:
                        panel.Location = new Point( area.Left, ( container.Height - panel.Height ) );
                        break;
                     case Side.Left:
                        panel.Location = new Point( ( container.Width - panel.Width ), area.Top );
                        break;
                     case Side.Bottom:
                     case Side.Right:
                        panel.Location = new Point( area.Left, area.Top );
                        break;
                  }
         
                  panel.Visible = true;
               }
               else {
                  // Outside a slide, an expanded panel fills the remaining area. When that area is
                  // empty, as when the control is only as big as its title bar, the panel keeps
                  // its old bounds so the next slide knows how far to go.
                  if ( expanded ) {
                     if ( ( area.Width > 0 ) && ( area.Height > 0 ) ) {
                        panel.SetBounds( area.Left, area.Top, area.Width, area.Height );
                     }
                     panel.Visible = true;
                  }
                  else {
                     // A collapsed panel is hidden but keeps its bounds for the same reason.
                     panel.Visible = false;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Each tick advances one step and sizes the control to step/steps of the way between
      /// collapsed and expanded. The collapsed size is Length plus the border on both sides, and
      /// the expanded size adds the panel's height or width. For example, Length 26, a 1-pixel
      /// border, a panel 100 high and 4 steps give heights 53, 78, 103, 128 when expanding and 103,
      /// 78, 53, 28 when collapsing.
      /// </summary>
      private void OnSlideTimerTick( object sender, EventArgs e ) {
         slideStep = slideStep + 1;
         
         // On the last step the timer stops and sliding is cleared before the resize below, so the
         // final layout fills or hides the panel instead of just moving it.
         if ( slideStep >= slideSteps ) {
            slideTimer.Stop();
            sliding = false;
            UpdateArrows();
         }
         
         double fraction = ( ( double )slideStep ) / ( ( double )SlideSteps );
         
         int baseHeight;
         
         // Top grows downward: setting Height keeps the top edge fixed, and the resulting OnResize
         // lays out the children.
         if ( Edge == Side.Top ) {
            baseHeight = ( length + ( borderSize.Height << 1 ) );
            if ( expanded ) {
               Height = ( int ) ( baseHeight + ( panel.Height * fraction ) );
            }
            else {
               Height = ( int ) ( baseHeight + panel.Height - ( panel.Height * fraction ) );
            }
         }
         else {
            int bottomBase;
            int newHeight;
            Rectangle oldBounds;

            // Bottom keeps its bottom edge fixed, so the top moves up by as much as the height
            // grows.
            if ( Edge == Side.Bottom ) {
               bottomBase = ( length + ( borderSize.Height * 2 ) );
               newHeight = 0;
               if ( expanded ) {
                  newHeight = ( int ) ( bottomBase + ( panel.Height * fraction ) );
               }
               else {
                  newHeight = ( int ) ( bottomBase + panel.Height - ( panel.Height * fraction ) );
               }
               
               oldBounds = Bounds;
               
               // Layout is suspended while both the bounds and the children move, so they change
               // as one step. It is resumed before the invalidation below.
               SuspendLayout();
               
               SetBounds( Left, ( Bottom - newHeight ), Width, newHeight );
               LayoutChildren();
               
               ResumeLayout( false );
               
               // The old bounds are repainted on the parent to clear what a shrinking control
               // uncovered, and every descendant is invalidated so the moved panel repaints.
               if ( Parent != null ) {
                  Parent.Invalidate( oldBounds );
               }
               
               InvalidateAll( this );
            }
            else {
               int leftBase;
               
               // Left grows to the right with its left edge fixed, mirroring Top.
               if ( Edge == Side.Left ) {
                  leftBase = ( length + ( borderSize.Width << 1 ) );
                  if ( expanded ) {
                     Width = ( int ) ( leftBase + ( panel.Width * fraction ) );
                  }
                  else {
                     Width = ( int ) ( leftBase + panel.Width - ( panel.Width * fraction ) );
                  }
               }
               else {
                  // Right keeps its right edge fixed and moves the left edge, mirroring Bottom.
                  int rightBase = ( length + ( borderSize.Width * 2 ) );
                  int newWidth = 0;
                  if ( expanded ) {
                     newWidth = ( int ) ( rightBase + ( panel.Width * fraction ) );
                  }
                  else {
                     newWidth = ( int ) ( rightBase + panel.Width - ( panel.Width * fraction ) );
                  }
                  
                  Rectangle previousBounds = Bounds;
                  
                  SuspendLayout();
                  
                  SetBounds( ( Right - newWidth ), Top, newWidth, Height );
                  
                  LayoutChildren();
                  
                  ResumeLayout( false );
                  
                  if ( Parent != null ) {
                     Parent.Invalidate( previousBounds );
                  }
                  
                  InvalidateAll( this );
               }
            }
         }
      }
      
      /// <summary>
      /// Invalidates a control and then, recursively and depth first, all its descendants.
      /// </summary>
      private void InvalidateAll( Control control ) {
         control.Invalidate();
         
         foreach ( Control child in control.Controls ) {
            InvalidateAll( child );
         }
      }
      
      /// <summary>
      /// With ShowArrows on, the arrow points toward the title bar's edge while open and away from
      /// it while closed; for example, Top shows an up arrow when open and a down arrow when
      /// closed. With arrows off, a pinned glyph stands for open and an unpinned one for closed.
      /// </summary>
      private void UpdateArrows() {
         if ( ShowArrows ) {
            switch ( Edge ) {
               case Side.Top:
                  if ( Open ) {
                     titleBar.ArrowStyle = ArrowStyle.UpArrow;
                  }
                  else {
                     titleBar.ArrowStyle = ArrowStyle.DownArrow;
                  }
                  break;
               case Side.Bottom:
                  if ( Open ) {
                     titleBar.ArrowStyle = ArrowStyle.DownArrow;
                  }
                  else {
                     titleBar.ArrowStyle = ArrowStyle.UpArrow;
                  }
                  break;
               case Side.Left:
                  if ( Open ) {
                     titleBar.ArrowStyle = ArrowStyle.LeftArrow;
                  }
                  else {
                     titleBar.ArrowStyle = ArrowStyle.RightArrow;
                  }
                  break;
               case Side.Right:
                  if ( Open ) {
                     titleBar.ArrowStyle = ArrowStyle.RightArrow;
                  }
                  else {
                     titleBar.ArrowStyle = ArrowStyle.LeftArrow;
                  }
                  break;
            }
         }
         else {
            titleBar.ArrowStyle = Open ? ArrowStyle.Pinned : ArrowStyle.Unpinned;
         }
      }
      
      /// <summary>
      /// The title bar's button pins or unpins, and the change applies at once through the Open
      /// setter.
      /// </summary>
      private void OnButtonClick( object sender, EventArgs e ) {
         Open = !Open;
      }

      /// <summary>
      /// Entering the title bar cancels any pending leave or hover. For an unpinned control with
      /// SlideOnHover set, it then starts the hover delay.
      /// </summary>
      private void OnTitleBarEntered( object sender, EventArgs e ) {
         leavePending = false;
         hoverPending = false;
         
         leaveTimer.Stop();
         hoverTimer.Stop();
         
         if ( SlideOnHover && !Open ) {
            hoverTimer.Start();
            
            hoverPending = true;
         }
      }

      /// <summary>
      /// Leaving the title bar starts the leave delay for an unpinned control. If the pointer has
      /// gone into the panel, PreFilterMessage stops the delay again on the next mouse move inside
      /// the bounds, provided the form holds the focus.
      /// </summary>
      private void OnTitleBarExited( object sender, EventArgs e ) {
         leavePending = false;
         hoverPending = false;
         
         leaveTimer.Stop();
         hoverTimer.Stop();
         
         if ( !Open ) {
            leaveTimer.Start();
            
            leavePending = true;
         }
      }
      
      /// <summary>
      /// Fires once after HoverDelay and slides out only if the pointer has stayed since entering
      /// and the panel is not already out. The step interval is SlideDuration divided by
      /// SlideSteps, rounded down and at least 1; for example, 150 / 4 gives 4 ticks of 37 ms.
      /// </summary>
      private void OnHoverTimerTick( object sender, EventArgs e ) {
         hoverTimer.Stop();
         
         if ( hoverPending && !expanded ) {
            expanded = true;
            sliding = true;
            
            slideStep = 0;
            
            slideTimer.Stop();
            slideTimer.Interval = Math.Max( 1, ( SlideDuration / SlideSteps ) );
            slideTimer.Start();
         }
      }

      /// <summary>
      /// Mirror of the hover tick: slides the panel back in if the leave is still pending and the
      /// panel is out. Open stays unchanged throughout.
      /// </summary>
      private void OnLeaveTimerTick( object sender, EventArgs e ) {
         leaveTimer.Stop();
         
         if ( leavePending && expanded ) {
            expanded = false;
            sliding = true;
            
            slideStep = 0;
            
            slideTimer.Stop();
            slideTimer.Interval = Math.Max( 1, ( SlideDuration / SlideSteps ) );
            slideTimer.Start();
         }
      }
   }
}
