using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// Status bar hosting a collection of panels.
	/// </summary>
	[ToolboxBitmap(typeof(StatusBarControl))]
	internal class StatusBarControl : System.Windows.Forms.Panel
	{
        /// <summary>
        /// The status bar answers this hit-test message itself so that Windows treats the grip
        /// corner as the window's bottom-right sizing border. Dragging there then resizes the
        /// top-level window with no mouse handling in this control.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        private const int HTBOTTOMRIGHT = 17;

        /// <summary>
        /// The same 16 pixels set both the corner that reacts to the mouse and the width that
        /// layout keeps free of panels. Change both sizes together, or panels will overlap the live
        /// grip area.
        /// </summary>
        private static int s_minSizingGripWidth = 16;
        private static int s_minSizingGripHeight = 16;

		private int m_padLeft;
		private int m_padRight;
		private int m_padTop;
		private int m_padBottom;
		private bool m_sizeGrip;
        private bool m_useOffice2003Background;
		private bool m_draw2003Background;
		private StatusPanelCollection m_panels;
		private VisualStyle m_style;
        private ColorScheme m_colors;

        public StatusBarControl()
        {
            Bootstrap.SetupStockColors();

            // Prevent flicker
            SetStyle(ControlStyles.UserPaint | 
                     ControlStyles.ResizeRedraw | 
                     ControlStyles.AllPaintingInWmPaint | 
                     ControlStyles.DoubleBuffer, true);

            SetStyle(ControlStyles.Selectable, false);

            // Create the associated collection
            m_panels = new StatusPanelCollection();
            // These four handlers keep one StatusPanelHost child per collection entry, in the same
            // order. Removal and layout rely on a host's index in Controls matching its panel's
            // index in Panels.
            m_panels.Inserted += new ItemChangedHandler(OnPanelInserted);
            m_panels.Removed += new ItemChangedHandler(OnPanelRemoved);
            m_panels.Clearing += new CollectionResetHandler(OnPanelsClearing);
            m_panels.Cleared += new CollectionResetHandler(OnPanelsCleared);

            // Defaults for public properties
			m_draw2003Background = true;
            m_colors = new ColorScheme();
			// The BackColor setter updates m_draw2003Background only when the colour actually
			// changes. So the flag must already be true before this line, or a control left on the
			// default colour would never draw the themed background.
			BackColor = SystemColors.Control;
			Style = VisualStyle.Office2003;
			Dock = DockStyle.Bottom;
			GradientBackground = false;
			SizingGrip = true;
			PadLeft = 1;
			PadRight = 1;
			PadTop = 1;
			PadBottom = 1;

			// Default height
			Height = Font.Height + m_padTop + m_padBottom + 4;
		}

		/// <summary>
		/// Clean up any resources used.
		/// </summary>
		/// <param name="disposing">Called during Dispose or by the finalizer.</param>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose call releases the colour scheme; the finalizer path must
			// not touch other managed objects.
			if( disposing )
				m_colors.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Gets and sets the background colour.
		/// </summary>
		public override Color BackColor 
		{
			get { return base.BackColor; }

			set 
			{ 
				// Choosing any colour other than SystemColors.Control turns off the themed
				// painting for the bar background, the panel backgrounds and the grip colours.
				// Setting it back to Control turns that painting on again.
				if (value != base.BackColor)
				{
					// Remember the default system colour
					m_draw2003Background = (value == SystemColors.Control);

					base.BackColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The designer serialises the colour only when it differs from the default that
		/// ResetBackColor restores.
		/// </summary>
		private bool ShouldSerializeBackColor()
		{
			return (BackColor != SystemColors.Control);
		}

		/// <summary>
		/// Reset the background colour to the default value.
		/// </summary>
		public void ResetBackColor()
		{
			BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Gets and sets the control dock style.
		/// </summary>
		[DefaultValue(typeof(DockStyle), "Bottom")]
		public new DockStyle Dock 
		{
			get { return base.Dock; }
			set { base.Dock = value; }
		}

		/// <summary>
		/// Reset the control dock style to default value.
		/// </summary>
		public void ResetDock()
		{
			Dock = DockStyle.Bottom;
		}

		/// <summary>
		/// Determines how the panels are drawn.
		/// </summary>
		[Category("Appearance")]
		[Description("Determine how the panels are drawn.")]
		[DefaultValue(typeof(VisualStyle), "Office2003")]
		public VisualStyle Style
		{
			get { return m_style; }

			set 
			{ 
				if (m_style != value)
				{
					m_style = value;

					// Set the intended border style in all of its panels
					FrameStyle borderStyle = (m_style != VisualStyle.Flat2) ? FrameStyle.Solid : FrameStyle.Etched;
					// Every child is cast to StatusPanelHost, so Controls must hold nothing else;
					// another control type would throw here and in UpdateLayout.
					foreach (StatusPanelHost panel in Controls)
					{
						// Panels whose Border was set explicitly keep it. Only panels still on
						// their default border follow the style (Etched for Flat2, Solid
						// otherwise).
						if (panel.Panel.HasDefaultBorder)
							panel.Panel.Border = borderStyle;
						panel.Invalidate();
						panel.Panel.Invalidate();
					}
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Reset the drawing style to default value.
		/// </summary>
		public void ResetStyle()
		{
			Style = VisualStyle.Office2003;
		}

		/// <summary>
		/// Gets and sets if the background is drawn with a gradient.
		/// </summary>
		[Category("Appearance")]
		[Description("Should the background be drawn with a gradient when using Office2003 style.")]
		[DefaultValue(false)]
		public bool GradientBackground
		{
			get { return m_useOffice2003Background; }
			set
			{
				if (m_useOffice2003Background != value)
				{
					m_useOffice2003Background = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Reset the gradient background to default value.
		/// </summary>
		public void ResetGradientBackground()
		{
			GradientBackground = false;
		}

		/// <summary>
		/// Gets and sets if the sizing grip is shown.
		/// </summary>
		[Category("Appearance")]
		[Description("Should a sizing grip be shown and operated.")]
		[DefaultValue(true)]
		public bool SizingGrip
		{
			get { return m_sizeGrip; }
			
			set
			{
				if (m_sizeGrip != value)
				{
					m_sizeGrip = value;
					// The grip takes horizontal room from the panels, so switching it on or off
					// needs a full relayout, not just a repaint.
					StateChanged(this, EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Reset the sizing grip to default value.
		/// </summary>
		public void ResetSizingGrip()
		{
			SizingGrip = true;
		}
				
		/// <summary>
		/// Collection of panels to display.
		/// </summary>
		[Category("Appearance")]
		[Description("Collection of panels to display.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public StatusPanelCollection Panels
		{
			get { return m_panels; }
		}
		
		/// <summary>
		/// Gets and sets starting offset for positioning panels.
		/// </summary>
		[Category("Appearance")]
		[Description("Define starting offset for positioning panels.")]
		[DefaultValue(1)]
		public int PadLeft
		{
			get { return m_padLeft; }

			set
			{
				if (m_padLeft != value)
				{
					m_padLeft = value;
					StateChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Reset the dynamic positioning value to default value.
		/// </summary>
		public void ResetPadLeft()
		{
			PadLeft = 1;
		}

		/// <summary>
		/// Gets and sets end offset when positioning panels with spring.
		/// </summary>
		[Category("Appearance")]
		[Description("Define ending offset when positioning with spring.")]
		[DefaultValue(1)]
		public int PadRight
		{
			get { return m_padRight; }

			set 
			{ 
				if (m_padRight != value)
				{
					m_padRight = value;
					StateChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Reset the dynamic positioning value to default value.
		/// </summary>
		public void ResetPadRight()
		{
			PadRight = 1;
		}
		
		/// <summary>
		/// Gets and sets starting offset for positioning panels from top.
		/// </summary>
		[Category("Appearance")]
		[Description("Define starting offset from top when positioning panels.")]
		[DefaultValue(1)]
		public int PadTop
		{
			get { return m_padTop; }
			
			set
			{
				if (m_padTop != value)
				{
					m_padTop = value;
					StateChanged(this, EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Reset the dynamic positioning value to default value.
		/// </summary>
		public void ResetPadTop()
		{
			PadTop = 1;
		}
		
		/// <summary>
		/// Gets and sets offset when positioning from bottom.
		/// </summary>
		[Category("Appearance")]
		[Description("Define offset from bottom when positioning panels.")]
		[DefaultValue(1)]
		public int PadBottom
		{
			get { return m_padBottom; }
			
			set
			{
				if (m_padBottom != value)
				{
					m_padBottom = value;
					StateChanged(this, EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Reset the dynamic positioning value to default value.
		/// </summary>
		public void ResetPadBottom()
		{
			PadBottom = 1;
		}
		
		/// <summary>
		/// Perform actual resizing.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected override void OnResize(EventArgs e)
		{
			// Layout runs before the invalidate so the repaint already sees the new panel bounds.
			UpdateLayout();
			Invalidate();
			base.OnResize(e);
		}

		/// <summary>
		/// Raises the PaintBackground event.
		/// </summary>
		/// <param name="e">A PaintEventArgs containing the event data.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
            // Are we wanting and allowed to paint effects?
			if ((m_style == VisualStyle.Office2003) && m_draw2003Background)
			{
				// The gradient is drawn only in Office2003 style while BackColor is still the
				// system default. Every other case falls back to the plain fill.
				MenuPainter.DrawGradientBackground(e.Graphics, this, m_colors.AppWorkspaceLight, m_colors.AppWorkspaceDark, m_colors.AppWorkspaceBorder, m_useOffice2003Background);
			}
			else
				base.OnPaintBackground(e);
		}

		/// <summary>
		/// Paint the control surface
		/// </summary>
		/// <param name="e">Paint event arguments</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (m_sizeGrip)
			{
				// Only allow sizing grip when the windows is in normal mode
				Form f = FindForm();
				// A maximized or minimized window cannot be resized by dragging, so the grip is
				// neither drawn nor hit-tested then. UpdateLayout applies the same test when it
				// reserves width.
				if ((f != null) && (f.WindowState == FormWindowState.Normal))
				{
					// Which colors to draw with?
					Color darkColor;
					Color lightColor;
					
					// Get colors depending on style
					if ((m_style == VisualStyle.Office2003) && m_draw2003Background)
					{
						darkColor = m_colors.GripDark;
						lightColor = m_colors.GripLight;
					}
					else
					{
						darkColor = ControlPaint.Dark(BackColor);
						lightColor = ControlPaint.Light(BackColor);
					}

					using(Pen darkPen = new Pen(darkColor),
							 lightPen = new Pen(lightColor))
					{
						// Use width/height of the control client area, not of the client bounds
						int rx = Width - 2;
						int ry = Height - 2;

						// Bottom -> Left lines
						e.Graphics.DrawLine(darkPen, new Point(rx, ry - 1), new Point(rx - 1, ry));
						// The grip is three groups of diagonal lines at offsets 1–3, 5–7 and 9–11
						// from the corner, each group two dark and one light. It spans 12 pixels,
						// inside the 16-pixel hit area, and sits 2 pixels in from the right and
						// bottom edges.
						e.Graphics.DrawLine(darkPen, new Point(rx, ry - 2), new Point(rx - 2, ry));
						e.Graphics.DrawLine(lightPen, new Point(rx, ry - 3), new Point(rx - 3, ry));
						e.Graphics.DrawLine(darkPen, new Point(rx, ry - 5), new Point(rx - 5, ry));
						e.Graphics.DrawLine(darkPen, new Point(rx, ry - 6), new Point(rx - 6, ry));
						e.Graphics.DrawLine(lightPen, new Point(rx, ry - 7), new Point(rx - 7, ry));
						e.Graphics.DrawLine(darkPen, new Point(rx, ry - 9), new Point(rx - 9, ry));
						e.Graphics.DrawLine(darkPen, new Point(rx, ry - 10), new Point(rx - 10, ry));
						e.Graphics.DrawLine(lightPen, new Point(rx, ry - 11), new Point(rx - 11, ry));
					}
				}
			}

			// Must remember to raise the inherited event
			base.OnPaint(e);
		}

		/// <summary>
		/// Override to be notified about some messages.
		/// </summary>
		/// <param name="m">Window Message ID.</param>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCHITTEST)
			{
				// Only allow sizing grip when the windows is in normal mode
				Form f = FindForm();
				if ((f != null) && (f.WindowState == FormWindowState.Normal) && m_sizeGrip)
				{
					// For this message LParam holds the cursor's screen position, x in the low 16
					// bits and y in the high 16 bits. It is converted to client coordinates before
					// the corner test.
					uint x = (uint)((int)m.LParam & 0xFFFF);
					uint y = ((uint)((int)m.LParam & -65536)) >> 16;
					Point ptClient = PointToClient(new Point((int)x, (int)y));

					// Is the mouse over the sizing grip?
					if ((ptClient.X > (Width - s_minSizingGripWidth)) && 
						(ptClient.Y > (Height - s_minSizingGripHeight)))
					{
						// Must be on bottom right resizing grip
						m.Result = (IntPtr)HTBOTTOMRIGHT;
						// Returning here keeps base.WndProc from replacing HTBOTTOMRIGHT with its
						// own hit-test result.
						return;
					}
				}
			}

			// Allow normal processing for falls cases
			base.WndProc (ref m);
		}

		/// <summary>
		/// Raises the HandleCreated event.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected override void OnHandleCreated(EventArgs e)
		{
			// Hook into existing entries
			int index = 0;
			// Inserts that happen before the handle exists are ignored by OnPanelInserted. Hosts
			// for panels added at design time or in InitializeComponent are therefore created
			// here, in collection order.
			foreach(StatusPanel item in Panels)
				AddPanel(index++, item);

			// Update appearance
			StateChanged(this, EventArgs.Empty);

			base.OnHandleCreated (e);
		}

		/// <summary>
		/// Gets the colours used for drawing.
		/// </summary>
		internal ColorScheme ColorScheme
		{
			get { return m_colors; }
		}

		/// <summary>
		/// Add a new panel control.
		/// </summary>
		/// <param name="index">Index for the new panel.</param>
		/// <param name="value">New value.</param>
		private void OnPanelInserted(int index, object value)
		{
			// We can only perform layout after being created
			if (IsHandleCreated && !IsDisposed)
			{
				// The collection is expected to hold StatusPanel items only; any other value
				// reaches AddPanel as null.
				StatusPanel panel = value as StatusPanel;
				AddPanel(index, panel);

				// Adding ends with a layout updateand invalidation
				StateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Something has been removed from the collection.
		/// </summary>
		/// <param name="index">Removed index.</param>
		/// <param name="value">Old value.</param>
		private void OnPanelRemoved(int index, object value)
		{
			// We can only perform layout after being created
			if (IsHandleCreated && !IsDisposed)
			{
				// Remove the old events
				StatusPanel oldpanel = value as StatusPanel;
				// Unhooking with a new delegate works because delegates compare equal when their
				// target and method match.
				oldpanel.WidthChanged -= new EventHandler(StateChanged);
				oldpanel.BorderChanged -= new EventHandler(StateChanged);
				oldpanel.AlignmentChanged -= new EventHandler(StateChanged);
				oldpanel.TextChanged -= new EventHandler(StateChanged);
				oldpanel.ImageChanged -= new EventHandler(StateChanged);
				oldpanel.VisibleChanged -= new EventHandler(StateChanged);
				oldpanel.AutoSizeChanged -= new EventHandler(StateChanged);
				oldpanel.BackgroundPainted -= new PaintEventHandler(OnPanelPaint);

				// This relies on host order matching collection order, which AddPanel keeps with
				// SetChildIndex.
				StatusPanelHost panel = Controls[index] as StatusPanelHost;
				panel.BackgroundPainted -= new PaintEventHandler(OnPanelPaint);

				Controls.Remove(panel);

				// Adding ends with a layout updateand invalidation
				StateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The collection of panels is about to be cleared.
		/// </summary>
		private void OnPanelsClearing()
		{
			// We can only perform layout after being created
			if (IsHandleCreated && !IsDisposed)
			{
				// This runs before the collection empties, so Panels and the matching hosts can
				// still be read by index.
				for(int index=0, count=Panels.Count; index<count; index++)
				{
					// Remove the old events
					Panels[index].WidthChanged -= new EventHandler(StateChanged);
					Panels[index].BorderChanged -= new EventHandler(StateChanged);
					Panels[index].AlignmentChanged -= new EventHandler(StateChanged);
					Panels[index].TextChanged -= new EventHandler(StateChanged);
					Panels[index].ImageChanged -= new EventHandler(StateChanged);
					Panels[index].VisibleChanged -= new EventHandler(StateChanged);
					Panels[index].AutoSizeChanged -= new EventHandler(StateChanged);
					Panels[index].BackgroundPainted -= new PaintEventHandler(OnPanelPaint);

					StatusPanelHost panel = Controls[index] as StatusPanelHost;
					panel.BackgroundPainted += new PaintEventHandler(OnPanelPaint);
				}
			}
		}

		/// <summary>
		/// The collection of panels has been cleared.
		/// </summary>
		private void OnPanelsCleared()
		{
			// We can only perform layout after being created
			if (IsHandleCreated && !IsDisposed)
			{
				// Remove completely all panels
				Controls.Clear();

				// Adding ends with a layout updateand invalidation
				StateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Add a new panel control.
		/// </summary>
		/// <param name="index">Index for the new panel.</param>
		/// <param name="panel">New value.</param>
		private void AddPanel(int index, StatusPanel panel)
		{
			// Create a new statusbar panel
			StatusPanelHost newpanel = new StatusPanelHost(this);
			// The host's paint hook is attached before Panel is assigned, so the first background
			// paint already draws the gradient.
			newpanel.BackgroundPainted += new PaintEventHandler(OnPanelPaint);
			newpanel.Panel = panel;

			// Select the right look for the style
			FrameStyle borderStyle = (m_style != VisualStyle.Flat2) ? FrameStyle.Solid : FrameStyle.Etched;
            
            // Only allow border if really wanted
            if (newpanel.Panel.HasDefaultBorder)
			    newpanel.Panel.Border = borderStyle;

			// Add control to panel and shuffle it to corrent index position
			Controls.Add(newpanel);
			// Controls.Add appends at the end; moving the host to the collection index keeps both
			// orders aligned for layout and removal.
			Controls.SetChildIndex(newpanel, index);

			// Hook into panel changes events
			panel.WidthChanged += new EventHandler(StateChanged);
			panel.BorderChanged += new EventHandler(StateChanged);
			panel.AlignmentChanged += new EventHandler(StateChanged);
			panel.TextChanged += new EventHandler(StateChanged);
			panel.ImageChanged += new EventHandler(StateChanged);
			panel.VisibleChanged += new EventHandler(StateChanged);
			panel.AutoSizeChanged += new EventHandler(StateChanged);
			panel.BackgroundPainted += new PaintEventHandler(OnPanelPaint);
		}

		/// <summary>
		/// Forward the painting event onto the parent.
		/// </summary>
		/// <param name="sender">Source of paint event.</param>
		/// <param name="e">Paint event arguments.</param>
		private void OnPanelPaint(object sender, PaintEventArgs e)
		{
			// Only paint the gradient in Office2003 style
			if ((m_style == VisualStyle.Office2003) && m_draw2003Background)
			{
				// Each panel paints the gradient over its own bounds (sender), so panel
				// backgrounds blend with the bar around them.
				MenuPainter.DrawGradientBackground(e.Graphics, sender as Control, m_colors.AppWorkspaceLight, m_colors.AppWorkspaceDark, m_colors.AppWorkspaceBorder, m_useOffice2003Background);
			}
		}

		/// <summary>
		/// Make sure all controls reflect correct size and position.
		/// </summary>
		/// <param name="sender">Source of event.</param>
		/// <param name="e">Event arguments.</param>
		private void StateChanged(object sender, EventArgs e)
		{
			// We can only perform layout after being created
			if (IsHandleCreated && !IsDisposed)
			{
				// Update display order
				UpdateLayout();
				Invalidate();

				// Make sure everything looks correct
				foreach(Control c in Controls)
				{
					c.Invalidate();
					// Children of each host are invalidated too, so panel contents repaint after a
					// change of style or layout.
					foreach(Control cc in c.Controls)
						cc.Invalidate();
				}
			}
		}

		/// <summary>
		/// Force layout processing.
		/// </summary>
		private void UpdateLayout()
		{
			// We can only perform layout after being created
			if (IsHandleCreated && !IsDisposed)
			{
				// No state describing yet
                int fixedTotal = 0;
				// Worked example: Width 300, PadLeft 1, PadRight 1, grip 16. Panels are None with
				// width 100 (104), Contents with 40 (44) and three Spring. Borders add (5-1)*2 =
				// 8, so fixedTotal is 156 and the space left is 300-2-16-156 = 126. Each spring
				// gets 42, and the last one also takes any remainder.
				int visibleTotal = 0;
				int springTotal = 0;
                int gripPad = 0;

				// Reduce room for size grip when in use
				Form f = FindForm();
				if ((f != null) && (f.WindowState == FormWindowState.Normal))
					gripPad = (SizingGrip ? s_minSizingGripWidth : 0);

				// Find the sum of all allocated widths
				foreach(StatusPanelHost p in Controls)
				{
					if (p.Panel.Visible)
					{
						switch(p.Panel.AutoSizeMode)
						{
							case StatusBarPanelAutoSize.None:
								// The 4 added here must match the 4 added when widths are assigned
								// below, or the spring panels would get the wrong share.
								fixedTotal += (4 + p.Panel.RequestedWidth); 
								break;
							case StatusBarPanelAutoSize.Contents:
								fixedTotal += (4 + p.Panel.ContentWidth);
								break;
							case StatusBarPanelAutoSize.Spring:
								springTotal++; 
								break;
						}
						visibleTotal++;
					}
				}

				// Add room for borders between visible panels
				fixedTotal += (visibleTotal > 0) ? (visibleTotal - 1) * 2 : 0;

				// Working area without padding and size grip or autosized panels
				int remainSpace = Width - PadLeft - PadRight - gripPad - fixedTotal;
				// When fixed panels already fill the bar, spring panels get zero width instead of
				// a negative one.
				if (remainSpace < 0)
					remainSpace = 0;

				// Find width to issue to each spring panel
				int springPanelWidth = 0;
				if ((springTotal > 0) && (remainSpace > 0))
					springPanelWidth = remainSpace / springTotal;

				int left = PadLeft;
				int top = PadTop;
				int height = Height - PadTop - PadBottom;

				foreach(StatusPanelHost p in Controls)
				{
					// The host shows or hides according to the panel's own Visible property, which
					// StatusPanel hides with a separate field.
					p.Visible = p.Panel.Visible;
					if (p.Panel.Visible)
					{
						int width = 0;
						switch(p.Panel.AutoSizeMode)
						{
							case StatusBarPanelAutoSize.None:
								width = p.Panel.RequestedWidth + 4;
								break;
							case StatusBarPanelAutoSize.Contents:
								width = p.Panel.ContentWidth + 4;
								break;
							case StatusBarPanelAutoSize.Spring:
							{
								// Update space taken out
								springTotal--;

								// Update remain space
								remainSpace -= springPanelWidth;

								// Handle the last one, get all remaining space
								if (springTotal == 0)
									width = springPanelWidth + remainSpace;
								else
									width = springPanelWidth;
								break;
							}
						}
						// Set panel position with calculated dimensions
						p.SetBounds(left, top, width, height);
						// The 2-pixel gap between panels matches the (visibleTotal - 1) * 2 border
						// allowance above.
						left += width + 2;
					}
				}
			}
		}
    }
}
