/*
 * Runs an ITask on a worker thread behind a modal dialog and polls the task's recorder on a timer
 * to fill two progress bars. ShowProgress starts the thread, then the timer, then blocks in
 * ShowDialog. The dialog closes itself once the thread ends, or closes with Abort when Cancel is
 * pressed, and callers read DialogResult afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Resources;
using App.Controls.Common;

namespace App.Controls.Operations
{
	/// <summary>
	/// Shows the progress of a running operation.
	/// </summary>
	internal class ProgressForm : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer UpdateUI;
		private System.Windows.Forms.ProgressBar m_TotalProgressBar;
		private System.Windows.Forms.ProgressBar m_CurrentProgressBar;
		private System.Windows.Forms.Label m_TotalProgressLabel;
		private System.Windows.Forms.Label m_CurrentProgressLabel;
		private System.Windows.Forms.Button m_CancelButton;

		private Thread m_OperationThread;
        private ITask m_OperationControl;
		private System.Windows.Forms.Form m_OperationForm;

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProgressForm));
			this.m_TotalProgressBar = new System.Windows.Forms.ProgressBar();
			this.UpdateUI = new System.Windows.Forms.Timer(this.components);
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_CurrentProgressBar = new System.Windows.Forms.ProgressBar();
			this.m_TotalProgressLabel = new System.Windows.Forms.Label();
			this.m_CurrentProgressLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_TotalProgressBar
			// 
			this.m_TotalProgressBar.Location = new System.Drawing.Point(9, 24);
			this.m_TotalProgressBar.Name = "m_TotalProgressBar";
			this.m_TotalProgressBar.Size = new System.Drawing.Size(472, 23);
			this.m_TotalProgressBar.Step = 1;
			this.m_TotalProgressBar.TabIndex = 0;
			// 
			// UpdateUI
			// 
			this.UpdateUI.Tick += new System.EventHandler(this.OnUpdateUITick);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.m_CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_CancelButton.Location = new System.Drawing.Point(208, 104);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.TabIndex = 1;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// m_CurrentProgressBar
			// 
			this.m_CurrentProgressBar.Location = new System.Drawing.Point(9, 72);
			this.m_CurrentProgressBar.Name = "m_CurrentProgressBar";
			this.m_CurrentProgressBar.Size = new System.Drawing.Size(472, 23);
			this.m_CurrentProgressBar.Step = 1;
			this.m_CurrentProgressBar.TabIndex = 2;
			// 
			// m_TotalProgressLabel
			// 
			this.m_TotalProgressLabel.Location = new System.Drawing.Point(9, 8);
			this.m_TotalProgressLabel.Name = "m_TotalProgressLabel";
			this.m_TotalProgressLabel.Size = new System.Drawing.Size(472, 16);
			this.m_TotalProgressLabel.TabIndex = 3;
			this.m_TotalProgressLabel.Text = "Total Progress";
			// 
			// m_CurrentProgressLabel
			// 
			this.m_CurrentProgressLabel.Location = new System.Drawing.Point(9, 56);
			this.m_CurrentProgressLabel.Name = "m_CurrentProgressLabel";
			this.m_CurrentProgressLabel.Size = new System.Drawing.Size(472, 16);
			this.m_CurrentProgressLabel.TabIndex = 5;
			this.m_CurrentProgressLabel.Text = "<...dynamic text...>";
			// 
			// XMLOperationControlForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(490, 138);
			this.ControlBox = false;
			this.Controls.Add(this.m_CurrentProgressLabel);
			this.Controls.Add(this.m_TotalProgressLabel);
			this.Controls.Add(this.m_CurrentProgressBar);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_TotalProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "XMLOperationControlForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "<...dynamic text...>";
			this.ResumeLayout(false);

		}
		#endregion

		#region Constructor

        public ProgressForm(
            string caption, 
            ITask task,
            System.Windows.Forms.Form owner)
		{
            InitializeComponent();
			m_OperationControl = task;

			// The thread is created here but not started until ShowProgress.
			m_OperationThread = new Thread(new ThreadStart(task.Execute));

			m_OperationForm = owner;
			Text = caption;
			m_CurrentProgressLabel.Text="Current Action: ";

		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		public void ShowProgress()
		{
			// The thread must start before the timer: an unstarted thread is neither Running nor
			// WaitSleepJoin, so the first tick would close the dialog at once.
			m_OperationThread.Start();

			UpdateUI.Start();
			ShowDialog(m_OperationForm);
		}
		        
		private void OnUpdateUITick(object sender, System.EventArgs e)
		{
			if (m_OperationThread == null)
				return;

			if ((m_OperationThread.ThreadState != System.Threading.ThreadState.Running)
				&& (m_OperationThread.ThreadState != System.Threading.ThreadState.WaitSleepJoin))
			{
				UpdateUI.Stop();
				Close();
			}

			// Progress fractions become percentages by truncation, so 0.375 shows as 37.
			m_TotalProgressBar.Value = (int)(m_OperationControl.Owner.TotalProgress * 100);

			// While the recorder is still at its root, the current bar and label keep their last
			// values.
			if (m_OperationControl.Owner.Current != m_OperationControl.Owner.Root)
			{
				m_CurrentProgressBar.Value = (int)(m_OperationControl.Owner.Current.Progress * 100);
				m_CurrentProgressLabel.Text="Current Action: "+m_OperationControl.Owner.Current.Description;
			}
		}

		private void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			UpdateUI.Stop();

			// The button's DialogResult of Abort is what closes the dialog; clearing the thread
			// afterwards makes later ticks return early.
			m_OperationThread.Abort();

			m_OperationThread = null;
		}
	}
}
