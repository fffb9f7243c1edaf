/*
 * Modal dialog that collects a document URL and an optional stylesheet URL, offering recent
 * non-file entries in its combo boxes. The caller fills the lists with PopulateLists, shows the
 * dialog, and on OK reads Document, UseStylesheet and Stylesheet; OK closes the dialog only after
 * the entered text parses as a Uri.
 */
namespace App.RecentFiles {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	class OpenUrlDialog : Form {
		private ComboBox m_DocumentCombo;
		private GroupBox m_StylesheetGroupbox;
		private CheckBox m_StylesheetCheckbox;
		private ComboBox m_StylesheetCombo;
		private Label m_DocumentLabel;
		private Button m_OKButton;
		private Button m_CancelButton;
		private Label m_StylesheetLabel;
		private Container components;

		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OpenUrlDialog));
			this.m_DocumentCombo = new System.Windows.Forms.ComboBox();
			this.m_StylesheetGroupbox = new System.Windows.Forms.GroupBox();
			this.m_StylesheetLabel = new System.Windows.Forms.Label();
			this.m_StylesheetCheckbox = new System.Windows.Forms.CheckBox();
			this.m_StylesheetCombo = new System.Windows.Forms.ComboBox();
			this.m_DocumentLabel = new System.Windows.Forms.Label();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_StylesheetGroupbox.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_DocumentCombo
			// 
			this.m_DocumentCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.m_DocumentCombo.Location = new System.Drawing.Point(104, 8);
			this.m_DocumentCombo.Name = "m_DocumentCombo";
			this.m_DocumentCombo.Size = new System.Drawing.Size(496, 21);
			this.m_DocumentCombo.TabIndex = 13;
			// 
			// m_StylesheetGroupbox
			// 
			this.m_StylesheetGroupbox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.m_StylesheetGroupbox.Controls.Add(this.m_StylesheetLabel);
			this.m_StylesheetGroupbox.Controls.Add(this.m_StylesheetCheckbox);
			this.m_StylesheetGroupbox.Controls.Add(this.m_StylesheetCombo);
			this.m_StylesheetGroupbox.Location = new System.Drawing.Point(8, 40);
			this.m_StylesheetGroupbox.Name = "m_StylesheetGroupbox";
			this.m_StylesheetGroupbox.Size = new System.Drawing.Size(592, 48);
			this.m_StylesheetGroupbox.TabIndex = 15;
			this.m_StylesheetGroupbox.TabStop = false;
			// 
			// m_StylesheetLabel
			// 
			this.m_StylesheetLabel.Enabled = false;
			this.m_StylesheetLabel.Location = new System.Drawing.Point(8, 22);
			this.m_StylesheetLabel.Name = "m_StylesheetLabel";
			this.m_StylesheetLabel.Size = new System.Drawing.Size(88, 16);
			this.m_StylesheetLabel.TabIndex = 15;
			this.m_StylesheetLabel.Text = "Stylesheet URL";
			// 
			// m_StylesheetCheckbox
			// 
			this.m_StylesheetCheckbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_StylesheetCheckbox.Location = new System.Drawing.Point(8, -5);
			this.m_StylesheetCheckbox.Name = "m_StylesheetCheckbox";
			this.m_StylesheetCheckbox.Size = new System.Drawing.Size(80, 21);
			this.m_StylesheetCheckbox.TabIndex = 4;
			this.m_StylesheetCheckbox.Text = "Stylesheet";
			this.m_StylesheetCheckbox.CheckedChanged += new System.EventHandler(this.OnStylesheetCheckbox);
			// 
			// m_StylesheetCombo
			// 
			this.m_StylesheetCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
			this.m_StylesheetCombo.Enabled = false;
			this.m_StylesheetCombo.Location = new System.Drawing.Point(96, 18);
			this.m_StylesheetCombo.Name = "m_StylesheetCombo";
			this.m_StylesheetCombo.Size = new System.Drawing.Size(488, 21);
			this.m_StylesheetCombo.TabIndex = 1;
			// 
			// m_DocumentLabel
			// 
			this.m_DocumentLabel.Location = new System.Drawing.Point(8, 12);
			this.m_DocumentLabel.Name = "m_DocumentLabel";
			this.m_DocumentLabel.Size = new System.Drawing.Size(88, 16);
			this.m_DocumentLabel.TabIndex = 14;
			this.m_DocumentLabel.Text = "Document URL";
			// 
			// m_OKButton
			// 
			this.m_OKButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_OKButton.Location = new System.Drawing.Point(440, 96);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.TabIndex = 16;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.OnOKButton);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_CancelButton.Location = new System.Drawing.Point(524, 96);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.TabIndex = 17;
			this.m_CancelButton.Text = "Cancel";
			// 
			// URLDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(602, 127);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_DocumentCombo);
			this.Controls.Add(this.m_StylesheetGroupbox);
			this.Controls.Add(this.m_DocumentLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "URLDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Open From URL";
			this.m_StylesheetGroupbox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public OpenUrlDialog() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null))
        {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Null, not an empty string, when nothing was typed; Stylesheet behaves the same.
		/// </summary>
		public string Document {
			get {
				if(m_DocumentCombo.Text.Length > 0) {
					return m_DocumentCombo.Text;
				}
				return null;
			}
		}

		public string Stylesheet {
			get {
				if(m_StylesheetCombo.Text.Length > 0) {
					return m_StylesheetCombo.Text;
				}
				return null;
			}
		}

		public bool UseStylesheet {
			get {
				return m_StylesheetCheckbox.Checked;
			}
		}

		private void OnStylesheetCheckbox(object sender, System.EventArgs e) {
			// Label and combo start disabled to match the unchecked box, and this handler keeps
			// them in step with it.
			m_StylesheetLabel.Enabled = m_StylesheetCheckbox.Checked;
			m_StylesheetCombo.Enabled = m_StylesheetCheckbox.Checked;
		}

		private void OnOKButton(object sender, System.EventArgs e) {
			try {
				// The Uri constructor throwing is the validity test; on failure a warning is shown
				// and the dialog stays open. The stylesheet text is checked only when the box is
				// ticked.
				new Uri(m_DocumentCombo.Text);
			}
			catch {
				MessageBox.Show(this, "Invalid document URL format. Please retype your document URL correctly.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if(m_StylesheetCheckbox.Checked) {
				try {
					new Uri(m_StylesheetCombo.Text);
				}
				catch {
					MessageBox.Show(this, "Invalid stylesheet URL format. Please retype your stylesheet URL correctly.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}

			// Setting DialogResult closes the modal dialog; Cancel closes through its button's own
			// DialogResult without any check.
			DialogResult = DialogResult.OK;
		}

		public void PopulateLists(ArrayList p_Docs, ArrayList p_Xsltrans) {
			m_DocumentCombo.Items.Clear();
			m_StylesheetCombo.Items.Clear();
			
			Uri document;
			
			if(p_Docs != null) {
				foreach (string doc in p_Docs) {
					try {
						document = new Uri(doc);
						// Entries that fail to parse or are local file URIs are left out of the
						// list.
						if(!document.IsFile) {
							m_DocumentCombo.Items.Add(doc);
						}
					}
					catch {
					}
				}
			}
			
			Uri xsltrans;
			
			if(p_Xsltrans != null) {
				foreach (string xslt in p_Xsltrans) {
					try {
						xsltrans = new Uri(xslt);
						if(!xsltrans.IsFile) {
							m_StylesheetCombo.Items.Add(xslt);
						}
					}
					catch {
					}
				}
			}
		}
	}
}
