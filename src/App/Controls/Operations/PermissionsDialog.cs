/*
 * Two classes edit document security settings. PermissionsDialog is a fixed OK/Cancel frame whose
 * Permissions property passes straight through to an embedded PermissionsEditor. The editor maps a
 * user password, an owner password, two drop-downs and two check boxes to and from a DocumentInfo
 * with PermissionFlags. ApplySettings fills the controls from an existing DocumentInfo, and
 * CurrentSettings builds a new one on each read. Checking the owner password enables the
 * permission controls, and permissions are written only while that box is checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using App.Core;

namespace App.Controls.Operations
{
	internal class PermissionsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private PermissionsEditor permissionsControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PermissionsDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.permissionsControl = new PermissionsEditor();
			this.SuspendLayout();
			// 
			// m_OKButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(336, 224);
			this.okButton.Name = "m_OKButton";
			this.okButton.TabIndex = 15;
			this.okButton.Text = "OK";
			// 
			// m_CancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(420, 224);
			this.cancelButton.Name = "m_CancelButton";
			this.cancelButton.TabIndex = 16;
			this.cancelButton.Text = "Cancel";

			// 
			// m_PermissionsControl
			// 
			this.permissionsControl.Location = new System.Drawing.Point(0, 0);
			this.permissionsControl.Name = "m_PermissionsControl";
			this.permissionsControl.Size = new System.Drawing.Size(504, 224);
			this.permissionsControl.TabIndex = 17;
			// 
			// PermissionsDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(502, 255);
			this.Controls.Add(this.permissionsControl);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PermissionsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Permissions";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Nothing is cached here: setting fills the editor's controls and getting builds a new
		/// DocumentInfo from them, so set it before ShowDialog and read it after the dialog returns
		/// OK.
		/// </summary>
		public DocumentInfo Permissions
		{
			get
			{
				return permissionsControl.CurrentSettings;
			}
			set
			{
				permissionsControl.ApplySettings(value);
			}
		}

		public PermissionsDialog() 
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
	
	internal class PermissionsEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBox_PermissionsAndEncryption;
		private System.Windows.Forms.CheckBox checkBox_EnableDisabled;
		private System.Windows.Forms.CheckBox checkBox_EnableCopyPaste;
		private System.Windows.Forms.Label label_ChangesAllowed;
		private System.Windows.Forms.Label label_PrintingAllowed;
		private System.Windows.Forms.ComboBox comboBox_EditingPermissions;
		private System.Windows.Forms.ComboBox comboBox_PrintingPermissions;
		private System.Windows.Forms.GroupBox groupBox_UserPassword;
		private System.Windows.Forms.CheckBox checkBox_UserPsw;
		private System.Windows.Forms.Label label_UserPsw;
		private System.Windows.Forms.TextBox textBox_UserPsw;
		private System.Windows.Forms.GroupBox groupBox_OwnerPassword;
		private System.Windows.Forms.Label label_OwnerPsw;
		private System.Windows.Forms.TextBox textBox_OwnerPsw;
		private System.Windows.Forms.CheckBox checkBox_OwnerPsw;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		private void InitializeComponent()
		{
			this.groupBox_PermissionsAndEncryption = new System.Windows.Forms.GroupBox();
			this.checkBox_EnableDisabled = new System.Windows.Forms.CheckBox();
			this.checkBox_EnableCopyPaste = new System.Windows.Forms.CheckBox();
			this.label_ChangesAllowed = new System.Windows.Forms.Label();
			this.label_PrintingAllowed = new System.Windows.Forms.Label();
			this.comboBox_EditingPermissions = new System.Windows.Forms.ComboBox();
			this.comboBox_PrintingPermissions = new System.Windows.Forms.ComboBox();
			this.groupBox_UserPassword = new System.Windows.Forms.GroupBox();
			this.checkBox_UserPsw = new System.Windows.Forms.CheckBox();
			this.label_UserPsw = new System.Windows.Forms.Label();
			this.textBox_UserPsw = new System.Windows.Forms.TextBox();
			this.groupBox_OwnerPassword = new System.Windows.Forms.GroupBox();
			this.label_OwnerPsw = new System.Windows.Forms.Label();
			this.textBox_OwnerPsw = new System.Windows.Forms.TextBox();
			this.checkBox_OwnerPsw = new System.Windows.Forms.CheckBox();
			this.groupBox_PermissionsAndEncryption.SuspendLayout();
			this.groupBox_UserPassword.SuspendLayout();
			this.groupBox_OwnerPassword.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox_PermissionsAndEncryption
			// 
			this.groupBox_PermissionsAndEncryption.Controls.Add(this.checkBox_EnableDisabled);
			this.groupBox_PermissionsAndEncryption.Controls.Add(this.checkBox_EnableCopyPaste);
			this.groupBox_PermissionsAndEncryption.Controls.Add(this.label_ChangesAllowed);
			this.groupBox_PermissionsAndEncryption.Controls.Add(this.label_PrintingAllowed);
			this.groupBox_PermissionsAndEncryption.Controls.Add(this.comboBox_EditingPermissions);
			this.groupBox_PermissionsAndEncryption.Controls.Add(this.comboBox_PrintingPermissions);
			this.groupBox_PermissionsAndEncryption.Location = new System.Drawing.Point(8, 72);
			this.groupBox_PermissionsAndEncryption.Name = "groupBox_PermissionsAndEncryption";
			this.groupBox_PermissionsAndEncryption.Size = new System.Drawing.Size(488, 144);
			this.groupBox_PermissionsAndEncryption.TabIndex = 11;
			this.groupBox_PermissionsAndEncryption.TabStop = false;
			this.groupBox_PermissionsAndEncryption.Text = "Permissions And Encryption";
			// 
			// checkBox_EnableDisabled
			// 
			this.checkBox_EnableDisabled.Enabled = false;
			this.checkBox_EnableDisabled.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox_EnableDisabled.Location = new System.Drawing.Point(8, 112);
			this.checkBox_EnableDisabled.Name = "checkBox_EnableDisabled";
			this.checkBox_EnableDisabled.Size = new System.Drawing.Size(472, 24);
			this.checkBox_EnableDisabled.TabIndex = 14;			
			this.checkBox_EnableDisabled.Tag = "";
			this.checkBox_EnableDisabled.Text = "Enable Extracting Of Text And Graphics (Accessibility Support For Disabled Users)";
			// 
			// checkBox_EnableCopyPaste
			// 
			this.checkBox_EnableCopyPaste.Enabled = false;
			this.checkBox_EnableCopyPaste.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox_EnableCopyPaste.Location = new System.Drawing.Point(8, 88);
			this.checkBox_EnableCopyPaste.Name = "checkBox_EnableCopyPaste";
			this.checkBox_EnableCopyPaste.Size = new System.Drawing.Size(472, 24);
			this.checkBox_EnableCopyPaste.TabIndex = 13;
			this.checkBox_EnableCopyPaste.Tag = "";
			this.checkBox_EnableCopyPaste.Text = "Enable Copying And Pasting Of Text, Graphics And Other Content";
			this.checkBox_EnableCopyPaste.CheckedChanged += new System.EventHandler(this.checkBox_EnableCopyPaste_CheckedChanged);
			// 
			// label_ChangesAllowed
			// 
			this.label_ChangesAllowed.Location = new System.Drawing.Point(8, 56);
			this.label_ChangesAllowed.Name = "label_ChangesAllowed";
			this.label_ChangesAllowed.Size = new System.Drawing.Size(96, 16);
			this.label_ChangesAllowed.TabIndex = 11;
			this.label_ChangesAllowed.Text = "Changes Allowed";
			// 
			// label_PrintingAllowed
			// 
			this.label_PrintingAllowed.Location = new System.Drawing.Point(8, 26);
			this.label_PrintingAllowed.Name = "label_PrintingAllowed";
			this.label_PrintingAllowed.Size = new System.Drawing.Size(88, 16);
			this.label_PrintingAllowed.TabIndex = 9;
			this.label_PrintingAllowed.Text = "Printing Allowed";
			// 
			// comboBox_EditingPermissions
			// 
			this.comboBox_EditingPermissions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_EditingPermissions.Enabled = false;
			this.comboBox_EditingPermissions.Items.AddRange(new object[] {
																			 "None",
																			 "Inserting, Deleting and Rotating Pages",
																			 "Filling In Interactive Forms And Signing",
																			 "Filling In Interactive Forms, Signing and Editing Annotations",
																			 "Any Except Extracting Pages"});
			this.comboBox_EditingPermissions.Location = new System.Drawing.Point(112, 56);
			this.comboBox_EditingPermissions.Name = "comboBox_EditingPermissions";
			this.comboBox_EditingPermissions.Size = new System.Drawing.Size(368, 21);
			this.comboBox_EditingPermissions.TabIndex = 12;
			// 
			// comboBox_PrintingPermissions
			// 
			this.comboBox_PrintingPermissions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_PrintingPermissions.Enabled = false;
			this.comboBox_PrintingPermissions.Items.AddRange(new object[] {
																			  "None",
																			  "Low Quality",
																			  "High Quality"});
			this.comboBox_PrintingPermissions.Location = new System.Drawing.Point(112, 24);
			this.comboBox_PrintingPermissions.Name = "comboBox_PrintingPermissions";
			this.comboBox_PrintingPermissions.Size = new System.Drawing.Size(368, 21);
			this.comboBox_PrintingPermissions.TabIndex = 10;
			// 
			// groupBox_UserPassword
			// 
			this.groupBox_UserPassword.Controls.Add(this.checkBox_UserPsw);
			this.groupBox_UserPassword.Controls.Add(this.label_UserPsw);
			this.groupBox_UserPassword.Controls.Add(this.textBox_UserPsw);
			this.groupBox_UserPassword.Location = new System.Drawing.Point(8, 8);
			this.groupBox_UserPassword.Name = "groupBox_UserPassword";
			this.groupBox_UserPassword.Size = new System.Drawing.Size(240, 56);
			this.groupBox_UserPassword.TabIndex = 9;
			this.groupBox_UserPassword.TabStop = false;
			// 
			// checkBox_UserPsw
			// 
			this.checkBox_UserPsw.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox_UserPsw.Location = new System.Drawing.Point(8, -6);
			this.checkBox_UserPsw.Name = "checkBox_UserPsw";
			this.checkBox_UserPsw.TabIndex = 1;
			this.checkBox_UserPsw.Text = "User Password";
			this.checkBox_UserPsw.CheckedChanged += new System.EventHandler(this.checkBox_UserPsw_CheckedChanged);
			// 
			// label_UserPsw
			// 
			this.label_UserPsw.Location = new System.Drawing.Point(8, 26);
			this.label_UserPsw.Name = "label_UserPsw";
			this.label_UserPsw.Size = new System.Drawing.Size(64, 16);
			this.label_UserPsw.TabIndex = 2;
			this.label_UserPsw.Text = "Password:";
			// 
			// textBox_UserPsw
			// 
			this.textBox_UserPsw.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBox_UserPsw.Enabled = false;
			this.textBox_UserPsw.Location = new System.Drawing.Point(112, 24);
			this.textBox_UserPsw.Name = "textBox_UserPsw";
			this.textBox_UserPsw.PasswordChar = '*';
			this.textBox_UserPsw.Size = new System.Drawing.Size(120, 20);
			this.textBox_UserPsw.TabIndex = 3;
			this.textBox_UserPsw.Tag = "defaultBorderWidthThick";
			this.textBox_UserPsw.Text = "";
			// 
			// groupBox_OwnerPassword
			// 
			this.groupBox_OwnerPassword.Controls.Add(this.label_OwnerPsw);
			this.groupBox_OwnerPassword.Controls.Add(this.textBox_OwnerPsw);
			this.groupBox_OwnerPassword.Controls.Add(this.checkBox_OwnerPsw);
			this.groupBox_OwnerPassword.Location = new System.Drawing.Point(256, 8);
			this.groupBox_OwnerPassword.Name = "groupBox_OwnerPassword";
			this.groupBox_OwnerPassword.Size = new System.Drawing.Size(240, 56);
			this.groupBox_OwnerPassword.TabIndex = 10;
			this.groupBox_OwnerPassword.TabStop = false;
			// 
			// label_OwnerPsw
			// 
			this.label_OwnerPsw.Location = new System.Drawing.Point(8, 26);
			this.label_OwnerPsw.Name = "label_OwnerPsw";
			this.label_OwnerPsw.Size = new System.Drawing.Size(64, 16);
			this.label_OwnerPsw.TabIndex = 6;
			this.label_OwnerPsw.Text = "Password:";
			// 
			// textBox_OwnerPsw
			// 
			this.textBox_OwnerPsw.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.textBox_OwnerPsw.Enabled = false;
			this.textBox_OwnerPsw.Location = new System.Drawing.Point(112, 24);
			this.textBox_OwnerPsw.Name = "textBox_OwnerPsw";
			this.textBox_OwnerPsw.PasswordChar = '*';
			this.textBox_OwnerPsw.Size = new System.Drawing.Size(120, 20);
			this.textBox_OwnerPsw.TabIndex = 7;
			this.textBox_OwnerPsw.Tag = "defaultBorderWidthThick";
			this.textBox_OwnerPsw.Text = "";
			// 
			// checkBox_OwnerPsw
			// 
			this.checkBox_OwnerPsw.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBox_OwnerPsw.Location = new System.Drawing.Point(8, -6);
			this.checkBox_OwnerPsw.Name = "checkBox_OwnerPsw";
			this.checkBox_OwnerPsw.Size = new System.Drawing.Size(121, 24);
			this.checkBox_OwnerPsw.TabIndex = 5;
			this.checkBox_OwnerPsw.Text = "Owner Password";
			this.checkBox_OwnerPsw.CheckedChanged += new System.EventHandler(this.checkBox_OwnerPsw_CheckedChanged);
			// 
			// PermissionsEditor
			// 
			this.Controls.Add(this.groupBox_PermissionsAndEncryption);
			this.Controls.Add(this.groupBox_UserPassword);
			this.Controls.Add(this.groupBox_OwnerPassword);
			this.Name = "PermissionsEditor";
			this.Size = new System.Drawing.Size(504, 224);
			this.groupBox_PermissionsAndEncryption.ResumeLayout(false);
			this.groupBox_UserPassword.ResumeLayout(false);
			this.groupBox_OwnerPassword.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public PermissionsEditor()
		{
			InitializeComponent();
			// Index 0 is None in both lists, so a new editor starts with no printing and no
			// editing choice selected beyond None.
			this.comboBox_PrintingPermissions.SelectedIndex = 0;
			this.comboBox_EditingPermissions.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		public DocumentInfo CurrentSettings
		{
			get
			{
				DocumentInfo info = new DocumentInfo();

				// Password text is copied only while its box is checked; when unchecked, the field
				// keeps whatever DocumentInfo starts with.
				if(this.checkBox_UserPsw.Checked)
				{
					/* init pass codes */
					info.UserPassword = this.textBox_UserPsw.Text;
				}

				if(this.checkBox_OwnerPsw.Checked)
				{
					/* init pass codes */
					info.OwnerPassword = this.textBox_OwnerPsw.Text;

					// Permissions start from Default and the choices below add bits; only the
					// no-editing case also removes bits from that base.
					info.Permissions = PermissionFlags.Default;

					// printing permissions...
					int printingIndex = this.comboBox_PrintingPermissions.SelectedIndex; 
					// Index 0 (None) matches no case and adds no print bit.
					switch(printingIndex)
					{
						case 1:	/* low quality printing allowed */				
							info.Permissions |= PermissionFlags.PrintLowQuality;						
							break;
						case 2:	/* high quality printing allowed */
							/* low quality printing is implicitly granted since we are trying to add high quality printing */
							info.Permissions |= (PermissionFlags.PrintLowQuality|PermissionFlags.PrintHighQuality);						
							break;
					}

					// all other allowed permissions ... 
					int editingIndex = this.comboBox_EditingPermissions.SelectedIndex; 
					// For example, index 2 with both check boxes clear gives Default | FillForms.
					switch(editingIndex)
					{
						case 0:	/* no editing allowed */
							info.Permissions &= ~PermissionFlags.ChangeDocument;
							info.Permissions &= ~PermissionFlags.EditAnnotations;
							info.Permissions &= ~PermissionFlags.AssemblePages;
							info.Permissions &= ~PermissionFlags.ModifyContents;						
							break;
						case 1:	/* doc assembly allowed */
							info.Permissions |= PermissionFlags.AssemblePages;
							break;
						case 2:	/* form filling allowed */
							info.Permissions |= PermissionFlags.FillForms;	
							break;
						case 3:	/* annotation editing allowed */
							info.Permissions |= PermissionFlags.EditAnnotations;
							break;
						case 4:	/* all except page extraction allowed */
							info.Permissions |= PermissionFlags.AllExceptPageExtraction;						
							break;
					}

					// copy&paste
					if(checkBox_EnableCopyPaste.Checked)
					{
						info.Permissions |= PermissionFlags.CopyContent;					
					}

					// content extract for accessibility 
					if(checkBox_EnableDisabled.Checked)
					{
						info.Permissions |= PermissionFlags.ExtractForAccessibility;					
					}
				}

				return info;
			}
		}

		public void ApplySettings(DocumentInfo info)
		{
			// Setting these Checked values fires the CheckedChanged handlers, so the owner box
			// also enables or disables the permission controls as a side effect.
			checkBox_UserPsw.Checked = (info.UserPassword != null);
			this.textBox_UserPsw.Text = (info.UserPassword != null) ? info.UserPassword : "";
			this.checkBox_OwnerPsw.Checked = (info.OwnerPassword != null);
			this.textBox_OwnerPsw.Text = (info.OwnerPassword != null) ? info.OwnerPassword : "";

			// printing permissions ... 
			if((info.Permissions & PermissionFlags.PrintLowQuality) != 0)
			{
				this.comboBox_PrintingPermissions.SelectedIndex = 1;
			}
			if((info.Permissions & PermissionFlags.PrintHighQuality) != 0)
			{
				this.comboBox_PrintingPermissions.SelectedIndex = 2;
			}

			// editing permissions...
			if((info.Permissions & PermissionFlags.AssemblePages) == 0 
				&& (info.Permissions & PermissionFlags.FillForms) == 0
				&& (info.Permissions & PermissionFlags.EditAnnotations) == 0
				&& (info.Permissions & PermissionFlags.AllExceptPageExtraction) == 0)
			{
				this.comboBox_EditingPermissions.SelectedIndex = 0;
			}
			if((info.Permissions & PermissionFlags.FillForms) != 0)
			{
				this.comboBox_EditingPermissions.SelectedIndex = 2;
			}
			if((info.Permissions & PermissionFlags.AssemblePages) != 0)
			{
				this.comboBox_EditingPermissions.SelectedIndex = 1;
			}
			if((info.Permissions & PermissionFlags.EditAnnotations) != 0)
			{
				this.comboBox_EditingPermissions.SelectedIndex = 3;
			}
			if((info.Permissions & PermissionFlags.AllExceptPageExtraction) == PermissionFlags.AllExceptPageExtraction)
			{
				this.comboBox_EditingPermissions.SelectedIndex = 4;
			}

			// copy permissions
			if((info.Permissions & PermissionFlags.CopyContent) != 0)
			{
				this.checkBox_EnableCopyPaste.Checked = true;
			}

			// accessibility permissions
			if((info.Permissions & PermissionFlags.ExtractForAccessibility) != 0)
			{
				this.checkBox_EnableDisabled.Checked = true;
			}
		}

		private void checkBox_UserPsw_CheckedChanged(object sender, System.EventArgs e)
		{
			this.textBox_UserPsw.Enabled = this.checkBox_UserPsw.Checked;
		}

		private void checkBox_OwnerPsw_CheckedChanged(object sender, System.EventArgs e)
		{
			// The owner password gates every permission control, matching CurrentSettings, which
			// ignores them unless this box is checked.
			this.textBox_OwnerPsw.Enabled = this.checkBox_OwnerPsw.Checked;
			this.comboBox_PrintingPermissions.Enabled = this.checkBox_OwnerPsw.Checked;
			this.comboBox_EditingPermissions.Enabled = this.checkBox_OwnerPsw.Checked;
			this.checkBox_EnableCopyPaste.Enabled = this.checkBox_OwnerPsw.Checked;
			this.checkBox_EnableDisabled.Enabled = this.checkBox_OwnerPsw.Checked;
		}

		private void checkBox_EnableCopyPaste_CheckedChanged(object sender, System.EventArgs e)
		{
			// Either way the accessibility box ends up checked; copy/paste decides only whether it
			// stays locked.
			if(this.checkBox_EnableCopyPaste.Checked)
			{
				this.checkBox_EnableDisabled.Checked = true;
				this.checkBox_EnableDisabled.Enabled = false;
			}
			else
			{
				this.checkBox_EnableDisabled.Checked = true;
				this.checkBox_EnableDisabled.Enabled = true;
			}
		}
	}
}
