/*
 * Modal editor for toolbar layouts. It lets the user pick a toolbar, move its buttons between an
 * available list and a current list, reorder current buttons, and reset to defaults. It works on a
 * clone of the configuration passed in. After each move, UpdateToolBar rewrites the chosen
 * toolbar's layout list from the two ListViews, and PopulateButtons rebuilds the ListViews from
 * that list. Apply and OK only run the caller's callback; the edited layout is read through
 * Configuration.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace App.Controls.Common.Persistence{
	internal class ToolbarConfigurationDialog : System.Windows.Forms.Form{
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.Button m_ApplyButton;
		private System.Windows.Forms.Button m_CancelButton;
		private System.Windows.Forms.Button m_AddButton;
		private System.Windows.Forms.Button m_RemoveButton;
		private System.Windows.Forms.Button m_MoveUpButton;
		private System.Windows.Forms.Button m_MoveDownButton;
		private System.Windows.Forms.Button m_ResetButton;
		private System.Windows.Forms.ListView m_CurrentList;
		private System.Windows.Forms.ListView m_AvailableList;
		private System.Windows.Forms.ComboBox m_ToolbarComboBox;
		private System.Windows.Forms.GroupBox m_ToolbarGroup;
		private System.Windows.Forms.GroupBox m_AvailableGroup;
		private System.Windows.Forms.GroupBox m_CurrentGroup;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
        private ToolbarConfiguration _oToolbarConfiguration;
        private ApplyCallback _oCallback;
		/// <summary>
		/// List item that carries its button id, so a layout list can be rebuilt from the ListView
		/// contents alone.
		/// </summary>
		private class ToolbarButtonItem : ListViewItem {
			private int m_ButtonNumber;
			public int ButtonId {
				get{
					return this.m_ButtonNumber;
				}
			}
			public ToolbarButtonItem(string text, int imageIndex, int buttonNumber) : base(text, imageIndex) {
				this.m_ButtonNumber = buttonNumber;
			}
		}
        public delegate void ApplyCallback();
		// Clone the toolbar configuration object so we can cancel out of this dialog
		public ToolbarConfiguration Configuration {
			get{
				return this._oToolbarConfiguration;
			}
		}
		public ToolbarConfigurationDialog(ToolbarConfiguration oTbc, ImageList imgList, ApplyCallback oApplyDelegate){
			// Required for Windows Form Designer support
			this.InitializeComponent();
			// Because the clone is edited, Cancel discards changes simply by leaving Configuration
			// unread, and Reset affects only the copy.
			this._oToolbarConfiguration = (ToolbarConfiguration) oTbc.Clone();
			this._oCallback = oApplyDelegate;

			// Both lists share one image list, so an item keeps its icon index when moved between
			// them.
			this.m_AvailableList.SmallImageList = imgList;
			this.m_AvailableList.StateImageList = imgList;
			this.m_CurrentList.SmallImageList = imgList;
			this.m_CurrentList.StateImageList = imgList;

			// Load up toolbar combobox
			foreach(int toolbarNumber in this._oToolbarConfiguration.GroupIds) {
				// Combo items are added in GroupIds order, and later code maps SelectedIndex back
				// to a toolbar id by that position.
				this.m_ToolbarComboBox.Items.Add(this._oToolbarConfiguration.GetButtonName(toolbarNumber));
			}
			if(this.m_ToolbarComboBox.Items.Count > 0) {
				// Setting SelectedIndex raises SelectedIndexChanged, which fills both lists when
				// the dialog opens. With no toolbars the lists stay empty.
				this.m_ToolbarComboBox.SelectedIndex = 0;
			}
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
			ResourceManager resources = new ResourceManager(typeof(ToolbarConfigurationDialog));
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_ApplyButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_CurrentList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.m_AvailableList = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.m_ToolbarComboBox = new System.Windows.Forms.ComboBox();
			this.m_ToolbarGroup = new System.Windows.Forms.GroupBox();
			this.m_AvailableGroup = new System.Windows.Forms.GroupBox();
			this.m_CurrentGroup = new System.Windows.Forms.GroupBox();
			this.m_AddButton = new System.Windows.Forms.Button();
			this.m_RemoveButton = new System.Windows.Forms.Button();
			this.m_MoveUpButton = new System.Windows.Forms.Button();
			this.m_MoveDownButton = new System.Windows.Forms.Button();
			this.m_ResetButton = new System.Windows.Forms.Button();
			this.m_ToolbarGroup.SuspendLayout();
			this.m_AvailableGroup.SuspendLayout();
			this.m_CurrentGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_OKButton
			// 
			this.m_OKButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OKButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_OKButton.Location = new System.Drawing.Point(232, 232);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Size = new System.Drawing.Size(80, 23);
			this.m_OKButton.TabIndex = 6;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// m_ApplyButton
			// 
			this.m_ApplyButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_ApplyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_ApplyButton.Location = new System.Drawing.Point(232, 256);
			this.m_ApplyButton.Name = "m_ApplyButton";
			this.m_ApplyButton.Size = new System.Drawing.Size(80, 23);
			this.m_ApplyButton.TabIndex = 7;
			this.m_ApplyButton.Text = "Apply";
			this.m_ApplyButton.Click += new System.EventHandler(this.m_ApplyButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_CancelButton.Location = new System.Drawing.Point(232, 280);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.Size = new System.Drawing.Size(80, 23);
			this.m_CancelButton.TabIndex = 8;
			this.m_CancelButton.Text = "Cancel";
			this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
			// 
			// m_CurrentList
			// 
			this.m_CurrentList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_CurrentList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.columnHeader1});
			this.m_CurrentList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_CurrentList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.m_CurrentList.HideSelection = false;
			this.m_CurrentList.Location = new System.Drawing.Point(3, 16);
			this.m_CurrentList.Name = "m_CurrentList";
			this.m_CurrentList.Size = new System.Drawing.Size(218, 293);
			this.m_CurrentList.TabIndex = 14;
			this.m_CurrentList.View = System.Windows.Forms.View.Details;
			this.m_CurrentList.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Current Buttons";
			this.columnHeader1.Width = 203;
			// 
			// m_AvailableList
			// 
			this.m_AvailableList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_AvailableList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.columnHeader2});
			this.m_AvailableList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_AvailableList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.m_AvailableList.HideSelection = false;
			this.m_AvailableList.Location = new System.Drawing.Point(3, 16);
			this.m_AvailableList.Name = "m_AvailableList";
			this.m_AvailableList.Size = new System.Drawing.Size(218, 245);
			this.m_AvailableList.TabIndex = 15;
			this.m_AvailableList.View = System.Windows.Forms.View.Details;
			this.m_AvailableList.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Available Buttons";
			this.columnHeader2.Width = 207;
			// 
			// m_ToolbarComboBox
			// 
			this.m_ToolbarComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ToolbarComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_ToolbarComboBox.Location = new System.Drawing.Point(3, 16);
			this.m_ToolbarComboBox.Name = "m_ToolbarComboBox";
			this.m_ToolbarComboBox.Size = new System.Drawing.Size(218, 21);
			this.m_ToolbarComboBox.TabIndex = 16;
			this.m_ToolbarComboBox.SelectedIndexChanged += new System.EventHandler(this.m_ToolbarComboBox_SelectedIndexChanged);
			// 
			// m_ToolbarGroup
			// 
			this.m_ToolbarGroup.Controls.Add(this.m_ToolbarComboBox);
			this.m_ToolbarGroup.Location = new System.Drawing.Point(0, 0);
			this.m_ToolbarGroup.Name = "m_ToolbarGroup";
			this.m_ToolbarGroup.Size = new System.Drawing.Size(224, 40);
			this.m_ToolbarGroup.TabIndex = 17;
			this.m_ToolbarGroup.TabStop = false;
			this.m_ToolbarGroup.Text = "Toolbar";
			// 
			// m_AvailableGroup
			// 
			this.m_AvailableGroup.Controls.Add(this.m_AvailableList);
			this.m_AvailableGroup.Location = new System.Drawing.Point(0, 48);
			this.m_AvailableGroup.Name = "m_AvailableGroup";
			this.m_AvailableGroup.Size = new System.Drawing.Size(224, 264);
			this.m_AvailableGroup.TabIndex = 18;
			this.m_AvailableGroup.TabStop = false;
			this.m_AvailableGroup.Text = "Available Buttons";
			// 
			// m_CurrentGroup
			// 
			this.m_CurrentGroup.Controls.Add(this.m_CurrentList);
			this.m_CurrentGroup.Location = new System.Drawing.Point(320, 0);
			this.m_CurrentGroup.Name = "m_CurrentGroup";
			this.m_CurrentGroup.Size = new System.Drawing.Size(224, 312);
			this.m_CurrentGroup.TabIndex = 19;
			this.m_CurrentGroup.TabStop = false;
			this.m_CurrentGroup.Text = "Current Buttons";
			// 
			// m_AddButton
			// 
			this.m_AddButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_AddButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_AddButton.Location = new System.Drawing.Point(232, 64);
			this.m_AddButton.Name = "m_AddButton";
			this.m_AddButton.Size = new System.Drawing.Size(80, 23);
			this.m_AddButton.TabIndex = 28;
			this.m_AddButton.Text = "-> Add";
			this.m_AddButton.Click += new System.EventHandler(this.m_AddButton_Click);
			// 
			// m_RemoveButton
			// 
			this.m_RemoveButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_RemoveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_RemoveButton.Location = new System.Drawing.Point(232, 88);
			this.m_RemoveButton.Name = "m_RemoveButton";
			this.m_RemoveButton.Size = new System.Drawing.Size(80, 23);
			this.m_RemoveButton.TabIndex = 29;
			this.m_RemoveButton.Text = "<- Remove";
			this.m_RemoveButton.Click += new System.EventHandler(this.m_RemoveButton_Click);
			// 
			// m_MoveUpButton
			// 
			this.m_MoveUpButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_MoveUpButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_MoveUpButton.Location = new System.Drawing.Point(232, 112);
			this.m_MoveUpButton.Name = "m_MoveUpButton";
			this.m_MoveUpButton.Size = new System.Drawing.Size(80, 23);
			this.m_MoveUpButton.TabIndex = 30;
			this.m_MoveUpButton.Text = "Move Up";
			this.m_MoveUpButton.Click += new System.EventHandler(this.m_MoveUpButton_Click);
			// 
			// m_MoveDownButton
			// 
			this.m_MoveDownButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_MoveDownButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_MoveDownButton.Location = new System.Drawing.Point(232, 136);
			this.m_MoveDownButton.Name = "m_MoveDownButton";
			this.m_MoveDownButton.Size = new System.Drawing.Size(80, 23);
			this.m_MoveDownButton.TabIndex = 31;
			this.m_MoveDownButton.Text = "Move Down";
			this.m_MoveDownButton.Click += new System.EventHandler(this.m_MoveDownButton_Click);
			// 
			// m_ResetButton
			// 
			this.m_ResetButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_ResetButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_ResetButton.Location = new System.Drawing.Point(232, 160);
			this.m_ResetButton.Name = "m_ResetButton";
			this.m_ResetButton.Size = new System.Drawing.Size(80, 23);
			this.m_ResetButton.TabIndex = 32;
			this.m_ResetButton.Text = "Reset";
			this.m_ResetButton.Click += new System.EventHandler(this.m_ResetButton_Click);
			// 
			// ToolbarConfigurationDialog
			// 
			this.AcceptButton = this.m_OKButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(544, 312);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.m_ResetButton,
																		  this.m_MoveDownButton,
																		  this.m_MoveUpButton,
																		  this.m_RemoveButton,
																		  this.m_AddButton,
																		  this.m_CurrentGroup,
																		  this.m_AvailableGroup,
																		  this.m_ToolbarGroup,
																		  this.m_OKButton,
																		  this.m_ApplyButton,
																		  this.m_CancelButton});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ToolbarConfigurationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Customize Toolbar";
			this.m_ToolbarGroup.ResumeLayout(false);
			this.m_AvailableGroup.ResumeLayout(false);
			this.m_CurrentGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void m_OKButton_Click(object sender, System.EventArgs e) {
			// PerformClick runs the Apply handler, so OK invokes the callback before the dialog
			// closes.
			this.m_ApplyButton.PerformClick();
			this.DialogResult = DialogResult.OK;
		}

		private void m_ApplyButton_Click(object sender, EventArgs e) {
            // The callback given to the constructor must not be null, or this call throws.
            this._oCallback.Invoke();
		}

		private void m_CancelButton_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
		}

		private void m_ToolbarComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Load up current toolbar buttons

			PopulateButtons(this.m_ToolbarComboBox.SelectedIndex);
			// Enable/Disable buttons
			ButtonStateReset();
		}

		private void listView_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Enable/Disable buttons
			ButtonStateReset();
		}

		private void m_AddButton_Click(object sender, System.EventArgs e) {
			// Move selected from available to current
			foreach(ListViewItem item in this.m_AvailableList.SelectedItems) {
				// The item is removed first because a ListViewItem can belong to only one ListView
				// at a time.
				this.m_AvailableList.Items.Remove(item);
				// The item is deselected so it does not arrive selected in the other list and skew
				// the button enable state.
				item.Selected = false;
				this.m_CurrentList.Items.Add(item);
			}
			
			// Update toolbar configuration list
			UpdateToolBar();

			// Enable/Disable buttons
			ButtonStateReset();
		}

		private void m_RemoveButton_Click(object sender, System.EventArgs e) {
			// Move selected from current to available
			foreach(ListViewItem item in this.m_CurrentList.SelectedItems) {
				this.m_CurrentList.Items.Remove(item);
				item.Selected = false;
				this.m_AvailableList.Items.Add(item);
			}
			
			// Update toolbar configuration list
			UpdateToolBar();

			// Enable/Disable buttons
			ButtonStateReset();
		}

		private void m_MoveUpButton_Click(object sender, System.EventArgs e) {
			// Move Up is enabled only for a single selection that is not at the top, so
			// SelectedItems[0] exists and index is at least 0; an item at 2 is reinserted at 1.
			ListViewItem item = this.m_CurrentList.SelectedItems[0];
			int index = this.m_CurrentList.Items.IndexOf(item) - 1;
			this.m_CurrentList.Items.Remove(item);
			this.m_CurrentList.Items.Insert(index, item);

			// Update toolbar configuration list
			UpdateToolBar();

			// Enable/Disable buttons
			ButtonStateReset();
		}

		private void m_MoveDownButton_Click(object sender, System.EventArgs e) {
			ListViewItem item = this.m_CurrentList.SelectedItems[0];
			// For an item at 1 of 4 items, index is 2. After removal 3 items remain, so inserting
			// at 2 places it just after its former lower neighbour.
			int index = this.m_CurrentList.Items.IndexOf(item) + 1;
			this.m_CurrentList.Items.Remove(item);
			this.m_CurrentList.Items.Insert(index, item);

			// Update toolbar configuration list
			UpdateToolBar();

			// Enable/Disable buttons
			ButtonStateReset();
		}

		private void m_ResetButton_Click(object sender, System.EventArgs e) {
			// This resets the cloned configuration, then the selected toolbar's lists are reloaded
			// from it.
			this.Configuration.ResetToDefaults();
			this.PopulateButtons(this.m_ToolbarComboBox.SelectedIndex);
			this.ButtonStateReset();
		}

		// Populate Current and Available ListViews
		private void PopulateButtons(int selectedToolbarIndex) {
			// Delete all the items from both lists
			this.m_AvailableList.Items.Clear();
			this.m_CurrentList.Items.Clear();

			// SelectedIndex selects the toolbar id by position in GroupIds. An index of -1 or a
			// toolbar with no layout entry would throw.
			ArrayList buttonList = (ArrayList) this.Configuration.ButtonLayouts[(int) this.Configuration.GroupIds[selectedToolbarIndex]];
			// Element 0 is the show flag, so pairs start at 1. For [true, 5, true, 9, false],
			// button 5 goes to the current list and button 9 to the available list.
			for(int i=1; i<buttonList.Count; i+=2){
				int buttonNumber = (int) buttonList[i];
				int imageNumber = this.Configuration.GetButtonIconIndex(buttonNumber);
				string description = this.Configuration.GetButtonName(buttonNumber);
				bool enabled = (bool) buttonList[i+1];
				ToolbarButtonItem item = new ToolbarButtonItem(description, imageNumber, buttonNumber);
				
				if(enabled){
					this.m_CurrentList.Items.Add(item);
				}
				else {
					this.m_AvailableList.Items.Add(item);
				}
			}
		}


		// Updates Toolbar Configuration object with current lists
		private void UpdateToolBar() {
			// This edits the ArrayList held in ButtonLayouts in place, so the change shows through
			// Configuration without reassigning it.
			ArrayList buttonList = (ArrayList) this.Configuration.ButtonLayouts[(int) this.Configuration.GroupIds[this.m_ToolbarComboBox.SelectedIndex]];
			bool show = (bool) buttonList[0];
			// The show flag is read before Clear and re-added first, keeping the list's layout
			// intact.
			buttonList.Clear();
			buttonList.Add(show);

			// Current buttons are written first, in on-screen order, with true. Available buttons
			// follow with false, so moving an item also changes its position in the saved list.
			foreach(ToolbarButtonItem item in this.m_CurrentList.Items) {
				buttonList.Add(item.ButtonId);
				buttonList.Add(true);
			}

			foreach(ToolbarButtonItem item in this.m_AvailableList.Items) {
				buttonList.Add(item.ButtonId);
				buttonList.Add(false);
			}
		}

		private void ButtonStateReset() {
			this.m_AddButton.Enabled = this.m_AvailableList.SelectedItems.Count > 0;
			this.m_RemoveButton.Enabled = this.m_CurrentList.SelectedItems.Count > 0;
			// The Count == 1 test runs first, so SelectedItems[0] is read only when exactly one
			// item is selected.
			this.m_MoveUpButton.Enabled = this.m_CurrentList.SelectedItems.Count == 1 && this.m_CurrentList.Items.IndexOf(this.m_CurrentList.SelectedItems[0]) != 0;
			this.m_MoveDownButton.Enabled = this.m_CurrentList.SelectedItems.Count == 1 && this.m_CurrentList.Items.IndexOf(this.m_CurrentList.SelectedItems[0]) != this.m_CurrentList.Items.Count - 1;
		}
	}
}
