using App.Ui.Controls;
using App.Ui.Rendering;
using App.Ui.Win32;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System;
namespace App.Controls.Commands
{
    /// <summary>
    /// Command Control.
    /// </summary>
    [ToolboxItem(false)]
    internal class CommandControl : UserControl, ISupportInitialize
    {
        /// <summary>
        /// Private window message used to defer layout; the control posts it to itself from
        /// InvalidateLayout and handles it in WndProc.
        /// </summary>
        private static readonly int LayoutMessage = 1025;

        // private fields
        CommandBorder border;
        private VisualStyle style;
        private BarOrientation orientation;
        private Side textPlacement;
        ContentMode displayMode;
        bool topLevel;
        bool autoSize;
        bool equalHeight;
        bool equalWidth;
        bool gradientBackground;
        bool horizontalText;
        CommandCollection commands;
        CommandCollection extraCommands;
        int initCount;
        bool mouseOver;
        bool layoutRequired;
        Timer tooltipTimer;
        Timer updateTimer;
        Point tooltipMousePosition;
        CommandButton tooltipButton;
        TooltipPopup tooltip;
        ILayoutCalculator layoutEngine;
        CommandColors colorScheme;
        ButtonCollection buttons;
        MouseButtons captureButton;
        bool mouseCaptured;
        CommandButton activeButton;

        /// <summary>
        /// Initialize a new instance of the CommandControl class.
        /// </summary>
        public CommandControl()
        {
            // Prevent flicker
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);

            // Fields must exist before the Reset calls. HoverDelay, UpdateDelay and UpdateEnabled
            // write straight to the timers, and BorderSize uses border.
            InitializeFields();
            InitializeComponent();

            // Apply default property values
            BeginInit();
            ResetStyle();
            ResetButtonOrientation();
            ResetTextPlacement();
            ResetDisplayMode();
            ResetDock();
            ResetBorderSize();
            ResetTopLevel();
            ResetEqualHeight();
            ResetEqualWidth();
            ResetHoverDelay();
            ResetUpdateDelay();
            ResetUpdateEnabled();
            ResetAutoSize();
            ResetGradientBackground();
            ResetHorizontalText();
            EndInit();
        }

        private void InitializeFields()
        {
            // Initialize fields
            colorScheme = new CommandColors(this);
            layoutEngine = new DefaultLayoutEngine();
            buttons = new ButtonCollection();
            border = new CommandBorder();
            initCount = 0;
            layoutRequired = false;

            // No buttons being held
            captureButton = MouseButtons.None;

            mouseCaptured = false;
            activeButton = null;
            tooltipButton = null;

            // Monitor changes to spacing area
            border.Changed += new EventHandler(OnBorderChanged);

            // Create command collections
            commands = new CommandCollection();
            extraCommands = new CommandCollection();

            // Monitor changes to commands
            commands.Clearing += new CollectionResetHandler(OnCommandsCleared);
            commands.Cleared += new CollectionResetHandler(OnCommandsChanged);
            commands.Inserted += new ItemChangedHandler(OnCommandAdded);
            commands.Removed += new ItemChangedHandler(OnCommandRemoved);
            extraCommands.Clearing += new CollectionResetHandler(OnCommandsCleared);
            extraCommands.Cleared += new CollectionResetHandler(OnCommandsChanged);
            extraCommands.Inserted += new ItemChangedHandler(OnCommandAdded);
            extraCommands.Removed += new ItemChangedHandler(OnCommandRemoved);

            // Create defaults for timers
            tooltipTimer = new Timer();
            tooltipTimer.Tick += new EventHandler(OnTooltipTimerTick);
            updateTimer = new Timer();
            updateTimer.Tick += new EventHandler(OnUpdateTimerTick);
        }

        /// <summary>
        /// Signals the object that initialization is starting.
        /// </summary>
        public void BeginInit()
        {
            // Calls nest. Every BeginInit needs a matching EndInit, or initCount stays above zero
            // and CalculateSize and ApplyLayout never run.
            initCount++;
        }

        /// <summary>
        /// Signals the object that initialization is complete.
        /// </summary>
        public void EndInit()
        {
            initCount--;
            // Only the outermost EndInit triggers layout. An unbalanced extra EndInit drives the
            // count negative, and layout then stays suspended.
            if (initCount == 0)
            {
                InvalidateLayout();
            }
        }

        /// <summary>
        /// Gets and sets the background color of the control.
        /// </summary>
        public override Color BackColor
        {
            set
            {
                base.BackColor = value;
                // An explicit color turns off DefaultBaseColor, and with it the Office2003
                // gradient in OnPaint. ResetBackColor turns the gradient back on.
                colorScheme.DefineBaseColor(BackColor);
                colorScheme.DefaultBaseColor = false;
            }

            get
            {
                return base.BackColor;
            }
        }

        /// <summary>
        /// Resets the back color to the default value.
        /// </summary>
        public override void ResetBackColor()
        {
            base.ResetBackColor();
            colorScheme.DefineBaseColor(BackColor);
            colorScheme.DefaultBaseColor = true;
        }

        /// <summary>
        /// Gets or sets the visual style appeareance to use.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(VisualStyle), "Office2003")]
        [Description("Indicates which visual style to draw with.")]
        public VisualStyle Style
        {
            get
            {
                return style;
            }

            set
            {
                if (style != value)
                {
                    style = value;

                    InvalidateLayout();
                }
            }
        }

        public void ResetStyle()
        {
            this.Style = VisualStyle.Office2003;
        }

        /// <summary>
        /// Gets and sets the orientation of the buttons.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(typeof(BarOrientation), "Horizontal")]
        public BarOrientation ButtonOrientation
        {
            get
            {
                return orientation;
            }

            set
            {
                if (orientation != value)
                {
                    orientation = value;

                    InvalidateLayout();
                }
            }
        }

        public void ResetButtonOrientation()
        {
            ButtonOrientation = BarOrientation.Horizontal;
        }

        /// <summary>
        /// Gets or sets the alignment of a button on the command control.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Side), "Right")]
        [Description("Determines where text is drawn relative to any image.")]
        public Side TextPlacement
        {
            get
            {
                return textPlacement;
            }

            set
            {
                if (textPlacement != value)
                {
                    textPlacement = value;

                    InvalidateLayout();
                }
            }
        }

        public void ResetTextPlacement()
        {
            TextPlacement = Side.Right;
        }

        /// <summary>
        /// Gets and sets the command control display type.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(ContentMode), "Both")]
        [Description("Determines if the image and text are drawn.")]
        public ContentMode DisplayMode
        {
            get
            {
                return displayMode;
            }

            set
            {
                if (displayMode != value)
                {
                    displayMode = value;

                    InvalidateLayout();
                }
            }
        }

        public void ResetDisplayMode()
        {
            this.DisplayMode = ContentMode.Both;
        }

        /// <summary>
        /// Gets and sets the commands to be displayed.
        /// </summary>
        [Category("Behavior")]
        [Localizable(true)]
        [Description("Collection of commands to manage.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("Crownwood.DotNetMagic.Controls.Command.CommandCollectionEditor", typeof(UITypeEditor))]
        public CommandCollection Commands
        {
            get
            {
                return commands;
            }
        }

        /// <summary>
        /// Gets and sets the dock style.
        /// </summary>
        [DefaultValue(typeof(DockStyle), "Top")]
        public new DockStyle Dock
        {
            get
            {
                return base.Dock;
            }

            set
            {
                if (base.Dock != value)
                {
                    base.Dock = value;

                    // Docking sets the orientation field directly, skipping the ButtonOrientation
                    // setter. The single InvalidateLayout below then covers both changes.
                    switch (value)
                    {
                        case DockStyle.Top:
                        case DockStyle.Bottom:
                            orientation = BarOrientation.Horizontal;
                            break;
                        case DockStyle.Left:
                        case DockStyle.Right:
                            orientation = BarOrientation.Vertical;
                            break;
                        case DockStyle.None:
                            orientation = BarOrientation.Horizontal;
                            break;
                    }

                    InvalidateLayout();
                }
            }
        }

        public void ResetDock()
        {
            this.Dock = DockStyle.Top;
        }

        /// <summary>
        /// Gets and sets the command control spacing and appearance values.
        /// </summary>
        [Category("Appearance")]
        [Description("Determines size of border around commmands area.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CommandBorder BorderSize
        {
            get
            {
                return border;
            }
        }

        public void ResetBorderSize()
        {
            border.ResetLeft();
            border.ResetRight();
            border.ResetTop();
            border.ResetBottom();
        }

        /// <summary>
        /// Gets or sets if the top level top and bottom buttons have equal heights.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates if all buttons have equal height of tallest button.")]
        public bool EqualHeight
        {
            get
            {
                return equalHeight;
            }

            set
            {
                if (equalHeight != value)
                {
                    equalHeight = value;

                    InvalidateLayout();
                }
            }
        }

        public void ResetEqualHeight()
        {
            this.EqualHeight = true;
        }

        /// <summary>
        /// Gets or sets if the top level top and bottom buttons have equal widths.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Indicates if all buttons have equal width of widest button.")]
        public bool EqualWidth
        {
            get
            {
                return equalWidth;
            }

            set
            {
                if (equalWidth != value)
                {
                    equalWidth = value;

                    InvalidateLayout();
                }
            }
        }

        public void ResetEqualWidth()
        {
            this.EqualWidth = false;
        }

        /// <summary>
        /// Gets or sets the number of milliseconds before showing tooltips.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(500)]
        [Description("Number of milliseconds between mouse hovering and showing tooltips.")]
        public int HoverDelay
        {
            get
            {
                return tooltipTimer.Interval;
            }

            set
            {
                // The timer's Interval must be positive, so zero or negative values are rejected
                // by the Timer.
                tooltipTimer.Interval = value;
            }
        }

        public void ResetHoverDelay()
        {
        	this.HoverDelay = 500;
        }

        /// <summary>
        /// Gets or sets the number of milliseconds before firing top level update handlers.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(500)]
        [Description("Number of milliseconds between update handlers for top level commands being fired.")]
        public int UpdateDelay
        {
            get
            {
                return updateTimer.Interval;
            }

            set
            {
                updateTimer.Interval = value;
            }
        }

        public void ResetUpdateDelay()
        {
        	this.UpdateDelay = 500;
        }

        /// <summary>
        /// Gets or sets eif top level update handlers should be fired.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Should updates be fired automatically for top level commands.")]
        public bool UpdateEnabled
        {
            get
            {
                return updateTimer.Enabled;
            }

            set
            {
                updateTimer.Enabled = value;
            }
        }

        public void ResetUpdateEnabled()
        {
        	this.UpdateEnabled = true;
        }

        /// <summary>
        /// Gets or sets if the control should resize to match content.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Should the control be sized automatically to match contents.")]
        public new bool AutoSize
        {
            get
            {
                return autoSize;
            }

            set
            {
                // Changing this does not invalidate the layout. It takes effect on the next layout
                // pass.
                autoSize = value;
            }
        }

        public void ResetAutoSize()
        {
        	this.AutoSize = true;
        }

        /// <summary>
        /// Gets or sets if the background should be painted with a gradient when using Office2003 appearance.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Should the background be drawn with a gradient when using Office2003 style.")]
        public bool GradientBackground
        {
            get
            {
                return gradientBackground;
            }

            set
            {
                if (gradientBackground != value)
                {
                    gradientBackground = value;

                    Invalidate();
                }
            }
        }

        public void ResetGradientBackground()
        {
        	this.GradientBackground = true;
        }

        /// <summary>
        /// Gets or sets if the text should be paainted horizontal even when showing in vertical orientation.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Should the text be drawn horizontal even when showing in vertical orientation.")]
        public bool HorizontalText
        {
            get
            {
                return horizontalText;
            }

            set
            {
                if (horizontalText != value)
                {
                    horizontalText = value;

                    InvalidateLayout();
                }
            }
        }

        public void ResetHorizontalText()
        {
        	this.HorizontalText = false;
        }

        /// <summary>
        /// Retrieve the preferred size of the control.
        /// </summary>
        public Size CalculateSize()
        {
            // If we are not delaying any calculations
            if (initCount == 0)
            {
                // Measure only reports the size the buttons need. ApplyLayout is what actually
                // positions them.
                Rectangle r = layoutEngine.Measure(buttons, colorScheme);

                // Add on the width of the border borders
                if (ButtonOrientation == BarOrientation.Horizontal)
                {
                    r.Width += this.BorderSize.Width;
                    r.Height += this.BorderSize.Height;
                }
                else
                {
                    r.Width += this.BorderSize.Height;
                    r.Height += this.BorderSize.Width;
                }

                // Layout with new size information
                ApplyLayout();

                return r.Size;
            }
            else
                return Size.Empty;
        }

        /// <summary>
        /// Return rectangle that should be used to position popups.
        /// </summary>
        public Rectangle GetCommandBounds(CommandBase command)
        {
            // Returns Rectangle.Empty when the command is not in Commands or its button is hidden.
            Rectangle r = Rectangle.Empty;

            if (Commands.Contains(command))
            {
                // Buttons are kept at the same index as their command, because OnCommandAdded and
                // OnCommandRemoved insert and remove at the collection's index.
                int index = Commands.IndexOf(command);

                // Only the Commands collection is searched here. Buttons created for extraCommands
                // share the same list, so the index only matches while extraCommands adds none in
                // front.
                CommandButton c = buttons[index];
                if (c.Visible)
                    r = c.Bounds;
            }

            return r;
        }

        /// <summary>
        /// Refresh all command data elements.
        /// </summary>
        public void UpdateCommands()
        {
            // Executing each top-level command refreshes its state. Refreshed then feeds back
            // through OnCommandStateChanged into a relayout.
            foreach (CommandBase c in commands)
                c.Execute();
        }

        /// <summary>
        /// Gets or sets if the control is flagged as a top level listener.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(true)]
        protected internal bool TopLevel
        {
            get
            {
                return topLevel;
            }

            set
            {
                if (topLevel != value)
                {
                    topLevel = value;

                    InvalidateLayout();
                }
            }
        }

        protected internal void ResetTopLevel()
        {
        	this.TopLevel = true;
        }

        /// <summary>
        /// Raises the Resize event.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // If the dimensions are changed then the control needs
            // to be repainted to prevent screen garbage.
            InvalidateLayout();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the CommandControl and optionally releases the managed resources
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The timers are stopped before the base dispose so that no tick runs against a
            // disposed control.
            updateTimer.Stop();
            tooltipTimer.Stop();
            updateTimer.Dispose();
            tooltipTimer.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the PaintBackground event.
        /// </summary>
        /// <param name="e">An PaintEventArgs containing the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Nothing to do here as OnPaint draws the background itself
        }

        /// <summary>
        /// Raises the Paint event.
        /// </summary>
        /// <param name="e">A PaintEventArgs containing the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Do we need to cause a recalculation?
            if (layoutRequired)
                ApplyLayout();

            // If using the Office2003 visual style
            if ((colorScheme.DefaultBaseColor) && (Style == VisualStyle.Office2003))
            {
                // Paint the background with a gradient
                MenuPainter.DrawGradientBackground(e.Graphics, this, colorScheme.BaseColor,
                                   colorScheme.BaseColor1, colorScheme.BaseColor2, gradientBackground);
            }
            else
            {
                // Paint with a solid brush
                using (SolidBrush sb = new SolidBrush(colorScheme.BaseColor))
                    e.Graphics.FillRectangle(sb, e.ClipRectangle);
            }

            // Draw each command
            foreach (CommandButton c in buttons)
                c.Draw(e.Graphics, e.ClipRectangle);
        }

        /// <summary>
        /// Process removal of the entire collection.
        /// </summary>
        protected virtual void OnCommandsCleared()
        {
            // Unhooks Refreshed from every command before the collection empties. Otherwise
            // cleared commands would keep the control alive and keep forcing layouts.
            foreach (CommandBase c in commands)
                c.Refreshed -= new EventHandler(OnCommandStateChanged);

            buttons.Clear();
        }

        /// <summary>
        /// Process a change to the collection.
        /// </summary>
        protected virtual void OnCommandsChanged()
        {
            InvalidateLayout();
        }

        /// <summary>
        /// Process insertion of a command.
        /// </summary>
        protected virtual void OnCommandAdded(int index, object value)
        {
            // Cast to correct type
            CommandBase s = (value as CommandBase);

            // The button is inserted at the same index as its command. That shared index is what
            // lets GetCommandBounds and OnCommandRemoved map a command to its button.
            buttons.Insert(index, new CommandButton(colorScheme, s));

            // Handle event when this Command changes
            s.Refreshed += new EventHandler(OnCommandStateChanged);

            InvalidateLayout();
        }

        /// <summary>
        /// Process removing of a command.
        /// </summary>
        protected virtual void OnCommandRemoved(int index, object value)
        {
            // Cast to correct type
            CommandBase s = (value as CommandBase);

            // Stop monitoring removed item
            s.Refreshed -= new EventHandler(OnCommandStateChanged);

            // Remove associated button
            buttons.RemoveAt(index);

            InvalidateLayout();
        }

        /// <summary>
        /// Process notifcation from a Command that something has changed.
        /// </summary>
        protected void OnCommandStateChanged(object sender, EventArgs e)
        {
            InvalidateLayout();
        }

        /// <summary>
        /// Request a repaint of the control.
        /// </summary>
        protected void InvalidateLayout()
        {
            // Returns early once the control is disposed. Touching Handle here would otherwise try
            // to create a window for a disposed control.
            if (!base.IsDisposed)
            {
                layoutRequired = true;

                // Reading Handle forces the window to be created if it does not exist yet.
                // BeginInvoke queues the layout, so several changes in a row share one layout pass
                // and one repaint.
                if (base.Handle != IntPtr.Zero)
                    BeginInvoke(new MethodInvoker(delegate { if (layoutRequired) { ApplyLayout(); Invalidate(); } }));

                Invalidate();
            }
        }

        /// <summary>
        /// Layout all the buttons.
        /// </summary>
        protected void ApplyLayout()
        {
            // If we are not delaying any calculations
            if (initCount == 0)
            {
                // Unlike Measure, Arrange positions the buttons, and it returns the bounds they
                // occupy.
                Rectangle r = layoutEngine.Arrange(buttons, colorScheme);

                if (AutoSize)
                {
                    // Add on the width of the border borders
                    if (ButtonOrientation == BarOrientation.Horizontal)
                    {
                        r.Width += this.BorderSize.Width;
                        r.Height += this.BorderSize.Height;
                    }
                    else
                    {
                        r.Width += this.BorderSize.Height;
                        r.Height += this.BorderSize.Width;
                    }

                    // Change only the axis that can be changed by user
                    switch (Dock)
                    {
                        case DockStyle.Top:
                        case DockStyle.Bottom:
                            // Only change the height
                            base.Height = r.Height;
                            break;
                        case DockStyle.Left:
                        case DockStyle.Right:
                            // Only change the width
                            base.Width = r.Width;
                            break;
                        case DockStyle.None:
                            // Change both
                            base.Height = r.Height;
                            base.Width = r.Width;
                            break;
                    }
                }

                // Cleared even when AutoSize is off, because the buttons have already been
                // arranged. Setting Height or Width above can raise OnResize, which sets the flag
                // again.
                layoutRequired = false;
            }
        }

        /// <summary>
        /// Raises the MouseEnter event.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            mouseOver = true;
        }

        /// <summary>
        /// Raises the MouseMove event.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            CheckTooltip();

            // Which command is mouse pointing at?
            CommandButton c = ButtonFromPoint(new Point(e.X, e.Y));

            // Only check the hot tracking if left/right mouse is not in use
            if (!mouseCaptured)
            {
                // Find the form we are inside
                Form f = FindForm();

                // If the parent does not have focus
                if ((f != null) && (!f.ContainsFocus))
                    c = null;

                SetHotButton(c);
            }
            else
                TrackPressed(c);
        }

        /// <summary>
        /// Raises the MouseDown event.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);

            // Are we showing a popup control?
            if (IsPopupOpen)
                ClearActiveButton();

            // If the mouse is not pressed
            if (!mouseCaptured)
            {
                // Remove any popup
                RemoveTooltip();

                // Process left mouse down
                if (e.Button == MouseButtons.Left)
                {
                    // Which command is mouse pointing at?
                    CommandButton c = ButtonFromPoint(p);

                    // Did we find a command?
                    if (c != null)
                    {
                        // Should we show the popup?
                        if (ShouldShowPopup(c))
                            OpenPopup(c, p);
                        else
                        {
                            // If not already pressed
                            PressButton(c, p);

                            // Take ownership of left/right button
                            captureButton = e.Button;
                            mouseCaptured = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the MouseUp event.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Was the left button down?
            if (mouseCaptured)
            {
                // Only interested in the first button up event
                if (e.Button == captureButton)
                {
                    mouseCaptured = false;
                    this.Capture = false;

                    // Action the active pressing
                    ReleasePressed();

                    // Hot tracking is restored on release only if the pointer is still inside the
                    // control.
                    if (mouseOver)
                    {
                        CommandButton c = ButtonFromPoint(new Point(e.X, e.Y));
                        SetHotButton(c);
                    }
                }
                else
                {
                    // Stop mouse leaving us, so it only goes away on 
                    // the first mouse button that was used 
                    this.Capture = true;
                }
            }
        }

        /// <summary>
        /// Raises the MouseLeave event.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Remove any popup
            RemoveTooltip();

            // Remove any hot tracking
            ClearActiveButton();

            // Remember we had to left ourself
            mouseOver = false;

            // Remember mouse button has left too
            mouseCaptured = false;
        }

        /// <summary>
        /// Override the main window message processing.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Was is our special internal message?
            if ((m.Msg == LayoutMessage) && (layoutRequired))
            {
                // Runs only while layoutRequired is set. A posted message that arrives after
                // OnPaint has already arranged the buttons does nothing.
                ApplyLayout();
                Invalidate();
            }

            base.WndProc(ref m);
        }

        void InitializeComponent()
        {
            this.Name = "CommandControl";
        }

        void OnBorderChanged(object sender, EventArgs e)
        {
            InvalidateLayout();
        }

        void SetHotButton(CommandButton button)
        {
            // If the mouse is pointing at a different location
            if (button != activeButton)
            {
                // Remove hot tracking from existing item
                ClearActiveButton();

                // Remember new item
                activeButton = button;

                if (activeButton != null)
                {
                    activeButton.State = ItemState.HotTrack;
                    Invalidate(activeButton.Bounds);
                }
            }
        }

        void OpenPopup(CommandButton button, Point point)
        {
            RemoveTooltip();

            // Remove hot tracking from existing item
            ClearActiveButton(button);

            activeButton = button;

            if (activeButton != null)
            {
                activeButton.State = ItemState.Open;
                Invalidate(activeButton.Bounds);
                // Callers reach this only after ShouldShowPopup, so the cast to IPopup is assumed
                // to succeed.
                IPopup cb = (button.Command as IPopup);
                cb.Open(point);
            }
        }

        void PressButton(CommandButton button, Point point)
        {
            RemoveTooltip();

            // Remove hot tracking from existing item
            ClearActiveButton(button);

            activeButton = button;

            if (activeButton != null)
            {
                activeButton.State = ItemState.Pressed;
                Invalidate(activeButton.Bounds);
            }
        }

        void TrackPressed(CommandButton button)
        {
            // Focus moving from or to different button?
            if (button == activeButton)
            {
                // Only interested if mouse down pressing
                if (activeButton.State != ItemState.Pressed)
                {
                    activeButton.State = ItemState.Pressed;
                    Invalidate(activeButton.Bounds);
                }
            }
            else
            {
                // Only interested if use is Moving - not if we are dropping
                // the popup window because it is open state
                if (activeButton.State != ItemState.HotTrack)
                {
                    activeButton.State = ItemState.HotTrack;
                    Invalidate(activeButton.Bounds);
                }
            }
        }

        void ReleasePressed()
        {
            if (activeButton != null)
            {
                // The command fires only if the pointer is still over the pressed button.
                // TrackPressed drops it to HotTrack once the pointer leaves.
                if (activeButton.State == ItemState.Pressed)
                    activeButton.Command.Activate();

                ClearActiveButton();
            }
        }

        void ClearActiveButton(CommandButton button)
        {
            if (activeButton != button)
                ClearActiveButton();
        }

        void ClearActiveButton()
        {
            if (activeButton != null)
            {
                // Closing the popup also ends mouse capture, so the next MouseMove goes back to
                // hot tracking.
                if (activeButton.State == ItemState.Open)
                {
                    IPopup cb = (activeButton.Command as IPopup);
                    cb.Close();

                    // Turn off mouse drag popping behaviour
                    mouseCaptured = false;
                }

                activeButton.State = ItemState.Normal;
                Invalidate(activeButton.Bounds);
                activeButton = null;
            }
        }

        CommandButton ButtonFromPoint(Point point)
        {
            return ButtonFromPoint(point, true);
        }

        CommandButton ButtonFromPoint(Point point, bool enabledOnly)
        {
            foreach (CommandButton c in buttons)
            {
                if (c.Visible)
                {
                    // If we are checking for enabled only, or
                    // are checking for both enabled/enabled and
                    // the control is enabled ...
                    if ((!enabledOnly) || (enabledOnly && c.Command.Enabled))
                    {
                        if (c.Contains(point))
                            return c;
                    }
                }
            }

            return null;
        }

        bool IsPopupOpen
        {
            get
            {
                return ((activeButton != null) && (activeButton.State == ItemState.Open));
            }
        }

        bool ShouldShowPopup(CommandButton button)
        {
            IPopup cb = (button.Command as IPopup);

            // If it it a command popup object...
            if (cb != null)
            {
                // ...check its popup state
                if (cb.IsOpen())
                    return true;
            }

            return false;
        }

        void CheckTooltip()
        {
            // Is there a current popup showing
            if (tooltip == null)
            {
                // Find form holding us
                Form f = FindForm();

                // If the form has focus ...
                if ((f == null) || ((f != null) && (f.ContainsFocus)))
                {
                    // Remove and add back (if necessary) a new timer
                    tooltipTimer.Stop();
                    tooltipTimer.Start();
                    tooltipMousePosition = Control.MousePosition;
                }
            }
            else
            {
                // Mouse still over the same button ...
                Point p = PointToClient(Control.MousePosition);
                CommandButton c = ButtonFromPoint(p, false);
                if (c != null)
                {
                    // Is it a diferent button...
                    if (c != tooltipButton)
                    {
                        // Does it have some text?
                        if (c.Command.ToolTipText.Length > 0)
                        {
                            tooltipButton = c;
                            tooltip.Text = c.Command.ToolTipText;
                            tooltip.ShowAt(new Point(Control.MousePosition.X,
                                                Control.MousePosition.Y + 24));
                        }
                        else
                            RemoveTooltip();
                    }
                }
                else
                {
                    // Remove any popup
                    RemoveTooltip();
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // A hidden control takes its tooltip with it
            if (!Visible)
                RemoveTooltip();

            base.OnVisibleChanged(e);
        }

        void RemoveTooltip()
        {
            // Remove existing timer, just in case
            tooltipTimer.Stop();

            // Remove existing popup
            if (tooltip != null)
            {
                // The tooltip is closed and disposed, then the field is cleared. A new
                // TooltipPopup is created on the next timer tick.
                tooltip.Close();
                tooltip.Dispose();
                tooltip = null;
                tooltipButton = null;
            }
        }

        void OnTooltipTimerTick(object sender, EventArgs e)
        {
            tooltipTimer.Stop();

            // Show a popup if the mouse has not moved and is located
            // over a control that has a non-zero size tooltip, and the control is still shown.
            if (Visible && (Control.MouseButtons == 0) && (Control.MousePosition == tooltipMousePosition))
            {
                // Mouse still over the same button ...
                Point p = PointToClient(Control.MousePosition);
                CommandButton c = ButtonFromPoint(p, false);

                if ((c != null) && (c.Command.ToolTipText.Length > 0))
                {
                    tooltipButton = c;
                    tooltip = new TooltipPopup(Style);
                    tooltip.Text = c.Command.ToolTipText;
                    // Placed 24 pixels below the cursor in screen coordinates, so the tip does not
                    // cover the pointer.
                    tooltip.ShowAt(new Point(Control.MousePosition.X,
                                             Control.MousePosition.Y + 24));
                }
            }
        }

        void OnUpdateTimerTick(object sender, EventArgs e)
        {
            // Fires every UpdateDelay milliseconds while UpdateEnabled is true.
            UpdateCommands();
        }
    }
}
