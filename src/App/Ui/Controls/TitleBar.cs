/*
 * Draws a caption bar. It fills the background flat or as a gradient, then places an optional
 * image at one end and an arrow or pin button at the arrow end. The title text goes in whatever
 * room is left. Setters that change layout go through Changed, which raises TitleBarLayoutChanged
 * and repaints; colour and mode setters only repaint. The Control event overrides call the base
 * first and then raise a same-named TitleBar event. A left mouse-up inside the arrow square raises
 * ButtonClick.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// A bar that shows a title (with optional pre- and post-text), an image and an arrow or pin
	/// button, flat or with a gradient, across or along its length. Its Control events are raised
	/// again under TitleBar names; a click on the arrow raises ButtonClick.
	/// </summary>
	internal class TitleBar : Control
	{
		/// <summary>
		/// Side of the square arrow button, in pixels; ArrowBounds, DrawArrow and the text layout
		/// all use it.
		/// </summary>
		private const int ArrowSize = 9;
		private BarOrientation orientation = BarOrientation.Horizontal;
		private VisualStyle style = VisualStyle.Office2003;
		private StringAlignment textAlignment = StringAlignment.Near;
		private StringAlignment lineAlignment = StringAlignment.Center;
		private string preText = string.Empty;
		private string postText = string.Empty;
		private string preTextSeparator = " - ";
		private string postTextSeparator = " - ";
		private int padLeft = 3, padRight = 3, padTop = 3, padBottom = 3;
		/// <summary>
		/// Empty means the gradient's second colour is taken from the active or inactive gradient
		/// colour instead.
		/// </summary>
		private Color gradientColor = Color.Empty;
		private Color inactiveBackColor = SystemColors.InactiveCaption;
		private Color inactiveForeColor = SystemColors.InactiveCaptionText;
		private Color activeGradientColor;
		private Color inactiveGradientColor;
		private Icon icon;
		private Image image;
		private ImageList imageList;
		private int imageIndex;
		private Proximity iconPosition = Proximity.Near;
		private Proximity arrowPosition = Proximity.Far;
		/// <summary>
		/// imageEdgeGap starts at 0, so by default the image touches the padded edge.
		/// </summary>
		private int imageTextGap = 3, imageEdgeGap, arrowEdgeGap = 3;
		private ArrowStyle arrowStyle = ArrowStyle.None;
		private BackgroundMode backgroundMode;
		private GradientStyle gradientMode;
		private TextRenderingHint textRenderingHint = TextRenderingHint.SystemDefault;

		/// <summary>
		/// Each event is raised with EventArgs.Empty through Raise, never with the original event's
		/// arguments.
		/// </summary>
		public event EventHandler ButtonClick, TitleBarClick, TitleBarDoubleClick, TitleBarRightClick, TitleBarLayoutChanged,
			TitleBarGotFocus, TitleBarLostFocus, TitleBarEnabledChanged, TitleBarVisibleChanged, TitleBarResize, TitleBarMove,
			TitleBarDragEnter, TitleBarDragLeave, TitleBarDragOver, TitleBarDragDrop, TitleBarSizeChanged, TitleBarIconChanged,
			TitleBarFontChanged, TitleBarPaint, TitleBarMouseWheel, TitleBarHelpRequested, TitleBarInvalidated, TitleBarScroll,
			TitleBarKeyDown, TitleBarKeyUp, TitleBarMouseEnter, TitleBarMouseLeave, TitleBarLocationChanged, TitleBarHandleCreated;

		public TitleBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			// BackgroundMode and GradientMode are picked by the current style, so the style must
			// already be set before these resets run.
			ResetBackgroundMode();
			ResetGradientMode();
			ResetActiveGradientColor();
			ResetInactiveGradientColor();
		}

		#region Properties
		public BarOrientation Orientation { get { return orientation; } set { orientation = value; Changed(); } }
		public VisualStyle Style { get { return style; } set { style = value; Changed(); } }
		public StringAlignment TextAlignment { get { return textAlignment; } set { textAlignment = value; Changed(); } }
		public StringAlignment LineAlignment { get { return lineAlignment; } set { lineAlignment = value; Changed(); } }
		public string PreText { get { return preText; } set { preText = value; Changed(); } }
		public string PostText { get { return postText; } set { postText = value; Changed(); } }
		public string PreTextSeparator { get { return preTextSeparator; } set { preTextSeparator = value; Changed(); } }
		public string PostTextSeparator { get { return postTextSeparator; } set { postTextSeparator = value; Changed(); } }
		public int PadLeft { get { return padLeft; } set { padLeft = value; Changed(); } }
		public int PadRight { get { return padRight; } set { padRight = value; Changed(); } }
		public int PadTop { get { return padTop; } set { padTop = value; Changed(); } }
		public int PadBottom { get { return padBottom; } set { padBottom = value; Changed(); } }
		/// <summary>
		/// Colour-only setters skip Changed, so no TitleBarLayoutChanged is raised for them.
		/// </summary>
		public Color GradientColor { get { return gradientColor; } set { gradientColor = value; Invalidate(); } }
		public Color InactiveBackColor { get { return inactiveBackColor; } set { inactiveBackColor = value; Invalidate(); } }
		public Color InactiveForeColor { get { return inactiveForeColor; } set { inactiveForeColor = value; Invalidate(); } }
		public Color ActiveGradientColor { get { return activeGradientColor; } set { activeGradientColor = value; Invalidate(); } }
		public Color InactiveGradientColor { get { return inactiveGradientColor; } set { inactiveGradientColor = value; Invalidate(); } }
		/// <summary>
		/// TitleBarIconChanged is raised before the layout-change event that Changed raises.
		/// </summary>
		public Icon Icon { get { return icon; } set { icon = value; Raise(TitleBarIconChanged); Changed(); } }
		public Image Image { get { return image; } set { image = value; Changed(); } }
		public ImageList ImageList { get { return imageList; } set { imageList = value; Changed(); } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; Changed(); } }
		public Proximity IconPosition { get { return iconPosition; } set { iconPosition = value; Changed(); } }
		public Proximity ArrowPosition { get { return arrowPosition; } set { arrowPosition = value; Changed(); } }
		public int ImageTextGap { get { return imageTextGap; } set { imageTextGap = value; Changed(); } }
		public int ImageEdgeGap { get { return imageEdgeGap; } set { imageEdgeGap = value; Changed(); } }
		public int ArrowEdgeGap { get { return arrowEdgeGap; } set { arrowEdgeGap = value; Changed(); } }
		public ArrowStyle ArrowStyle { get { return arrowStyle; } set { arrowStyle = value; Changed(); } }
		public BackgroundMode BackgroundMode { get { return backgroundMode; } set { backgroundMode = value; Invalidate(); } }
		public GradientStyle GradientMode { get { return gradientMode; } set { gradientMode = value; Invalidate(); } }
		public TextRenderingHint TextRenderingHint { get { return textRenderingHint; } set { textRenderingHint = value; Invalidate(); } }

		/// <summary>
		/// Plain bars default to a gradient from the back colour, the others to a flat fill with a
		/// reversed gradient ready.
		/// </summary>
		public void ResetBackgroundMode()
		{
			// The default style is Office2003, so a new bar starts with a flat fill.
			BackgroundMode = (style == VisualStyle.Plain) ? BackgroundMode.Gradient : BackgroundMode.None;
		}

		public void ResetGradientMode()
		{
			GradientMode = (style == VisualStyle.Plain) ? GradientStyle.Normal : GradientStyle.Reversed;
		}

		/// <summary>
		/// ControlPaint.Light gives a lighter shade of the system caption colour as the far end of
		/// the gradient.
		/// </summary>
		public Color DefaultActiveGradientColor()
		{
			return ControlPaint.Light(SystemColors.ActiveCaption);
		}

		public Color DefaultInactiveGradientColor()
		{
			return ControlPaint.Light(SystemColors.InactiveCaption);
		}

		public void ResetActiveGradientColor()
		{
			ActiveGradientColor = DefaultActiveGradientColor();
		}

		public void ResetInactiveGradientColor()
		{
			InactiveGradientColor = DefaultInactiveGradientColor();
		}
		#endregion

		/// <summary>
		/// Used by every setter that can move the image, arrow or text.
		/// </summary>
		private void Changed()
		{
			Raise(TitleBarLayoutChanged);
			Invalidate();
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// The arrow button's square at the arrow end of the bar.
		/// </summary>
		private Rectangle ArrowBounds
		{
			// The arrow square is centred across the bar and placed arrowEdgeGap from the chosen
			// end. For example, a horizontal bar 100 by 20 with the arrow Far gives x = 100 - 3 -
			// 9 = 88 and y = (20 - 9) / 2 = 5.
			get
			{
				// With no arrow the bounds are empty, so painting skips the arrow and mouse-up
				// never raises ButtonClick.
				if (arrowStyle == ArrowStyle.None)
					return Rectangle.Empty;
				bool far = (arrowPosition == Proximity.Far);
				if (orientation == BarOrientation.Horizontal)
					return new Rectangle(far ? Width - arrowEdgeGap - ArrowSize : arrowEdgeGap, (Height - ArrowSize) / 2, ArrowSize, ArrowSize);
				return new Rectangle((Width - ArrowSize) / 2, far ? Height - arrowEdgeGap - ArrowSize : arrowEdgeGap, ArrowSize, ArrowSize);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The bar counts as active when it or its parent holds focus; this chooses between the
			// active and inactive colours.
			bool active = ContainsFocus || (Parent != null && Parent.ContainsFocus);
			Color back = active ? BackColor : inactiveBackColor;
			Color fore = active ? ForeColor : inactiveForeColor;
			Rectangle area = ClientRectangle;
			// The size check is needed because a gradient brush can't be built over an empty
			// rectangle; a zero-size bar falls back to the solid fill.
			if ((backgroundMode == BackgroundMode.Gradient) && (area.Width > 0) && (area.Height > 0))
			{
				Color other = gradientColor.IsEmpty ? (active ? activeGradientColor : inactiveGradientColor) : gradientColor;
				// An angle of 0 runs the gradient left to right, and 90 runs it top to bottom.
				float angle = (orientation == BarOrientation.Horizontal) ? 0f : 90f;
				// Reversed swaps the two ends, so the back colour is at the far end.
				Color from = (gradientMode == GradientStyle.Normal) ? back : other;
				Color to = (gradientMode == GradientStyle.Normal) ? other : back;
				using (LinearGradientBrush brush = new LinearGradientBrush(area, from, to, angle))
					e.Graphics.FillRectangle(brush, area);
			}
			else
			{
				using (SolidBrush brush = new SolidBrush(back))
					e.Graphics.FillRectangle(brush, area);
			}

			// The text area starts as the client area minus the four paddings, and the image and
			// arrow then take room from it.
			Rectangle text = new Rectangle(padLeft, padTop, Width - padLeft - padRight, Height - padTop - padBottom);
			// The Icon wins over the Image, and the ImageList is used only when neither is set and
			// ImageIndex is within its range.
			Image picture = (icon != null) ? icon.ToBitmap() : image;
			if ((picture == null) && (imageList != null) && (imageIndex >= 0) && (imageIndex < imageList.Images.Count))
				picture = imageList.Images[imageIndex];
			if (picture != null)
			{
				if (orientation == BarOrientation.Horizontal)
				{
					// With Near placement the image starts at the padded edge and the text moves
					// past it. For example, padLeft 3, imageEdgeGap 0, a 16-pixel image and gap 3
					// move text.X from 3 to 22 and shrink its width by 19. With Far placement only
					// the width shrinks.
					int x = (iconPosition == Proximity.Near) ? text.X + imageEdgeGap : text.Right - imageEdgeGap - picture.Width;
					e.Graphics.DrawImage(picture, x, (Height - picture.Height) / 2, picture.Width, picture.Height);
					text.Width -= picture.Width + imageTextGap + imageEdgeGap;
					if (iconPosition == Proximity.Near)
						text.X += picture.Width + imageTextGap + imageEdgeGap;
				}
				else
				{
					// Same as the horizontal case, worked along the height.
					int y = (iconPosition == Proximity.Near) ? text.Y + imageEdgeGap : text.Bottom - imageEdgeGap - picture.Height;
					e.Graphics.DrawImage(picture, (Width - picture.Width) / 2, y, picture.Width, picture.Height);
					text.Height -= picture.Height + imageTextGap + imageEdgeGap;
					if (iconPosition == Proximity.Near)
						text.Y += picture.Height + imageTextGap + imageEdgeGap;
				}
			}
			Rectangle arrow = ArrowBounds;
			if (!arrow.IsEmpty)
			{
				DrawArrow(e.Graphics, arrow, fore);
				// The text area loses the arrow's size plus its edge gap along the bar.
				if (orientation == BarOrientation.Horizontal)
					text.Width -= ArrowSize + arrowEdgeGap;
				else
					text.Height -= ArrowSize + arrowEdgeGap;
			}

			// The separators are added only next to non-empty pre- or post-text. For example,
			// PreText "A" with Text "B" gives "A - B".
			string title = Text;
			if (preText.Length > 0)
				title = preText + preTextSeparator + title;
			if (postText.Length > 0)
				title = title + postTextSeparator + postText;
			using (StringFormat format = new StringFormat())
			using (SolidBrush brush = new SolidBrush(fore))
			{
				format.Alignment = textAlignment;
				format.LineAlignment = lineAlignment;
				// NoWrap with ellipsis trimming keeps the title on one line and ends it with "…"
				// when it doesn't fit.
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;
				if (orientation == BarOrientation.Vertical)
					format.FormatFlags |= StringFormatFlags.DirectionVertical;
				// The hint is set on the shared Graphics before DrawString, so it applies to the
				// title only from here onward.
				e.Graphics.TextRenderingHint = textRenderingHint;
				e.Graphics.DrawString(title, Font, brush, text, format);
			}
			base.OnPaint(e);
			// TitleBarPaint fires after all drawing, so its handlers can draw over the finished
			// bar.
			Raise(TitleBarPaint);
		}

		/// <summary>
		/// Triangles point toward a side, inset 2 pixels from the base and tip. For example, r =
		/// (88,5,9,9) gives an up arrow with corners (88,12), (97,12) and tip (92,7).
		/// </summary>
		private void DrawArrow(Graphics g, Rectangle r, Color color)
		{
			int midX = r.X + r.Width / 2, midY = r.Y + r.Height / 2;
			Point[] points = null;
			switch (arrowStyle)
			{
				case ArrowStyle.UpArrow: points = new Point[] { new Point(r.X, r.Bottom - 2), new Point(r.Right, r.Bottom - 2), new Point(midX, r.Y + 2) }; break;
				case ArrowStyle.DownArrow: points = new Point[] { new Point(r.X, r.Y + 2), new Point(r.Right, r.Y + 2), new Point(midX, r.Bottom - 2) }; break;
				case ArrowStyle.LeftArrow: points = new Point[] { new Point(r.Right - 2, r.Y), new Point(r.Right - 2, r.Bottom), new Point(r.X + 2, midY) }; break;
				case ArrowStyle.RightArrow: points = new Point[] { new Point(r.X + 2, r.Y), new Point(r.X + 2, r.Bottom), new Point(r.Right - 2, midY) }; break;
			}
			using (SolidBrush brush = new SolidBrush(color))
			using (Pen pen = new Pen(color))
			{
				// Pinned draws an upright box with a stem below it; any other style without points
				// draws the box on its side with a stem to the left.
				if (points != null)
					g.FillPolygon(brush, points);
				else if (arrowStyle == ArrowStyle.Pinned)
				{
					g.DrawRectangle(pen, r.X + 2, r.Y, r.Width - 4, r.Height - 4);
					g.DrawLine(pen, midX, r.Bottom - 4, midX, r.Bottom);
				}
				else
				{
					g.DrawRectangle(pen, r.X + 4, r.Y + 2, r.Width - 4, r.Height - 4);
					g.DrawLine(pen, r.X, midY, r.X + 4, midY);
				}
			}
		}

		#region Control events under TitleBar names
		/// <summary>
		/// A right button anywhere raises TitleBarRightClick; a left button counts as a button
		/// click only inside the arrow square.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Right)
				Raise(TitleBarRightClick);
			else if ((e.Button == MouseButtons.Left) && ArrowBounds.Contains(e.X, e.Y))
				Raise(ButtonClick);
		}

		protected override void OnClick(EventArgs e) { base.OnClick(e); Raise(TitleBarClick); }
		protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); Raise(TitleBarDoubleClick); }
		/// <summary>
		/// Focus changes repaint because the active and inactive colours depend on focus.
		/// </summary>
		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); Raise(TitleBarGotFocus); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); Raise(TitleBarLostFocus); }
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Raise(TitleBarEnabledChanged); }
		protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); Raise(TitleBarVisibleChanged); }
		protected override void OnResize(EventArgs e) { base.OnResize(e); Raise(TitleBarResize); }
		protected override void OnMove(EventArgs e) { base.OnMove(e); Raise(TitleBarMove); }
		protected override void OnDragEnter(DragEventArgs e) { base.OnDragEnter(e); Raise(TitleBarDragEnter); }
		protected override void OnDragLeave(EventArgs e) { base.OnDragLeave(e); Raise(TitleBarDragLeave); }
		protected override void OnDragOver(DragEventArgs e) { base.OnDragOver(e); Raise(TitleBarDragOver); }
		protected override void OnDragDrop(DragEventArgs e) { base.OnDragDrop(e); Raise(TitleBarDragDrop); }
		protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); Raise(TitleBarSizeChanged); }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Raise(TitleBarFontChanged); }
		protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); Raise(TitleBarMouseWheel); }
		protected override void OnHelpRequested(HelpEventArgs e) { base.OnHelpRequested(e); Raise(TitleBarHelpRequested); }
		/// <summary>
		/// This fires on every Invalidate, including the one in each Changed call.
		/// </summary>
		protected override void OnInvalidated(InvalidateEventArgs e) { base.OnInvalidated(e); Raise(TitleBarInvalidated); }
		protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); Raise(TitleBarKeyDown); }
		protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); Raise(TitleBarKeyUp); }
		protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); Raise(TitleBarMouseEnter); }
		protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); Raise(TitleBarMouseLeave); }
		protected override void OnLocationChanged(EventArgs e) { base.OnLocationChanged(e); Raise(TitleBarLocationChanged); }
		protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Raise(TitleBarHandleCreated); }
		#endregion
	}
}
