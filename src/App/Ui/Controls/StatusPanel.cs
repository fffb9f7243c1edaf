using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// A panel shown inside the status bar.
	/// </summary>
	[ToolboxItem(false)]
	internal class StatusPanel: System.Windows.Forms.Panel
	{
		private Image m_image;
		private int m_width;
		private FrameStyle m_border;
		private StringAlignment m_alignment;
		private StatusBarPanelAutoSize m_autoSize;
		private bool m_hasSetBorder;
        /// <summary>
        /// This is a logical flag, separate from Control.Visible. The status bar reads it to decide
        /// whether the host is shown and whether it takes part in layout.
        /// </summary>
        private bool m_visible;
		public event EventHandler WidthChanged;
		public event EventHandler BorderChanged;
		public event EventHandler AlignmentChanged;
		public event EventHandler ImageChanged;
		public new event EventHandler AutoSizeChanged;
		public event PaintEventHandler BackgroundPainted;

        public StatusPanel()
        {
            // Prevent flicker
            SetStyle(ControlStyles.UserPaint | 
                ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.DoubleBuffer, true);

            // Defaults values for properties
            m_visible = true;
            // Each Reset raises its change event, but nothing is subscribed yet during
            // construction. ResetBorder also marks the border as explicitly set, so the flag is
            // cleared again below.
            ResetImage();
			ResetRequestedWidth();
			ResetBorder();
			ResetAlignment();
			ResetAutoSizeMode();

            // Mark as now using defaults
            m_hasSetBorder = false;
        }

		/// <summary>
		/// Gets and sets the panel visiblity.
		/// </summary>
		[Browsable(false)]
		public new bool Visible
		{
			get { return m_visible; }
			
			set 
			{
				if (m_visible != value)
				{
					m_visible = value;
					// This raises the inherited VisibleChanged event, which the status bar listens
					// to for relayout.
					OnVisibleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets and sets the size of the control.
		/// </summary>
		[Browsable(false)]
		public new Size Size
		{
			get { return base.Size; }
			set { base.Size = value; }
		}

		/// <summary>
		/// Gets and sets the location of the control.
		/// </summary>
		[Browsable(false)]
		public new Point Location
		{
			get { return base.Location; }
			set { base.Location = value; }
		}

		/// <summary>
		/// Gets and sets the control dock style.
		/// </summary>
		[Browsable(false)]
		public new DockStyle Dock 
		{
			get { return base.Dock; }
			set { base.Dock = value; }
		}

		/// <summary>
		/// Gets and sets the control text direction.
		/// </summary>
		[Browsable(false)]
		public new RightToLeft RightToLeft
		{
			get { return base.RightToLeft; }
			set { base.RightToLeft = value; }
		}

		/// <summary>
		/// Gets and sets the control tab stop.
		/// </summary>
		[Browsable(false)]
		public new bool TabStop
		{
			get { return base.TabStop; }
			set { base.TabStop = value; }
		}

		/// <summary>
		/// Gets and sets the control text.
		/// </summary>
		[Browsable(true)]
		public new string Text
		{
			get { return base.Text; }

			set 
			{ 
				if (base.Text != value)
				{
					base.Text = value;
					OnTextChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets and sets the control tab index.
		/// </summary>
		[Browsable(false)]
		public new int TabIndex
		{
			get { return base.TabIndex; }
			set { base.TabIndex = value; }
		}

		/// <summary>
		/// Gets and sets the control border style.
		/// </summary>
		[Browsable(false)]
		public new BorderStyle BorderStyle
		{
			get { return base.BorderStyle; }
			set { base.BorderStyle = value; }
		}

		/// <summary>
		/// Gets and sets the control dock padding.
		/// </summary>
		[Browsable(false)]
		public new ScrollableControl.DockPaddingEdges DockPadding
		{
			get { return base.DockPadding; }
		}

		/// <summary>
		/// Gets and sets the anchoring for the control.
		/// </summary>
		[Browsable(false)]
		public new AnchorStyles Anchor
		{
			get { return base.Anchor; }
			set { base.Anchor = value; }
		}

		/// <summary>		
		/// Gets and sets the automatically scroll functionality.
		/// </summary>
		[Browsable(false)]
		public new bool AutoScroll
		{
			get { return base.AutoScroll; }
			set { base.AutoScroll = value; }
		}

		/// <summary>
		/// Gets and sets the AutoScrollMinSize property. 
		/// </summary>
		[Browsable(false)]
		public new Size AutoScrollMinSize
		{
			get { return base.AutoScrollMinSize; }
			set { base.AutoScrollMinSize = value; }
		}

		/// <summary>
		/// Gets and sets the AutoScrollMargin property. 
		/// </summary>
		[Browsable(false)]
		public new Size AutoScrollMargin
		{
			get { return base.AutoScrollMargin; }
			set { base.AutoScrollMargin = value; }
		}

		/// <summary>
		/// Requested width for a fixed panel.
		/// </summary>
		[Category("Appearance")]
		[Description("Requested width of the panel.")]
		[DefaultValue(100)]
		public int RequestedWidth 
		{ 
			get { return m_width; }
			
			set 
			{ 
				if (m_width != value)
				{
					m_width = value;
					OnWidthChanged();
				}
			}
		}
		
		/// <summary>
		/// Reset the RequestedWidth property to default value.
		/// </summary>
		public void ResetRequestedWidth()
		{
			RequestedWidth = 100;
		}

		/// <summary>
		/// Gets and sets the appearance of the panel border.
		/// </summary>
		[Category("Appearance")]
		[Description("Determine how the panel border is drawn.")]
		[DefaultValue(typeof(FrameStyle), "Solid")]
		public FrameStyle Border
		{
			get { return m_border; }
			
			set
			{
				// There is no equality check here. Every assignment, including one with the same
				// value, marks the border as explicitly set and raises BorderChanged.
				m_border = value;
				m_hasSetBorder = true;
				OnBorderChanged();
			}
		}
		
		/// <summary>
		/// Reset the Border property to default value.
		/// </summary>
		public void ResetBorder()
		{
			Border = FrameStyle.Solid;
		}
		
		/// <summary>
		/// Gets and sets the alignment of elements inside the panel.
		/// </summary>
		[Category("Appearance")]
		[Description("Determine how panel elements are drawn.")]
		[DefaultValue(typeof(StringAlignment), "Near")]
		public StringAlignment Alignment 
		{ 
			get { return m_alignment; }
			
			set 
			{ 
				if (m_alignment != value)
				{
					m_alignment = value;
					OnAlignmentChanged();
				}
			}
		}
		
		/// <summary>
		/// Reset the Alignment property to default value.
		/// </summary>
		public void ResetAlignment()
		{
			Alignment = StringAlignment.Near;
		}
		
		/// <summary>
		/// Gets and sets the policy to sizing panel.
		/// </summary>
		[Category("Appearance")]
		[Description("Policy for sizing the panel width.")]
		[DefaultValue(typeof(StatusBarPanelAutoSize), "None")]
		public new StatusBarPanelAutoSize AutoSizeMode
		{
			get { return m_autoSize; }
			
			set 
			{ 
				if (m_autoSize != value)
				{
					m_autoSize = value;
					OnAutoSizeChanged();
				}
			}
		}
		
		/// <summary>
		/// Reset the sizing policy to default value.
		/// </summary>
		public void ResetAutoSizeMode()
		{
			AutoSizeMode = StatusBarPanelAutoSize.None;
		}
		
		/// <summary>
		/// Image to draw inside panel.
		/// </summary>
		[Category("Appearance")]
		[Description("Image to draw inside panel.")]
		[DefaultValue(null)]
		public Image Image
		{
			get { return m_image; }

			set
			{
				if (m_image != value)
				{
					m_image = value;
					OnImageChanged();
				}
			}
		}
		
		/// <summary>
		/// Reset the Image property to default value.
		/// </summary>
		public void ResetImage()
		{
			Image = null;
		}
		
		/// <summary>
		/// Perform actual resizing.
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected override void OnResize(EventArgs e)
		{
			Invalidate();
			base.OnResize (e);
		}

		/// <summary>
		/// Perform painting.
		/// </summary>
		/// <param name="e">Paint event arguments.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The base fill runs first so that the parent's gradient, forwarded through
			// BackgroundPainted, paints over it.
			base.OnPaintBackground (e);
			
			// Forward the event to the parent
			if (BackgroundPainted != null)
				BackgroundPainted(this, e);
		}

		/// <summary>
		/// Perform painting.
		/// </summary>
		/// <param name="e">Paint event arguments.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			// Starting offsets for content
			int x = 0;
			int y = 0;
			int width = Width;
			int height = Height;

			switch(m_alignment)
			{
				case StringAlignment.Near:
				{
					// Image is placed on left side
					if (m_image != null)
					{
						// Center image vertically
						y = (height - m_image.Height) / 2;
						
						// Draw the image
						e.Graphics.DrawImage(m_image, x, y);

						// Remaining text area starts after image
						x += m_image.Width;
						// An image wider than the panel leaves width at zero or below, and then no
						// text is drawn.
						width = width - m_image.Width;
					}
			
					// Active if there is some space left for actual text
					if (width > 0)
					{
						// Text need to be drawn to the right of it					
						DrawText(e.Graphics, x, width);
					}
					break;
				}
				case StringAlignment.Center:
				{
					// Determine text width first
					int tw = MeasureText(e.Graphics);
					int total = tw;
					
					// Include the image in calculations
					if (m_image != null)
						total += m_image.Width;
					
					// Center starting point
					x = (Width - total) / 2;
					// Content wider than the panel starts at the left edge instead of a negative
					// offset; the text is trimmed with an ellipsis.
					if (x < 0)
						x = 0;
					
					// Image is placed on left side
					if (m_image != null)
					{
						// Center image vertically
						y = (height - m_image.Height) / 2;
						
						// Draw the image
						e.Graphics.DrawImage(m_image, x, y);

						// Remaining text area starts after image
						x += m_image.Width;
					}
			
					// Draw the text centered
					DrawText(e.Graphics, x, Width - x);
					break;
				}
				case StringAlignment.Far:
				{
					// Determine text width first
					int tw = MeasureText(e.Graphics);
					
					// Must have valid dimensions
					if ((tw > 0) && (width > 0))
					{
						if (m_image != null)
						{
							// Ensure that the text does not extend onto the image
							int maxwidth = width - m_image.Width;
							if (tw > maxwidth)
								tw = maxwidth;
						}
						else
						{
							// Is it wider than display area
							if (tw > width)
								tw = width;
						}
						
						// Draw the text to the right
						DrawText(e.Graphics, width - tw, tw);

						// Reset area used for text
						width -= tw;                
					}

					// Image is placed to right
					if (m_image != null)
					{
						// Center image vertically
						y = (height - m_image.Height) / 2;
				
						// Draw the image
						e.Graphics.DrawImage(m_image, width - m_image.Width, y);
					}
					break;
				}
			}
			return;
		}
		
		/// <summary>
		/// Perform actual feature change.
		/// </summary>
		protected virtual void OnWidthChanged()
		{
			if (WidthChanged != null)
				WidthChanged(this, EventArgs.Empty);
		}		
		
		/// <summary>
		/// Perform actual feature change.
		/// </summary>
		protected virtual void OnBorderChanged()
		{
			if (BorderChanged != null)
				BorderChanged(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Perform actual feature change.
		/// </summary>
		protected virtual void OnAlignmentChanged()
		{
			if (AlignmentChanged != null)
				AlignmentChanged(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Perform actual feature change.
		/// </summary>
		protected virtual void OnAutoSizeChanged()
		{
			if (AutoSizeChanged != null)
				AutoSizeChanged(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Perform actual feature change.
		/// </summary>
		protected virtual void OnImageChanged()
		{
			if (ImageChanged != null)
				ImageChanged(this, EventArgs.Empty);
		}		
		
		internal bool HasDefaultBorder
		{
            // This is true until Border is assigned. The status bar then stops overwriting the
            // border when Style changes.
            get { return !m_hasSetBorder; }
		}

		private void DrawText(Graphics g, int x, int width)
		{
			if ((Text != null) && (Text.Length > 0))
			{
				StringFormat format = new StringFormat();
				format.LineAlignment = StringAlignment.Center;
				// The text is a single line, vertically centred, and cut with an ellipsis where
				// the given width is too narrow.
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap;

				if (m_alignment == StringAlignment.Far)
					format.Alignment = StringAlignment.Far;
				else
					format.Alignment = StringAlignment.Near;
			
				RectangleF textArea = new RectangleF(x, 0, width, Height);

				using(SolidBrush textBrush = new SolidBrush(ForeColor))
					g.DrawString(Text, Font, textBrush, textArea, format);
			}
		}

		private int MeasureText(Graphics g)
		{
			if ((Text != null) && (Text.Length > 0))
			{
				SizeF size = g.MeasureString(Text, Font);
				// Truncating and adding 1 keeps a fractional width from being cut short; for
				// example, 40.3 becomes 41.
				return (int)size.Width + 1;
			}
			else
				return 0;
		}
		
		/// <summary>
		/// Get the width of the panel content.
		/// </summary>
		internal int ContentWidth
		{
			get 
			{ 
				int width = 0;
				
				// A disposed panel reports a content width of 0 instead of creating a Graphics for
				// itself.
				if (!IsDisposed)
				{
					using(Graphics g = CreateGraphics())
						width += MeasureText(g); 
					
					if (Image != null)
						width += Image.Width;
				}
				
				return width;
			}
		}
	}
}
