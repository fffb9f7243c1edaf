/*
 * Dialog that collects a four-part serial number and upper-cases it as typed. Register is enabled
 * only when every part has seven characters. Register joins the parts with hyphens, loads the
 * result as the security key and runs the check. If the program still reports evaluation state,
 * the previous key is restored and the dialog stays open with an error. Focus moves forward when a
 * part fills and back when it empties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

namespace App.Controls.Common.Registration {
	/// <summary>
	/// This Form allows the user to enter a serial number to unlock the program.
	/// </summary>
	internal class RegistrationForm : Form {
		private TextBox m_Section1TB;
		private TextBox m_Section2TB;
		private TextBox m_Section3TB;
		private TextBox m_Section4TB;
		private GroupBox m_SerialGroupBox;
		private Label m_DotLabel1;
		private Label m_DotLabel2;
		private Label m_DotLabel3;
		private Button m_RegisterButton;
		private Button m_CancelButton;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Fixed order of the four boxes, used to test all lengths and to find the next or previous
		/// box for focus.
		/// </summary>
		private TextBox[] m_TextBoxes;

		/// <summary>
		/// Form constructor
		/// </summary>
        public RegistrationForm(Assembly asm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            
            //set the form text
            object [] attribs = asm.GetCustomAttributes(false);
            string   prod    = "";
            string   company = "";
            foreach (object attrib in attribs) {
                if (attrib is AssemblyProductAttribute) {
                    prod = ((AssemblyProductAttribute) attrib).Product;
                }
                if (attrib is AssemblyCompanyAttribute) {
                    company = ((AssemblyCompanyAttribute) attrib).Company;
                }
            }
            // A missing attribute leaves an empty string, so the title can contain extra spaces.
            Text = "Register " + company + " " + prod;

            // Set up a Text Box to String array
            m_TextBoxes = new TextBox[] { this.m_Section1TB, this.m_Section2TB, this.m_Section3TB, this.m_Section4TB };
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(RegistrationForm));
			this.m_Section1TB = new System.Windows.Forms.TextBox();
			this.m_Section2TB = new System.Windows.Forms.TextBox();
			this.m_Section3TB = new System.Windows.Forms.TextBox();
			this.m_Section4TB = new System.Windows.Forms.TextBox();
			this.m_SerialGroupBox = new System.Windows.Forms.GroupBox();
			this.m_DotLabel1 = new System.Windows.Forms.Label();
			this.m_DotLabel3 = new System.Windows.Forms.Label();
			this.m_DotLabel2 = new System.Windows.Forms.Label();
			this.m_RegisterButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_SerialGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_Section1TB
			// 
			this.m_Section1TB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_Section1TB.Location = new System.Drawing.Point(8, 24);
			this.m_Section1TB.MaxLength = 7;
			this.m_Section1TB.Name = "m_Section1TB";
			this.m_Section1TB.Size = new System.Drawing.Size(88, 20);
			this.m_Section1TB.TabIndex = 0;
			this.m_Section1TB.Text = "";
			this.m_Section1TB.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// m_Section2TB
			// 
			this.m_Section2TB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_Section2TB.Location = new System.Drawing.Point(110, 24);
			this.m_Section2TB.MaxLength = 7;
			this.m_Section2TB.Name = "m_Section2TB";
			this.m_Section2TB.Size = new System.Drawing.Size(88, 20);
			this.m_Section2TB.TabIndex = 1;
			this.m_Section2TB.Text = "";
			this.m_Section2TB.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// m_Section3TB
			// 
			this.m_Section3TB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_Section3TB.Location = new System.Drawing.Point(212, 24);
			this.m_Section3TB.MaxLength = 7;
			this.m_Section3TB.Name = "m_Section3TB";
			this.m_Section3TB.Size = new System.Drawing.Size(88, 20);
			this.m_Section3TB.TabIndex = 2;
			this.m_Section3TB.Text = "";
			this.m_Section3TB.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// m_Section4TB
			// 
			this.m_Section4TB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_Section4TB.Location = new System.Drawing.Point(314, 24);
			this.m_Section4TB.MaxLength = 7;
			this.m_Section4TB.Name = "m_Section4TB";
			this.m_Section4TB.Size = new System.Drawing.Size(88, 20);
			this.m_Section4TB.TabIndex = 3;
			this.m_Section4TB.Text = "";
			this.m_Section4TB.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// m_SerialGroupBox
			// 
			this.m_SerialGroupBox.Controls.Add(this.m_Section1TB);
			this.m_SerialGroupBox.Controls.Add(this.m_Section2TB);
			this.m_SerialGroupBox.Controls.Add(this.m_Section3TB);
			this.m_SerialGroupBox.Controls.Add(this.m_Section4TB);
			this.m_SerialGroupBox.Controls.Add(this.m_DotLabel1);
			this.m_SerialGroupBox.Controls.Add(this.m_DotLabel3);
			this.m_SerialGroupBox.Controls.Add(this.m_DotLabel2);
			this.m_SerialGroupBox.Location = new System.Drawing.Point(3, 8);
			this.m_SerialGroupBox.Name = "m_SerialGroupBox";
			this.m_SerialGroupBox.Size = new System.Drawing.Size(410, 56);
			this.m_SerialGroupBox.TabIndex = 5;
			this.m_SerialGroupBox.TabStop = false;
			this.m_SerialGroupBox.Text = "Enter Your Serial Number Here";
			// 
			// m_DotLabel1
			// 
			this.m_DotLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.m_DotLabel1.Location = new System.Drawing.Point(97, 22);
			this.m_DotLabel1.Name = "m_DotLabel1";
			this.m_DotLabel1.Size = new System.Drawing.Size(16, 16);
			this.m_DotLabel1.TabIndex = 6;
			this.m_DotLabel1.Text = "-";
			// 
			// m_DotLabel3
			// 
			this.m_DotLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.m_DotLabel3.Location = new System.Drawing.Point(199, 22);
			this.m_DotLabel3.Name = "m_DotLabel3";
			this.m_DotLabel3.Size = new System.Drawing.Size(16, 16);
			this.m_DotLabel3.TabIndex = 8;
			this.m_DotLabel3.Text = "-";
			// 
			// m_DotLabel2
			// 
			this.m_DotLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.m_DotLabel2.Location = new System.Drawing.Point(301, 22);
			this.m_DotLabel2.Name = "m_DotLabel2";
			this.m_DotLabel2.Size = new System.Drawing.Size(16, 23);
			this.m_DotLabel2.TabIndex = 7;
			this.m_DotLabel2.Text = "-";
			// 
			// m_RegisterButton
			// 
			this.m_RegisterButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_RegisterButton.Enabled = false;
			this.m_RegisterButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_RegisterButton.Location = new System.Drawing.Point(256, 72);
			this.m_RegisterButton.Name = "m_RegisterButton";
			this.m_RegisterButton.TabIndex = 6;
			this.m_RegisterButton.Text = "Register";
			this.m_RegisterButton.Click += new System.EventHandler(this.m_RegisterButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_CancelButton.Location = new System.Drawing.Point(337, 72);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.TabIndex = 7;
			this.m_CancelButton.Text = "Cancel";
			// 
			// RegistrationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(416, 101);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_RegisterButton);
			this.Controls.Add(this.m_SerialGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegistrationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "<...dynamic text...>";
			this.m_SerialGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Called when the Register button is clicked
		/// </summary>
		/// <param name="sender">Bubbled object</param>
		/// <param name="e">Bubbled event arguments</param>

        private void m_RegisterButton_Click(object sender, EventArgs e)
        {
			// The serial number goes to the licence code as the key of this run, which validates it
			string previousKey = App.Core.Security.CurrentKey;
			// Four seven-character parts give a 31-character key with three hyphens.
			string serial = String.Join("-", new string[] { m_Section1TB.Text, m_Section2TB.Text, m_Section3TB.Text, m_Section4TB.Text });
			App.Core.Security.Load(serial);
			App.Core.Security.Invoke("a", new object[] { App.Core.LicenseKeyParser.Parse(App.Core.Security.CurrentKey), Assembly.GetExecutingAssembly() });
			if (App.Core.LicenseState.IsEvaluation()) {
				// Refused: the run goes on with the key it had, and the form stays open
				App.Core.Security.Load(previousKey);
				// The button's DialogResult is OK, so resetting it to None stops the form from
				// closing after a refused serial.
				DialogResult = DialogResult.None;
				MessageBox.Show(this, "The serial number was not accepted. The program stays an evaluation version.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
        }

		/// <summary>
		/// Called when the text in any of the TextBox controls change.  The specified serial number is
		/// also checked for correct format (capital letters, appropriate lengths)
		/// </summary>
		/// <param name="sender">Bubbled object</param>
		/// <param name="e">Bubbled event arguments</param>
		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			// Capitalize all the letters
			TextBox txtBox = (TextBox) sender;
			int selStart = txtBox.SelectionStart;
			// Assigning Text moves the caret, so its position is saved before and restored after.
			txtBox.Text = txtBox.Text.ToUpper();
			txtBox.SelectionStart = selStart;

			// Set up the the enabled status of the Register button
			bool enabled = true;
			foreach (TextBox t in m_TextBoxes) {
				// Every box must hold exactly seven characters, and MaxLength 7 keeps any box from
				// holding more.
				enabled &= t.Text.Length == 7;
			}
			m_RegisterButton.Enabled = enabled;

			// Move focus from a completed text box to the next one
			int index = 0;
			foreach (TextBox t in this.m_TextBoxes) {
				if (t == txtBox) {
					break;
				}
				index++;
			}
			// The last box has no next box, so filling the fourth box keeps focus there.
			if (txtBox.Text.Length == 7 && index < this.m_TextBoxes.Length-1) {
				this.m_TextBoxes[index+1].Focus();
			}
			// Clearing a box moves focus back one box, except in the first box.
			if (txtBox.Text.Length == 0 && index > 0) {
				this.m_TextBoxes[index-1].Focus();
			}
		}
	}
}
