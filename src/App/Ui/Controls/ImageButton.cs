/*
 * A borderless image button. Mouse events keep two flags, mouseOver and pressed, and each change
 * repaints the button. OnPaint centres the image, shifts it 1 px while pressed, and draws a hover
 * frame, plain or 3D depending on Flat and Style.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// A small button that shows only an image, with a frame while the mouse is over it.
	/// </summary>
	internal class ImageButton : Control
	{
		private Image image;
		private ImageAttributes imageAttributes;
		private VisualStyle style = VisualStyle.Office2003;
		private bool flat;
		private bool mouseOver;
		private bool pressed;

		public ImageButton()
		{
			// The control is double buffered and user painted, and its transparent BackColor lets
			// the parent show around the image.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
			// The button is not selectable, so clicking it does not move the focus away from other
			// controls.
			SetStyle(ControlStyles.Selectable, false);
			BackColor = Color.Transparent;
		}

		public Image Image
		{
			get { return image; }
			set { image = value; Invalidate(); }
		}

		public ImageAttributes ImageAttributes
		{
			get { return imageAttributes; }
			set { imageAttributes = value; Invalidate(); }
		}

		public VisualStyle Style
		{
			get { return style; }
			set { style = value; Invalidate(); }
		}

		public bool Flat
		{
			get { return flat; }
			set { flat = value; Invalidate(); }
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			mouseOver = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			mouseOver = false;
			// Leaving the button clears pressed too. Otherwise, coming back with the mouse button
			// released would still draw it pressed.
			pressed = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			pressed = (e.Button == MouseButtons.Left);
			Invalidate();
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			pressed = false;
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			if (image != null)
			{
				// This centres the image. For example, a 12 px image in a 16 px button gives x =
				// 2, or 3 while pressed.
				int x = (r.Width - image.Width) / 2 + (pressed ? 1 : 0);
				int y = (r.Height - image.Height) / 2 + (pressed ? 1 : 0);
				Rectangle dest = new Rectangle(x, y, image.Width, image.Height);
				// A disabled button draws a greyed image, and the check at 914 also leaves out its
				// hover frame.
				if (!Enabled)
					ControlPaint.DrawImageDisabled(e.Graphics, image, x, y, BackColor);
				else if (imageAttributes != null)
					e.Graphics.DrawImage(image, dest, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
				else
					e.Graphics.DrawImage(image, dest);
			}
			if (mouseOver && Enabled)
			{
				// DrawRectangle covers Width + 1 by Height + 1 pixels, so the rectangle shrinks by
				// one to keep the outline inside the control.
				r.Width--;
				r.Height--;
				if (flat || style == VisualStyle.Office2003)
					e.Graphics.DrawRectangle(SystemPens.Highlight, r);
				else
					ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, pressed ? Border3DStyle.SunkenOuter : Border3DStyle.RaisedInner);
			}
			base.OnPaint(e);
		}
	}
}
