using System;
using System.Runtime.InteropServices;

namespace App.Controls.Common.Registration
{
	/// <summary>
	/// Providesoverloaded static methods to display message boxes with you own
	/// captions and text.
	/// 
	/// One special feature of this message box is that supports the "don't show next time" option.
	/// Set the DontShowAgain property to preset the checkbox and read it afterwards to get
	/// the user choice. Note that the "don't show next time" option has no impact on 
	/// the result of these functions.
	/// </summary>
	internal class DontShowAgainMessageBox
	{
		#region Private Constants
		
		private const int WsVisible = 0x10000000; // WS_VISIBLE

		private const int WsChild = 0x40000000; // WS_CHILD
		
		private const int WmSetFont = 0x00000030; // WM_SETFONT

		private const int WmGetFont = 0x00000031; // WM_GETFONT
		
		private const int BstUnchecked = 0x00000000; // BST_UNCHECKED

		private const int BsAutoCheckBox = 3; // BS_AUTOCHECKBOX

		private const int BmGetCheck = 0x000000F0; // BM_GETCHECK

		private const int BmSetCheck = 0x000000F1; // BM_SETCHECK

		private const int FalseValue = 0; // FALSE 
		
		private const int TrueValue = 1; //   TRUE

		protected const int GwlId = -12; // for GetWindowLong

		#endregion

		#region Imported Functions
		
		[DllImport("user32.dll")]
		protected static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder className, int maxCount);	//"User32.DLL"
		
		[DllImport("user32.dll")]
		protected static extern IntPtr GetDlgItem(IntPtr hWnd, int itemId);

		[DllImport("user32.dll")]
		protected static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int maxCount);	//"User32.DLL"

		[DllImport("user32.dll")]
		protected static extern bool SetWindowText(IntPtr hWnd, string text);

		[DllImport("user32.dll")]
		protected static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

		[DllImport("user32.dll")]
		protected static extern int GetWindowRect(IntPtr hWnd, NativeRect rect);

		[DllImport("user32.dll")]
		protected static extern int ScreenToClient(IntPtr hWnd, NativePoint point);

		[DllImport("user32.dll")]
		protected static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

		[DllImport("shell32.dll")]
		protected static extern IntPtr ExtractIcon(IntPtr hInst, string fileName, int iconIndex);

		[DllImport("user32.dll")]
		protected static extern void DestroyWindow(IntPtr hWnd);

		[DllImport("user32.dll", EntryPoint = "MessageBox")]
		protected static extern int _MessageBox(IntPtr hWnd, string text, string caption, int type);

		[DllImport("user32.dll")]
		protected static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		protected static extern IntPtr GetActiveWindow();

		[DllImport("user32.dll")]
		protected static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

		#endregion

		#region Public Properties

		/// <summary>
		/// Read by the code that adds the checkbox to preset it, and rewritten from the checkbox
		/// when the destroy event for the tracked box arrives.
		/// </summary>
		public bool DontShowAgain
		{
			get{return dontShowAgain;}
			set{dontShowAgain = value;}
		}
	
		#endregion

		#region Private Variables

		protected IntPtr dialogHandle = IntPtr.Zero;
		protected IntPtr checkBoxHandle = IntPtr.Zero;
		protected App.Hooks.DialogHook dialogHook;
		protected bool isConfigured = false;
		protected bool dontShowAgain = false;
		protected string checkBoxText = "Don't show next time";

		#endregion

		#region Public class Methods
		
		/// <summary>
		/// Handlers are attached once here, but the hook is installed only for the duration of
		/// Show.
		/// </summary>
		public DontShowAgainMessageBox()
		{
			dialogHook = new App.Hooks.DialogHook();
			dialogHook.WindowCreated += new App.Hooks.DialogHook.WindowEventHandler(this.OnWindowCreated);
			dialogHook.WindowActivated += new App.Hooks.DialogHook.WindowEventHandler(this.OnWindowActivated);
			dialogHook.WindowDestroyed += new App.Hooks.DialogHook.WindowEventHandler(this.OnWindowDestroyed);
		}
	
		/// <summary>
		/// Displays a message box with specified text, button, icon,
		/// default button, and other options.
		/// </summary>
		/// <param name="text">The text to display.</param>
		/// <param name="caption">The text to display in the title bar.</param>
		/// <param name="buttons">One of the MessageBoxButton values that specifies 
		/// which buttons to display in the message box.</param>
		/// <param name="icon">One of the MessageBoxIcon values that 
		/// specifies which icon to display in the message box.</param>
		/// <param name="defaultButton">Specifies the default button for the message box.</param>
		/// <returns>One of the DialogResult values.</returns>
		public System.Windows.Forms.DialogResult Show(string text, string caption,System.Windows.Forms.MessageBoxButtons buttons,System.Windows.Forms.MessageBoxIcon icon,System.Windows.Forms.MessageBoxDefaultButton defaultButton)
		{
			// Installed just around MessageBox.Show, so the box's windows, created on this thread
			// during the call, reach the handlers.
			dialogHook.Install(); //start the hook
			System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(text,caption,buttons,icon,defaultButton);
			dialogHook.Uninstall(); //stop the hook
			return result;
		}

		/// <summary>
		/// Displays a message box with specified text, button, and icon.
		/// </summary>
		/// <param name="text">The text to display.</param>
		/// <param name="caption">The text to display in the title bar.</param>
		/// <param name="buttons">One of the MessageBoxButton values that 
		/// specifies which buttons to display in the message box.</param>
		/// <param name="icon">One of the MessageBoxIcon values that 
		/// specifies which icon to display in the message box.</param>
		/// <returns>One of the DialogResult values.</returns>
		public System.Windows.Forms.DialogResult Show(string text, string caption,System.Windows.Forms.MessageBoxButtons buttons,System.Windows.Forms.MessageBoxIcon icon)
		{
			return this.Show(text, caption,buttons,icon,System.Windows.Forms.MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Displays a message box with specified text, and buttons.
		/// </summary>
		/// <param name="text">The text to display.</param>
		/// <param name="caption">Specifies the text to display in the title bar.</param>
		/// <param name="buttons">One of the MessageBoxButton values 
		/// that specifies which buttons to display in the message box.</param>
		/// <returns>One of the DialogResult. values.</returns>
		public System.Windows.Forms.DialogResult Show(string text, string caption,System.Windows.Forms.MessageBoxButtons buttons)
		{
			return this.Show(text, caption,buttons,System.Windows.Forms.MessageBoxIcon.None,System.Windows.Forms.MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Displays a message box with specified text and caption.
		/// </summary>
		/// <param name="text">The text to display.</param>
		/// <param name="caption">Specifies the text to display in the title bar.</param>
		/// <returns>One of the DialogResult values.</returns>
		public System.Windows.Forms.DialogResult Show(string text, string caption)
		{
			return this.Show(text, caption, 
				System.Windows.Forms.MessageBoxButtons.OK,
				System.Windows.Forms.MessageBoxIcon.None,
				System.Windows.Forms.MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Displays a message box with the specified text.
		/// </summary>
		/// <param name="text">The text to display.</param>
		/// <returns>DialogResult.OK.</returns>
		public System.Windows.Forms.DialogResult Show(string text)
		{
			return this.Show(text, "", 
				System.Windows.Forms.MessageBoxButtons.OK,
				System.Windows.Forms.MessageBoxIcon.None,
				System.Windows.Forms.MessageBoxDefaultButton.Button1);
		}

		#endregion

		#region Custom Private Methods

		private void OnWindowCreated(object sender, App.Hooks.WindowEventArgs e)
		{
			//check if this is just the title that changed - if so, there
			//is no reason to create the save checkbox again
			//activate does nth - its how we manipulate the class when it
			//appears
			if (e.IsDialog)
			{
				//reset to its deafault property
				this.isConfigured = false;

				//assign the windows handle
				System.Console.WriteLine("MessageBox created");
				// Each new "#32770" window replaces the tracked handle and clears isConfigured, so
				// the checkbox is added once per box.
				this.dialogHandle = e.Handle;
			}
		}//end OnWindowCreated

		private void OnWindowDestroyed(object sender,App.Hooks.WindowEventArgs e)
		{
			//user closed the box
			if (e.Handle == this.dialogHandle)
			{
				//get status of the save checkbox
				IntPtr checkState = SendMessage(checkBoxHandle,BmGetCheck,IntPtr.Zero,IntPtr.Zero);
				// BM_GETCHECK returns 1 for checked. Any other result leaves DontShowAgain false.
				this.dontShowAgain = checkState.ToInt32().Equals(1);

				//clear private vars (fresh box next time) for next usage
				this.isConfigured = false;
				// Zeroed so events for a later box are not matched against this one.
				this.dialogHandle = IntPtr.Zero;
				this.checkBoxHandle = IntPtr.Zero;				
			}
		}//end OnWindowDestroyed

		private void OnWindowActivated(object sender,App.Hooks.WindowEventArgs e)
		{
			//check this is only in case there is a change in its title
			if (this.dialogHandle != e.Handle)
			{
				// Events for other windows on this thread are ignored.
				return;
			}

			//check this is the construct and not the title change
			if (this.isConfigured)
			{
				//the box has already been constructed (only change in the title)
				System.Console.WriteLine("(Already configured. Not the first time it is activated!)");
				// A second event for the same handle must not add a second checkbox.
				return;
			}

			//update variable
			this.isConfigured = true;

			//prepare the save checkbox
			//find the static control
			IntPtr staticHandle = GetDlgItem(this.dialogHandle,65535);

			//retrieve its font
			IntPtr font = SendMessage(staticHandle,WmGetFont,IntPtr.Zero,IntPtr.Zero);

			//find the original window size height with the button
			DontShowAgainMessageBox.NativeRect staticRect = new DontShowAgainMessageBox.NativeRect();
			// This child's height becomes the checkbox height, and its font, read above, is reused
			// so both texts match.
			GetWindowRect(staticHandle, staticRect);
			int staticHeight = staticRect.Bottom - staticRect.Top;

			//enlarge the window size
			DontShowAgainMessageBox.NativeRect dialogRect = new DontShowAgainMessageBox.NativeRect();
			// These are screen coordinates, read before the resize, so Bottom is the old lower
			// edge used below.
			GetWindowRect(this.dialogHandle, dialogRect);

			//resize the main msgbox because of the new checkbox
			SetWindowPos(this.dialogHandle,new System.IntPtr(0), dialogRect.Left, dialogRect.Top, dialogRect.Right- dialogRect.Left, dialogRect.Bottom - dialogRect.Top + 20, 0);

			//get the coordinates
			DontShowAgainMessageBox.NativePoint checkBoxPosition = new DontShowAgainMessageBox.NativePoint();
			// Example: a box at (100,100) sized 300x150 grows to 300x170. The checkbox goes at
			// screen (110,244), inside the added 20 pixels.
			checkBoxPosition.X = dialogRect.Left + 10;
			checkBoxPosition.Y = dialogRect.Bottom - 6;
			// Converted in place to client coordinates, which CreateWindowEx expects for a child.
			// The style 1342177283 is WsChild | WsVisible | BsAutoCheckBox (0x40000000 +
			// 0x10000000 + 3). The width is the box width minus the 10-pixel left margin.
			ScreenToClient(this.dialogHandle,checkBoxPosition);

			//convert the size to client postition
			//rewrite the save checkbox to the new created window
			this.checkBoxHandle = CreateWindowEx(0,"button", this.checkBoxText, 1342177283, checkBoxPosition.X, checkBoxPosition.Y, dialogRect.Right - dialogRect.Left - 10, staticHeight, this.dialogHandle, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero);

			//set font and state of the save checkbox
			SendMessage(this.checkBoxHandle,WmSetFont,font,new System.IntPtr(1));
			// wParam 1 checks the box and 0 unchecks it, from the preset DontShowAgain. The
			// WM_SETFONT call above passes 1 so the control redraws with the font.
			SendMessage(this.checkBoxHandle,BmSetCheck,new System.IntPtr(this.dontShowAgain ? 1 : 0),System.IntPtr.Zero);

		}//end OnWindowActivated		

		#endregion

		#region Private Structs

		/// <summary>
		/// These are classes, not structs, so P/Invoke passes a pointer the native call fills in.
		/// The field order X, Y must stay.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] //Sequential - sets the order as they are written
		public class NativePoint
		{
			public int X;
			public int Y;
		}//end NativePoint struct

		/// <summary>
		/// The field order Left, Top, Right, Bottom must match the native rectangle.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class NativeRect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}//end NativeRect struct

		#endregion
	}//end class DontShowAgainMessageBox
}//end namespace
