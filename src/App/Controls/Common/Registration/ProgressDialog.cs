/*
 * Runs a supplied ThreadStart on a new thread while showing a small modal window with the caption,
 * and closes the window once that thread has finished. ShowProgress starts the thread and a
 * polling timer, then blocks in ShowDialog. Each timer tick checks the thread state. Cancel aborts
 * the thread and clears the field, so later ticks return early.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Controls.Common.Registration
{
	/// <summary>
	/// Shows a caption while a worker thread runs and closes when it ends.
	/// </summary>
	internal class ProgressDialog : Form
	{
		private IContainer components;
		private Timer closeTimer;
		private Button cancelButton;
		private Label textLabel;

		private void InitializeComponent()
		{
			this.components = new Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof(ProgressDialog));
			this.closeTimer = new System.Windows.Forms.Timer(this.components);
			this.cancelButton = new Button();
			this.textLabel = new Label();
			this.SuspendLayout();
			this.closeTimer.Tick += new System.EventHandler(this.OnTimerTick);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.cancelButton.FlatStyle = FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(110, 40);
			this.cancelButton.Name = "m_CancelButton";
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
			this.textLabel.BorderStyle = BorderStyle.FixedSingle;
			this.textLabel.ForeColor = SystemColors.ControlText;
			this.textLabel.Location = new System.Drawing.Point(8, 8);
			this.textLabel.Name = "m_TextLabel";
			this.textLabel.Size = new System.Drawing.Size(280, 23);
			this.textLabel.TabIndex = 2;
			this.textLabel.Text = "<...dynamic text...>";
			this.textLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(295, 66);
			this.ControlBox = false;
			this.Controls.Add(this.textLabel);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BasicOperationControlForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "<...dynamic text...>";
			this.ResumeLayout(false);
		}

		//ctor
		public ProgressDialog(string caption, System.Threading.ThreadStart work, Form owner)
		{
			this.InitializeComponent();
			this.textLabel.Text = this.Text = caption;
			this.ownerForm = owner;
			this.workerThread = new System.Threading.Thread(work);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		//start the work and show the dialog
		public void ShowProgress()
		{
			// The thread and timer must start before ShowDialog, because ShowDialog blocks until
			// the window closes.
			this.workerThread.Start();
			this.closeTimer.Start();
			this.ShowDialog(this.ownerForm);
		}

		//close when the worker thread has ended
		private void OnTimerTick(object sender,System.EventArgs e)
		{
			if (this.workerThread == null)
			{
				return;
			}
			// Any other state, such as Stopped after the work method returns, stops the timer and
			// closes the dialog.
			if (this.workerThread.ThreadState != System.Threading.ThreadState.Running &&
				this.workerThread.ThreadState != System.Threading.ThreadState.WaitSleepJoin)
			{
				this.closeTimer.Stop();
				this.Close();
			}
		}

		//button click
		private void OnCancelClick(object sender, System.EventArgs e)
		{
			this.closeTimer.Stop();
			this.workerThread.Abort();
			this.workerThread = null;
		}

		System.Threading.Thread workerThread;
		System.Windows.Forms.Form ownerForm;
	}//end class ProgressDialog
}//end namespace
