/*
 * Hosts a toolbar-like control in one of two strips docked at the top and bottom of a container,
 * or in a FloatWindow of its own. The strip references are static, so every tool shares one pair,
 * and EnsurePanels rebuilds them when a different container is used. A grip command drags the tool
 * sideways within its strip. Pulling the pointer above or below the tool raises Docking, which
 * ends the drag, records the edge it left and marks it floating. FloatWindow docks it back into a
 * strip and reports closing through RaiseReturned. Width is recomputed whenever the command list
 * changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using App.Controls.Commands;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	[ToolboxBitmap(typeof(DockableTool))]
	[ToolboxItem(true)]
	internal class DockableTool : CommandControl
	{
		/// <summary>
		/// Raised when the tool leaves a strip or is set to float; the flag says whether a grip
		/// drag caused it.
		/// </summary>
		internal event DetachHandler Docking;
		/// <summary>
		/// Raised only through RaiseReturned, which FloatWindow calls when it closes or gets
		/// message 16 while still holding this tool.
		/// </summary>
		public event EventHandler Returned;
		/// <summary>
		/// Drag handle of the tool; its mouse events drive HandleGripDown, HandleGripMove and
		/// HandleGripUp, and it is added back whenever the command list is cleared.
		/// </summary>
		MessageFilterCommand grip = new MessageFilterCommand();

		/// <summary>
		/// Shared by every DockableTool and set only by EnsurePanels, so both stay null until the
		/// first call to it.
		/// </summary>
		static ControlStrip topPanel;
		static ControlStrip bottomPanel;

		internal FloatWindow FloatWindowHost;

		/// <summary>
		/// Screen position of the press minus the tool's Location, taken in HandleGripDown and
		/// reset on release; HandleGripMove subtracts its X from the pointer to get the new Left.
		/// </summary>
		Point dragOffset = Point.Empty;

		/// <summary>
		/// HandleDocking sets ReleasedTop or ReleasedBottom from the strip's Dock; FloatWindow
		/// docks the tool only while this is None, and turns a Released value into Free once the
		/// window no longer fits that strip.
		/// </summary>
		DockEdge edge;

		string text = "";

		TabPlacement side = TabPlacement.Top;

		protected string caption;

		/// <summary>
		/// While present it adds 100 to the width; HandleCommandsChanged removes it as soon as any
		/// other item changes.
		/// </summary>
		ButtonCommand addButtons = new ButtonCommand();

		public DockableTool()
		{
			Bootstrap.Initialize();

			grip.SetHostControl(this);

			grip.MouseMove += new MouseEventHandler(HandleGripMove);
			grip.MouseDown += new MouseEventHandler(HandleGripDown);
			grip.MouseUp += new MouseEventHandler(HandleGripUp);
			grip.MouseDoubleClick += new MouseEventHandler(HandleGripDoubleClick);

			// HandleCommandsChanged is subscribed further down, so this add does not recompute the
			// width.
			Commands.Add(grip);

			addButtons.Text = "Add Buttons";

			this.ParentChanged += new EventHandler(HandleParentChanged);
			this.LocationChanged += new EventHandler(HandleLocationChanged);

			// Subscribed in the constructor, so Docking has a handler whenever this class raises
			// it.
			Docking += new DetachHandler(HandleDocking);

			Commands.Cleared += new CollectionResetHandler(HandleCommandsCleared);

			this.StyleChanged += new EventHandler(HandleStyleChanged);

			Commands.ItemChanged += new ItemChangedHandler(HandleCommandsChanged);

			Returned += new EventHandler(HandleReturned);
		}

		/// <summary>
		/// Hiding the grip also turns off IsDragEnabled and drops its 12 pixels from the width at
		/// the next command change.
		/// </summary>
		public bool GripVisible 
		{ 
			get
			{
				return grip.Visible;
			}
			set
			{
				grip.Visible = value;
			}
		}

		/// <summary>
		/// Hides Control.Text and keeps the value in its own field; FloatWindow copies it into its
		/// title only once, in its constructor.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		/// <summary>
		/// Set by AttachTo, HandleDocking and FloatWindow on closing; Placement reports it only
		/// while the parent is a ControlStrip.
		/// </summary>
		internal TabPlacement Side
		{
			get
			{
				return side;
			}
			set
			{
				side = value;
			}
		}

		internal static ControlStrip TopPanel
		{
			get
			{
				return topPanel;
			}
		}

		internal static ControlStrip BottomPanel
		{
			get
			{
				return bottomPanel;
			}
		}

		internal DockEdge Edge
		{
			get
			{
				return edge;
			}
			set
			{
				edge = value;
			}
		}

		internal MessageFilterCommand Grip
		{
			get
			{
				return grip;
			}
		}

		internal bool IsDragEnabled()
		{
			return (grip.Visible == true && grip.IsPressed == true);
		}

		/// <summary>
		/// Reading gives a floating window's location, Side with the tool's own location in a
		/// strip, or None otherwise. Writing runs the branches in order: None detaches the tool and
		/// closes a hosting window, while Top and Bottom move it into that strip only if it is not
		/// already there and then set Location.
		/// </summary>
		public DockPlacement Placement
		{
			get
			{
				if(Parent is FloatWindow)
				{
					return new DockPlacement(TabPlacement.Floating, Parent.Location);
				}

				if(Parent is ControlStrip)
				{
					return new DockPlacement(side, Location);
				}

				return new DockPlacement(TabPlacement.None, Location);
			}
			set
			{
				if(value.Side == TabPlacement.None)
				{
					FloatWindow window = Parent as FloatWindow;

					Parent.Controls.Remove(this);

					if(window != null)
					{
						window.Close();
					}
				}

				if(value.Side == TabPlacement.Floating)
				{
					// HandleDocking reads Parent.Dock and this line moves Parent, so the tool must
					// have a parent here.
					Docking(this, false);

					Parent.Location = value.Location;
				}

				if(value.Side == TabPlacement.Top)
				{
					if(topPanel != Parent)
					{
						if(Parent != null)
						{
							Parent.Controls.Remove(this);
						}
						// The strip must already exist, so EnsurePanels must have run before
						// through AttachTo or a parent change.
						topPanel.Controls.Add(this);
					}

					Location = value.Location;
				}

				if(value.Side == TabPlacement.Bottom)
				{
					if(bottomPanel != Parent)
					{
						if(Parent != null)
						{
							Parent.Controls.Remove(this);
						}
						bottomPanel.Controls.Add(this);
					}

					Location = value.Location;
				}

			}
		}

		/// <summary>
		/// A tool without a parent goes to the first strip with room, top before bottom, or else
		/// into a new FloatWindow at 100,100 owned by the container's form. A tool already in a
		/// FloatWindow only has that window shown again.
		/// </summary>
		public void AttachTo(ContainerControl container)
		{
			EnsurePanels(container);

			int left = 0;
			int width = this.Width;

			if(Parent == null)
			{
				this.Side = TabPlacement.Top;
			}
			else
			{
				this.Side = TabPlacement.Floating;
			}

			Dock = DockStyle.None;

			if(Parent == null)
			{
				if(topPanel.CanPlaceItem(this, ref left, width))
				{
					topPanel.Controls.Add(this);
					Location = new Point(left, 0);
					return;
				}

				// CanPlaceItem may have changed left, so it is reset before trying the bottom
				// strip.
				left = 0;
				width = this.Width;

				if(bottomPanel.CanPlaceItem(this, ref left, width))
				{
					bottomPanel.Controls.Add(this);
					Location = new Point(left, 0);
					return;
				}

				FloatWindow window = new FloatWindow(this, container.FindForm());
				// False keeps the window's Load from starting a drag at the cursor.
				window.StartDragging = false;
				window.Location = new System.Drawing.Point(100, 100);
				
				window.Show();
			}
			else
			{
				if(Parent is FloatWindow)
				{
					FloatWindow window = (FloatWindow)Parent;
					// Clearing the flag set on message 16 lets the visibility timer show the
					// window again.
					window.IsClosing = false;
					window.Show();
				}
			}
		}

		internal void RaiseReturned()
		{
			Returned(this, new EventArgs());
		}

		void HandleParentChanged(object sender, EventArgs e)
		{
			if(grip.InDesignMode)
			{
				return;
			}

			if(Parent != null)
			{
				// A tool dropped onto an ordinary container moves into a strip chosen by its Dock
				// value: Bottom goes to the bottom strip, any other value to the top strip. Dock is
				// then cleared so the strip lays it out.
				if(!(Parent is ControlStrip) && !(Parent is FloatWindow))
				{
					ContainerControl container = Parent as ContainerControl;

					if(container != null)
					{
						container.Controls.Remove(this);
						
						EnsurePanels(container);
					
						if(Dock != DockStyle.Bottom)
						{
							topPanel.Controls.Add(this);
						}

						if(Dock == DockStyle.Bottom)
						{
							bottomPanel.Controls.Add(this);
						}

						Dock = DockStyle.None;
					}
				}

				// The grip's message filter is installed while the tool sits in a strip and
				// removed when it loses its parent; a FloatWindow parent leaves it as it is.
				if(Parent is ControlStrip)
				{
					grip.AddMessageFilter();
				}

				if(Parent is FloatWindow)
				{
					return;
				}
			}
			else
			{
				grip.RemoveMessageFilter();
			}
		}

		/// <summary>
		/// Works only inside a strip. Example: a press at screen X 250 with Location.X 200 gives
		/// offset 50; moving to screen X 300 asks for Left 250, applied only if ClampToFreeSlot
		/// accepts and possibly adjusted by it. Leaving the tool's height while edge is None raises
		/// Docking.
		/// </summary>
		internal void HandleGripMove(object sender, MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			ControlStrip strip = Parent as ControlStrip;

			if(strip == null)
			{
				return;
			}

			point = this.PointToScreen(point);
			int left = point.X - dragOffset.X;

			if(strip.ClampToFreeSlot(this, ref left, left + Width))
			{
				Left = left;
			}

			if(edge == DockEdge.None)
			{
				if(e.Y < 0)
				{
					Docking(this, true);
				}
				if(e.Y > Height)
				{
					Docking(this, true);
				}
			}
		}

		internal void HandleGripDown(object sender, MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);

			dragOffset = PointToScreen(point);
			dragOffset.X -= Location.X;
			dragOffset.Y -= Location.Y;

			// Capture keeps the moves arriving after the pointer leaves the tool.
			Capture = true;
			Cursor = Cursors.SizeAll;
		}

		internal void HandleGripUp(object sender, MouseEventArgs e)
		{
			this.dragOffset = Point.Empty;
			Capture = false;
			Cursor = Cursors.Arrow;
		}

		void HandleLocationChanged(object sender, System.EventArgs e)
		{
			if(Style == VisualStyle.Office2003)
			{
				Invalidate();
			}
		}

		/// <summary>
		/// Ends the grip drag first; a parent docked neither top nor bottom leaves edge unchanged.
		/// </summary>
		void HandleDocking(DockableTool tool, bool dragging)
		{
			HandleGripUp(null, null);

			if(this.Parent.Dock == DockStyle.Top)
			{
				edge = DockEdge.ReleasedTop;
			}
			if(this.Parent.Dock == DockStyle.Bottom)
			{
				edge = DockEdge.ReleasedBottom;
			}

			this.Side = TabPlacement.Floating;
		}

		void HandleGripDoubleClick(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// After a clear the list holds the grip, then Add Buttons.
		/// </summary>
		void HandleCommandsCleared()
		{
			Commands.Add(grip);
			Commands.Add(addButtons);
		}

		/// <summary>
		/// The strips are shared, so a style change on any tool restyles both.
		/// </summary>
		void HandleStyleChanged(object sender, EventArgs e)
		{
			if(bottomPanel != null && bottomPanel.Chrome != Style)
			{
				bottomPanel.Chrome = Style;
				bottomPanel.Invalidate();
			}

			if(topPanel != null && topPanel.Chrome != Style)
			{
				topPanel.Chrome = Style;
				topPanel.Invalidate();
			}
		}

		/// <summary>
		/// Builds Width from zero: 12 per MessageFilterCommand while the grip is visible and 7 plus
		/// the image width per button with an image. Example: a visible grip and two buttons with
		/// 16-pixel images give 12 + 23 + 23 = 58.
		/// </summary>
		void HandleCommandsChanged(int index, object value)
		{
			int width = 0;

			if(!ReferenceEquals(addButtons, value) && Commands.Contains(addButtons))
			{
				Commands.Remove(addButtons);
			}

			if(Commands.Contains(addButtons))
			{
				width += 100;
			}

			foreach(CommandBase command in Commands)
			{
				if(command is MessageFilterCommand && grip.Visible)
				{
					width += 12;
				}

				if(command is ButtonCommand)
				{
					ButtonCommand button = (ButtonCommand)command;

					if(button.Image != null)
					{
						width += 7 + (button.Image.Width);
					}
				}
			}

			Width = width;
		}

		void HandleReturned(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Creates each strip once for a container; a strip that another container holds, or that
		/// was disposed with its form, is made anew. Existing controls docked to that edge are taken
		/// out and added back in reverse after the strip, so the docking order keeps them where they
		/// were and the strip docks at the outside edge.
		/// </summary>
		public static void EnsurePanels(ContainerControl container)
		{
			// Each strip is checked on its own, so only the one missing or held by another
			// container is rebuilt.
			if(topPanel == null || topPanel.Parent != container)
			{
				ArrayList topControls = new ArrayList();

				foreach(Control control in container.Controls)
				{
					if(control.Dock == DockStyle.Top)
					{
						topControls.Add(control);
					}
				}

				foreach(Control control in topControls)
				{
					container.Controls.Remove(control);
				}

				topControls.Reverse();

				topPanel = new ControlStrip();
				topPanel.Dock = DockStyle.Top;
				container.Controls.Add(topPanel);
				foreach(Control control in topControls)
				{
					container.Controls.Add(control);
				}
			}
			if(bottomPanel == null || bottomPanel.Parent != container)
			{
				ArrayList bottomControls = new ArrayList();

				foreach(Control control in container.Controls)
				{
					if(control.Dock == DockStyle.Bottom)
					{
						bottomControls.Add(control);
					}
				}

				foreach(Control control in bottomControls)
				{
					container.Controls.Remove(control);
				}

				bottomControls.Reverse();

				bottomPanel = new ControlStrip();
				bottomPanel.Dock = DockStyle.Bottom;
				container.Controls.Add(bottomPanel);
				foreach(Control control in bottomControls)
				{
					container.Controls.Add(control);
				}
			}
		}

		/// <summary>
		/// Gives the screen point just under the item: x adds 7 per grip and the item's own image
		/// width per earlier button, and y is its image height plus 8. Example: grip, a button,
		/// then the item with a 16-pixel image gives 23,24. The item's image must not be null, and
		/// an item not in the list gives the tool's origin.
		/// </summary>
		public Point GetItemScreenPoint(ButtonCommand item)
		{
			if(Commands.Contains(item))
			{
				int left = 0;

				for(int i=0; i<Commands.IndexOf(item); i++)
				{
					if(Commands[i] is MessageFilterCommand)
					{
						left += 7;
					}

					if(Commands[i] is ButtonCommand)
					{
						left += item.Image.Width;
					}
				}

				return this.PointToScreen(new Point(left, item.Image.Height + 8));
			}

			return this.PointToScreen(new Point(0, 0));
		}
	}
}
