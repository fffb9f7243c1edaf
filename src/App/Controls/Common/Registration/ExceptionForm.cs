using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace App.Controls.Common.Registration
{
	/// <summary>
	/// Shows an unexpected exception and offers to report it by e-mail.
	/// </summary>
	internal class ErrorDialog : Form
	{
		private Label headerLabel;
		private CheckBox sendReportCheckBox;
		private Button okButton;
		private Button cancelButton;
		private TextBox stackTraceTextBox;
		private System.ComponentModel.Container components;

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof(ErrorDialog));
			this.headerLabel = new System.Windows.Forms.Label();
			this.stackTraceTextBox = new System.Windows.Forms.TextBox();
			this.sendReportCheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_HeaderLabel
			// 
			this.headerLabel.Location = new System.Drawing.Point(8, 8);
			this.headerLabel.Name = "m_HeaderLabel";
			this.headerLabel.Size = new System.Drawing.Size(464, 24);
			this.headerLabel.TabIndex = 0;
			this.headerLabel.Text = "Unknown error occured. Please, contact support@vendor.example for more details.";
			// 
			// m_StackTraceTextBox
			// 
			this.stackTraceTextBox.BorderStyle = BorderStyle.FixedSingle;
			this.stackTraceTextBox.Location = new System.Drawing.Point(8, 32);
			this.stackTraceTextBox.Multiline = true;
			this.stackTraceTextBox.Name = "m_StackTraceTextBox";
			this.stackTraceTextBox.ReadOnly = true;
			this.stackTraceTextBox.Size = new System.Drawing.Size(464, 144);
			this.stackTraceTextBox.TabIndex = 1;
			this.stackTraceTextBox.Text = "";
			// 
			// m_StackTraceCheckBox
			// 
			this.sendReportCheckBox.Checked = true;
			this.sendReportCheckBox.CheckState = CheckState.Checked;
			this.sendReportCheckBox.FlatStyle = FlatStyle.Flat;
			this.sendReportCheckBox.Location = new System.Drawing.Point(8, 184);
			this.sendReportCheckBox.Name = "m_StackTraceCheckBox";
			this.sendReportCheckBox.Size = new System.Drawing.Size(464, 16);
			this.sendReportCheckBox.TabIndex = 2;
			this.sendReportCheckBox.Text = "Send Report";
			// 
			// m_OKButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(163, 208);
			this.okButton.Name = "m_OKButton";
			this.okButton.TabIndex = 3;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.OnOkClick);
			// 
			// m_CancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(243, 208);
			this.cancelButton.Name = "m_CancelButton";
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// ErrorDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(480, 239);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.sendReportCheckBox);
			this.Controls.Add(this.stackTraceTextBox);
			this.Controls.Add(this.headerLabel);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ExceptionForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Unknown Error Occured";
			this.ResumeLayout(false);
		}

		public ErrorDialog(System.Exception exception)
		{
			this.InitializeComponent();
			// The exception must not be null. A null StackTrace, as on a never-thrown exception,
			// adds nothing.
			this.stackTraceTextBox.Text = "Exception Message:" + exception.Message + " " + exception.StackTrace;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region MAin Methods and Functions

		private void OnOkClick(object sender, System.EventArgs e)
		{
			if (this.sendReportCheckBox.Checked)
			{
				string mailUrl = "mailto:support@vendor.example";
				// The subject is not escaped here. Its spaces become %20 through the Replace
				// below, e.g. "Unknown Error In App 1.0" becomes
				// "Unknown%20Error%20In%20App%201.0".
				mailUrl = mailUrl + "?subject=Unknown Error In " + System.Windows.Forms.Application.ProductName + " " + System.Windows.Forms.Application.ProductVersion;
				// The body is fully escaped, so it has no spaces left for the Replace.
				mailUrl = mailUrl + "&body=" + Uri.EscapeDataString(this.stackTraceTextBox.Text);
				mailUrl = mailUrl.Replace(" ", "%20");
                // Opens the mailto link in the default mail client through the shell. The button's
                // DialogResult.OK then closes the form.
                System.Diagnostics.Process.Start(mailUrl);
			}
		}//end OnOkClick

		/// <summary>
		/// Closing comes from the button's DialogResult.Cancel.
		/// </summary>
		private void OnCancelClick(object sender, System.EventArgs e)
		{

		}//end OnCancelClick

		#endregion

	}//end class ErrorDialog

	#region Old Controls

	//ListView control that supports live sorting by users
	internal class SortableListView : System.Windows.Forms.ListView
	{
		//ctor
		public SortableListView()
		{
			ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
		}

		//add the appropriate sorting coloumn handle
		private void OnColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) 
		{
			//get the ref to this instance + sort it
			SortableListView listView = null;
			if((listView = sender as SortableListView) != null)
			{
				listView.SortByColumn(e.Column);
				return;
			}//end if
		}//end OnColumnClick

		public void SortByColumn(int columnIndex)
		{
			//to avoid crashes due to wrong columns
			if (columnIndex < 0 || columnIndex >= base.Columns.Count)
			{
				return;
			}

			//create custom comparer - only if coloumn clicked
			if (((object)base.Columns[columnIndex]) is SortableColumnHeader)
			{
				// Only SortableColumnHeader columns carry a sort kind. Plain headers sort as text.
				base.ListViewItemSorter = new ListViewItemComparer(columnIndex, ((SortableColumnHeader)((object)base.Columns[columnIndex])).SortKind);
			}
			else
			{
				base.ListViewItemSorter = new ListViewItemComparer(columnIndex, QueueMode.Disabled);
			}

			//sort
			this.sortedColumn = columnIndex;
			base.Sort();
			// Clearing the sorter means items added later stay where they are until Resort is
			// called.
			base.ListViewItemSorter = null;
		}//end SortByColumn

		//reorder when listview adds item
		public void Resort()
		{
			// Before any column click, this sorts column 0.
			this.SortByColumn(this.sortedColumn);
		}//end Resort

		//private var
		private int sortedColumn;
	}//end SortableListView

	//to sort the SortableListView
	internal class ListViewItemComparer : System.Collections.IComparer
	{
		private int columnIndex; //index of colNo to compare
		private QueueMode sortKind; //by what in the colNo

		public int Compare(object x, object y)
		{
			//parameters
			int result = 0;
			System.Windows.Forms.ListViewItem first = (System.Windows.Forms.ListViewItem)x;
			System.Windows.Forms.ListViewItem second= (System.Windows.Forms.ListViewItem)y;

			//decide where to sort with
			switch (this.sortKind)
			{
				case QueueMode.Enabled:
					//sort by numeric
					result = Convert.ToInt32(first.SubItems[this.columnIndex].Text) - Convert.ToInt32(second.SubItems[this.columnIndex].Text);
					break;
				case QueueMode.Disabled:
					//sort by strings
					result = string.Compare(first.SubItems[this.columnIndex].Text, second.SubItems[this.columnIndex].Text);
					// Any other QueueMode leaves result 0, treating the items as equal.
					break;
			}//end switch
			
			//return the result
			return result;
		}//end Compare

		//ctor
		public ListViewItemComparer(int colNo, QueueMode kind)
		{
			//assign sort properties
			this.columnIndex = colNo;
			this.sortKind = kind;
		}
	}//end ListViewItemComparer

	//to inherit from the basic column and add sorting capabilities to the control
	internal class SortableColumnHeader : System.Windows.Forms.ColumnHeader
	{
		private QueueMode sortKind; //how to sort the column

		public QueueMode SortKind
		{
			get { return this.sortKind; }
			set { this.sortKind = value; }
		}//end SortKind

	}//end SortableColumnHeader

	#endregion
}//end namespace
