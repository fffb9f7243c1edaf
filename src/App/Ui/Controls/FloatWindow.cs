/*
 * A fixed, topmost tool window holds one DockableTool while it floats and keeps its client area
 * equal to the tool's size. A left-button drag moves it, and each move after the first tries the
 * top strip and then the bottom one. The first strip whose IsAreaFree accepts the window's bounds
 * gets the tool, if its Edge is None, and the window then closes. A 20 ms timer shows the window
 * only while it, another FloatWindow or the owner form is active, and hides it once closing has
 * begun. Closing hands the tool back by setting Side to None and raising Returned.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using App.Controls.Commands;

namespace App.Ui.Controls
{
	internal class FloatWindow : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private Timer visibilityTimer;

		internal DockableTool ToolControl;
		private Point dragOffset;
		private Form ownerForm;
		/// <summary>
		/// Becomes true at the first location change, which is skipped, so the initial placement
		/// never docks the tool.
		/// </summary>
		bool isFirst = false;
		/// <summary>
		/// Set on message 16 and cleared again by AttachTo.
		/// </summary>
		internal bool IsClosing = false;

		internal bool StartDragging = false;

		/// <summary>
		/// Hides the tool's grip because the window itself is dragged.
		/// </summary>
		public FloatWindow(DockableTool tool, Form owner)
		{
			InitializeComponent();

			ownerForm = owner;
			ToolControl = tool;
			ToolControl.FloatWindowHost = this;
			ToolControl.Capture = false;
			this.Controls.Add(ToolControl);
			ToolControl.Location = new Point(0, 0);
			ToolControl.GripVisible = false;
			this.Text = ToolControl.Text;

			visibilityTimer.Enabled = true;

			this.Closing += new CancelEventHandler(HandleClosing);
			
			ClientSize = ToolControl.Size;
			ToolControl.SizeChanged += new EventHandler(HandleToolSizeChanged);		
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The timer is stopped before disposal so it does not tick against a disposed form.
			visibilityTimer.Enabled = false;

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.visibilityTimer = new System.Windows.Forms.Timer();
			this.visibilityTimer.Interval = 20;
			this.visibilityTimer.Tick += new System.EventHandler(this.HandleTimerTick);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(130, 0);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "ToolControlForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(HandleMouseDown);
			this.Load += new System.EventHandler(HandleLoad);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(HandleMouseUp);
			this.LocationChanged += new EventHandler(HandleLocationChanged);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(HandleMouseMove);
		}
		#endregion
			
		/// <summary>
		/// With StartDragging set, places the window at the cursor and feeds a left press at 5,5,
		/// so the next moves drag it.
		/// </summary>
		internal void HandleLoad(object sender, EventArgs e)
		{
			if(StartDragging)
			{
				Point point = Cursor.Position;
				point.X -= 3;
				point.Y -= 3;

				Location = Cursor.Position;
				HandleMouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			}

			Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// dragOffset is the client point pressed. Example: pressed at 5,5 with the pointer at
		/// screen 400,300, Location becomes 395,295.
		/// </summary>
		void HandleMouseMove(object sender, MouseEventArgs e)
		{
			if(Capture)
			{
				Point point = PointToScreen(new Point(e.X, e.Y));

				point.X = point.X - dragOffset.X;
				point.Y = point.Y - dragOffset.Y;

				Location = point;
			}
		}

		private void HandleMouseDown(object sender, MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			
			if(e.Button == MouseButtons.Left)
			{
				dragOffset = point;
				Capture = true;
			}

		}

		private void HandleMouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				Capture = false;
			}
		}

		/// <summary>
		/// A strip that accepts the bounds ends the check even when Edge keeps the tool out, so the
		/// bottom strip is tried only when the top one rejects them.
		/// </summary>
		void HandleLocationChanged(object sender, EventArgs e) 
		{
			if(isFirst == false)
			{
				isFirst = true;

				return;
			}

			if(ToolControl == null)
			{
				return;
			}

			ControlStrip strip;

			Rectangle bounds = new Rectangle(Location, new Size(Width, Height));

			// Top
			if(DockableTool.TopPanel != null)
			{
				strip = DockableTool.TopPanel;

				if(strip.IsAreaFree(bounds))
				{
					if(ToolControl.Edge == DockEdge.None)
					{
						DockInto(strip);
					}
					
					return;
				}
				else
				{
					if(ToolControl.Edge == DockEdge.ReleasedTop)
					{
						ToolControl.Edge = DockEdge.Free;
					}
				}
			}

			// Bottom
			if(DockableTool.BottomPanel != null)
			{
				strip = DockableTool.BottomPanel;

				if(strip.IsAreaFree(bounds))
				{
					if(ToolControl.Edge == DockEdge.None)
					{
						DockInto(strip);
					}
					
					return;
				}
				else
				{
					if(ToolControl.Edge == DockEdge.ReleasedBottom)
					{
						ToolControl.Edge = DockEdge.Free;
					}
				}
			}
		}

		/// <summary>
		/// ToolControl is cleared before Close, so HandleClosing does not hand back a tool that now
		/// sits in a strip.
		/// </summary>
		private void DockInto(ControlStrip strip)
		{
			Capture = false;
			visibilityTimer.Enabled = false;
			ToolControl.Edge = DockEdge.None;
			Controls.Remove(ToolControl);
			strip.Controls.Add(ToolControl);
			strip.PointToClient(Cursor.Position);
			Cursor.Position = ToolControl.PointToScreen(new Point(3, 3));

			ToolControl = null;

			Close();
		}


		private void HandleTimerTick(object sender, EventArgs e)
		{
			// Without a window manager no form is ever active; the focus tells instead.
			if((ActiveForm is FloatWindow ||
				ReferenceEquals(ActiveForm, ownerForm) ||
				(ActiveForm == null && (ContainsFocus || ownerForm.ContainsFocus))) && IsClosing == false)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		private void HandleClosing(object sender, CancelEventArgs e)
		{
			if(ToolControl != null)
			{
				ToolControl.Side = TabPlacement.None;
				
				ToolControl.SizeChanged -= HandleToolSizeChanged;

				ToolControl.RaiseReturned();
			}
		}

		private void HandleToolSizeChanged(object sender, EventArgs e)
		{
			if(ToolControl != null)
			{
				ClientSize = ToolControl.Size;
			}
		}

		/// <summary>
		/// Message 16 never reaches the base, so the form is hidden rather than closed, and
		/// IsClosing keeps the timer from showing it. The tool is handed back as in HandleClosing,
		/// and AttachTo can show the same window again.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if(m.Msg == 16)
			{
				IsClosing = true;
				Visible = false;
				if(ToolControl != null)
				{
					ToolControl.Side = TabPlacement.None;
				
					ToolControl.SizeChanged -= HandleToolSizeChanged;

					ToolControl.RaiseReturned();
				}
				return;
			}

			base.WndProc (ref m);
		}
	}
}
