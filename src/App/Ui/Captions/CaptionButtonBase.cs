namespace App.Ui.Captions {
    [System.ComponentModel.ToolboxItem(false)]
    internal abstract class CaptionButtonBase : CaptionItemBase, System.Windows.Forms.IMessageFilter {
        protected System.Windows.Forms.ImageList ButtonImages;

        private System.EventHandler closeHandler;

        private System.EventHandler restoreHandler;

        private System.EventHandler maximizeHandler;

        private ContextMenuHandler contextMenuHandler;

        protected App.Ui.Controls.ImageButton PinButton;

        protected App.Ui.Controls.ImageButton CloseButton;

        protected App.Ui.Controls.ImageButton RestoreButton;

        protected MoveOperation ActiveMove;

        protected Pinnable PinnedContent;

        protected bool CloseEnabled;

        protected bool RestoreEnabled;

        protected bool IsStateLocked;

        protected bool IsMaximized;

        protected abstract void LoadImages();

        public event System.EventHandler Close {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                closeHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                closeHandler -= value;
            }
        }

        public event System.EventHandler Restore {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                restoreHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                restoreHandler -= value;
            }
        }

        public event System.EventHandler Maximize {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                maximizeHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                maximizeHandler -= value;
            }
        }

        public event ContextMenuHandler ContextMenuRequested {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                contextMenuHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                contextMenuHandler -= value;
            }
        }

        /// <summary>
        /// Stock color maps are built before CreateButtons, because derived classes assign
        /// EnabledImageAttributes to the new buttons. InitializeColorMaps and CreateButtons are
        /// virtual and run while the derived constructor has not yet started, so overrides must not
        /// depend on fields set there.
        /// </summary>
        public CaptionButtonBase(CaptionBar captionBar, System.Drawing.Size size, System.EventHandler onClose, System.EventHandler onRestore, System.EventHandler onMaximize, ContextMenuHandler onContextMenu) : base(captionBar) {
            // Create stock images
            InitializeColorMaps();

            // Create controls
            PinButton = null;
            RestoreButton = null;
            PinnedContent = null; // Not hidden yet
            ActiveMove = null; // No resizing

            // Default initial state
            CloseEnabled = true;
            RestoreEnabled = true;
            IsStateLocked = false;
            IsMaximized = false;

            // Reduce flicker on repaint
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer, true);

            // Set size properties
            Size = size;

            // Hook event delegates
            if (onClose != null)
                closeHandler += onClose;
            if (onRestore != null)
                restoreHandler += onRestore;
            if (onMaximize != null)
                maximizeHandler += onMaximize;
            if (onContextMenu != null)
                contextMenuHandler += onContextMenu;

            // Create and hook into buttons
            CreateButtons();

            // Need to detect ESC key to cancel resizing
            System.Windows.Forms.Application.AddMessageFilter(this);
        }

        /// <summary>
        /// Setting the target re-evaluates whether a pin button is needed and then lays out again,
        /// so the pin button appears or disappears as the target does or does not implement
        /// Pinnable.
        /// </summary>
        public override DockContainer Target {
            set {
                base.Target = value;
                UpdatePinnedContent();
                LayoutButtons();
            }
        }

        /// <summary>
        /// A null handler means nobody subscribed; the raise is then a no-op rather than an error.
        /// </summary>
        protected virtual void RaiseClose() {
            if (closeHandler != null) {
                closeHandler(this, System.EventArgs.Empty);
            }
        }

        protected virtual void RaiseMaximize() {
            if (maximizeHandler != null) {
                maximizeHandler(this, System.EventArgs.Empty);
            }
        }

        protected virtual void RaiseRestore() {
            if (restoreHandler != null) {
                restoreHandler(this, System.EventArgs.Empty);
            }
        }

        public virtual void ShowContextMenu(System.Drawing.Point screenPoint) {
            if (contextMenuHandler != null) {
                contextMenuHandler(screenPoint);
            }
        }

        /// <summary>
        /// Handlers are removed with new delegate instances; this works because delegate removal
        /// matches on target and method, not on the instance.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Unhook delegate handlers in controls
                if (CloseButton != null) {
                    CloseButton.Click -= new System.EventHandler(CloseButtonClick);
                    CloseButton.GotFocus -= new System.EventHandler(OnButtonGotFocus);
                }

                if (RestoreButton != null) {
                    RestoreButton.Click -= new System.EventHandler(RestoreButtonClick);
                    RestoreButton.GotFocus -= new System.EventHandler(OnButtonGotFocus);
                }

                if (PinButton != null) {
                    PinButton.Click -= new System.EventHandler(PinButtonClick);
                    PinButton.GotFocus -= new System.EventHandler(OnButtonGotFocus);
                }

                // No longer interested in notifications from pinned content
                if (PinnedContent != null)
                    PinnedContent.StateChanged -= new System.EventHandler(OnPinnedContentChanged);

                // Dispose embedded controls
                if (ButtonImages != null)
                    ButtonImages.Dispose();

                // Remove from Application's message filter
                System.Windows.Forms.Application.RemoveMessageFilter(this);
            }
            base.Dispose(disposing);
        }

        public override void SetMaximized(bool maximized) {
            IsMaximized = maximized;
            RefreshRestoreImage();
        }

        public override void SetCloseEnabled(bool enabled) {
            CloseEnabled = enabled;
            LayoutButtons();
        }

        public override void SetRestoreEnabled(bool enabled) {
            // Any change to restore availability also recomputes the lock. While the linked window
            // is in mode Floating the restore button stays inert even if enabled is true.
            IsStateLocked = (ParentWindow.DockingModeProperty == DockingMode.Floating);
            RestoreEnabled = enabled;
            LayoutButtons();
        }

        public override void SetVisible(bool visible) {
            Visible = visible;
        }

        /// <summary>
        /// There is at most one pinned content at a time. Attach is a no-op when one is already
        /// held, so a change of target from one Pinnable to another keeps the first.
        /// </summary>
        protected void UpdatePinnedContent() {
            if (Target != null) {
                // An AutoHidePortal where we provide 'Activate' button
                Pinnable pinnable = Target as Pinnable;
                if (pinnable != null) {
                    AttachPinnedContent(pinnable);
                    return;
                }
            }

            // The window is not an AutoHidePortal, so remove the embedded button
            DetachPinnedContent();
        }

        /// <summary>
        /// The pin button is created, laid out and added before PinnedContent is assigned, yet the
        /// final LayoutButtons runs after it. RefreshButtonImages reads PinnedContent whenever
        /// PinButton exists, so that call must stay after the assignment.
        /// </summary>
        protected void AttachPinnedContent(Pinnable content) {
            if (PinnedContent == null) {
                // Create activate button
                CreatePinButton();
                // Index 0 is only a starting image; RefreshButtonImages replaces it during the
                // LayoutButtons call below.
                PinButton.Image = ButtonImages.Images[0];
                PinButton.Click += new System.EventHandler(PinButtonClick);
                PinButton.GotFocus += new System.EventHandler(OnButtonGotFocus);

                // Base class creates IActiveButton function
                LayoutPinButton();

                // Make sure activate button is on top
                Controls.Add(PinButton);

                // Remember which control is the active one
                PinnedContent = content;
                PinnedContent.StateChanged += new System.EventHandler(OnPinnedContentChanged);

                // Update graphics
                LayoutButtons();
            }
        }

        protected virtual void CreatePinButton() {
            PinButton = new App.Ui.Controls.ImageButton();
        }

        /// <summary>
        /// PinnedContent is cleared before the button is removed and disposed. Layout is run last,
        /// once PinButton is null, so the pin slot is skipped.
        /// </summary>
        protected void DetachPinnedContent() {
            if (PinnedContent != null) {
                // No longer interested in notifcations
                PinnedContent.StateChanged -= new System.EventHandler(OnPinnedContentChanged);

                // Remember to remove from here, so that 'set' property code will know that there is no AutoHide window active
                PinnedContent = null;

                // Remove from array of buttons
                App.Ui.Rendering.ControlCollectionHelper.Remove(Controls, PinButton);

                // Base class removes IActiveButton
                ReleasePinButtonSpace();

                // Remove event delegate
                PinButton.Click -= new System.EventHandler(PinButtonClick);
                PinButton.GotFocus -= new System.EventHandler(OnButtonGotFocus);

                // Get rid of the embedded button
                PinButton.Dispose();
                PinButton = null;

                // Update graphics
                LayoutButtons();
            }
        }

        protected void OnPinnedContentChanged(object sender, System.EventArgs e) {
            RefreshButtonImages();
        }

        protected void PinButtonClick(object sender, System.EventArgs e) {
            // Check to ensure we have a linked control
            if (ParentWindow != null) {
                // PinnedContent is read without a null check. This handler is only hooked while a
                // pin button exists, and that is the same period in which PinnedContent is set.
                if (PinnedContent.CanPin()) {
                    // Find out if active control is for this caption
                    if (PinnedContent.IsPinned(ParentWindow)) {
                        // Yes, then show all
                        PinnedContent.Unpin();
                    }
                    else {
                        // Change from hide to normal visibility
                        PinnedContent.Pin(ParentWindow);
                    }
                }
            }
        }

        protected void CloseButtonClick(object sender, System.EventArgs e) {
            if (CloseEnabled) {
                RaiseClose();
            }
        }

        protected void RestoreButtonClick(object sender, System.EventArgs e) {
            if (RestoreEnabled && !IsStateLocked) {
                RaiseMaximize();
            }
        }

        protected void OnButtonGotFocus(object sender, System.EventArgs e) {
            if (ParentWindow != null) {
                ParentWindow.OnCaptionFocused(this);
            }
        }

        /// <summary>
        /// A double click first drops any resize started by the preceding mouse down, so the second
        /// click does not leave a move operation running.
        /// </summary>
        protected override void OnDoubleClick(System.EventArgs e) {
            if (!IsDisposed) {
                // Do we need to cancel window resizing
                if (ActiveMove != null) {
                    ActiveMove = null;
                }
            }

            // Check we are allow docking and ctrl dbl-click is OK
            if (Manager.AllowToggle && Manager.AllowDocking) {
                // Fire event to handler
                RaiseRestore();

                // Toggle the dock state
                Manager.ToggleFloating();
            }
        }

        /// <summary>
        /// A second mouse down while a move is active ends that move through EndMove instead of
        /// starting a new one. Only a left press on a ContentWindow may begin a move.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
            if (!IsDisposed) {
                // Check if we are in the middle of a resizing
                if (ActiveMove != null) {
                    ActiveMove.EndMove(e);
                    ActiveMove = null;
                } else {
                    // Do we need to start a resizing
                    if ((e.Button == System.Windows.Forms.MouseButtons.Left) && Manager.AllowDocking && ParentWindow.AllowDocking) {
                        // Only windows that can dock can be resized
                        if (ParentWindow is ContentWindow) {
                            ActiveMove = new MoveOperation(this, (ContentWindow)ParentWindow, new System.Drawing.Point(e.X, e.Y));
                        }
                    }

                    // Give us the focus
                    Focus();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
            if (!IsDisposed) {
                // Check if we are in the middle of a resizing
                if (ActiveMove != null) {
                    ActiveMove.OnMouseMove(e);
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// The move is finished before a right-button context menu is raised, so the menu never
        /// opens over an unfinished resize.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
            if (!IsDisposed) {
                // Check if we are in the middle of a resizing
                if (ActiveMove != null) {
                    ActiveMove.OnMouseUp(e);
                    ActiveMove = null;
                }

                // Should we display a context menu
                if (e.Button == System.Windows.Forms.MouseButtons.Right) {
                    // Convert to screen positionings
                    System.Drawing.Point screenPoint = PointToScreen(new System.Drawing.Point(e.X, e.Y));
                    ShowContextMenu(screenPoint);
                }
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Invalidation on every resize is needed because the grip lines in OnPaint are measured
        /// from the client size.
        /// </summary>
        protected override void OnResize(System.EventArgs e) {
            Invalidate();
            base.OnResize(e);
        }

        protected virtual void InitializeColorMaps() {
            // NOP
        }

        protected virtual void LayoutPinButton() {
            // NOP
        }

        protected virtual void ReleasePinButtonSpace() {
            // NOP
        }

        protected virtual void RefreshButtonImages() {
            // NOP
        }

        protected virtual void RefreshRestoreImage() {
            // NOP
        }

        protected virtual void LayoutButtons() {
            // NOP
        }

        /// <summary>
        /// Derived classes must create CloseButton and RestoreButton before calling this base
        /// version, or those buttons get no handlers.
        /// </summary>
        protected virtual void CreateButtons() {
            // Assign delegates to the embedded buttons
            if (CloseButton != null) {
                CloseButton.Click += new System.EventHandler(CloseButtonClick);
                CloseButton.GotFocus += new System.EventHandler(OnButtonGotFocus);
            }

            if (RestoreButton != null) {
                RestoreButton.Click += new System.EventHandler(RestoreButtonClick);
                RestoreButton.GotFocus += new System.EventHandler(OnButtonGotFocus);
            }
        }

        /// <summary>
        /// Only Escape presses while a move is active are consumed. Returning true stops the key
        /// from reaching any other control; every other message passes through.
        /// </summary>
        public bool PreFilterMessage(ref System.Windows.Forms.Message m) {
            // Is this for keyboard presses
            if (m.Msg == 256) {
                // Is it the Escape key?
                if ((int)m.WParam == 27) {
                    // Have we started a resizing
                    if (ActiveMove != null) {
                        // Cancel the resizing process
                        ActiveMove.EndMove(null);
                        ActiveMove = null;
                        return true;
                    }
                }
            }

            return false;
        }

        // Define statics
        protected static System.Drawing.Imaging.ImageAttributes EnabledImageAttributes = new System.Drawing.Imaging.ImageAttributes();

        protected static System.Drawing.Imaging.ImageAttributes DisabledImageAttributes = new System.Drawing.Imaging.ImageAttributes();
    }
}
