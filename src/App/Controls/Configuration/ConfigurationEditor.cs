/*
 * Preferences are edited on a cloned copy of a ConfigurationHolder shown in a property grid, and
 * Apply or OK copies each key/value pair from the copy's settings store into the target's store,
 * then raises ApplyConfiguration. ConfigurationEditor wraps the object in a SortedTypeDescriptor
 * before giving it to the grid, and passes grid edits on as PropertyChanged.
 */
namespace App.Controls.Configuration {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// The control dialog that allows users to set their configuraiton
	/// </summary>
	internal class ConfigurationDialog : System.Windows.Forms.Form {
		private ConfigurationEditor m_ConfigurationEditor;
		private Button m_ApplyButton;
		private Button m_CancelButton;
		private Button m_OKButton;

		private System.ComponentModel.Container components = null;
		protected ConfigurationHolder Target;
		protected ConfigurationHolder DialogCopy;

		private EventHandler applyConfiguration;

		private void InitializeComponent() {
			this.m_ConfigurationEditor = new App.Controls.Configuration.ConfigurationEditor();
			this.m_ApplyButton = new System.Windows.Forms.Button();
			this.m_CancelButton = new System.Windows.Forms.Button();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_ConfigurationEditor
			// 
			this.m_ConfigurationEditor.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_ConfigurationEditor.Location = new System.Drawing.Point(0, 0);
			this.m_ConfigurationEditor.Name = "m_ConfigurationEditor";
			this.m_ConfigurationEditor.Size = new System.Drawing.Size(472, 384);
			this.m_ConfigurationEditor.TabIndex = 0;
			// 
			// m_ApplyButton
			// 
			this.m_ApplyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_ApplyButton.Location = new System.Drawing.Point(397, 392);
			this.m_ApplyButton.Name = "m_ApplyButton";
			this.m_ApplyButton.TabIndex = 1;
			this.m_ApplyButton.Text = "Apply";
			this.m_ApplyButton.Click += new System.EventHandler(this.m_ApplyButton_Click);
			// 
			// m_CancelButton
			// 
			this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_CancelButton.Location = new System.Drawing.Point(317, 392);
			this.m_CancelButton.Name = "m_CancelButton";
			this.m_CancelButton.TabIndex = 2;
			this.m_CancelButton.Text = "Cancel";
			// 
			// m_OKButton
			// 
			this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_OKButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_OKButton.Location = new System.Drawing.Point(237, 392);
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.TabIndex = 3;
			this.m_OKButton.Text = "OK";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// ConfigurationDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_CancelButton;
			this.ClientSize = new System.Drawing.Size(472, 421);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_CancelButton);
			this.Controls.Add(this.m_ApplyButton);
			this.Controls.Add(this.m_ConfigurationEditor);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "ApplicationConfigurationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ConfigurationDialog";
			this.ResumeLayout(false);

		}
		public ConfigurationDialog(ConfigurationHolder page) {
			InitializeComponent();
			Target = page;
			// Edits go to a clone, so the target stays unchanged until Apply or OK, and Cancel
			// simply discards them.
			DialogCopy = (ConfigurationHolder)page.Clone();
			this.Text = System.Windows.Forms.Application.ProductName + " Preferences";
			m_ConfigurationEditor.SetConfigObject(DialogCopy);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void m_OKButton_Click(object sender, EventArgs e) {
			// OK reuses the apply step, and the form then closes because this button's
			// DialogResult is OK.
			m_ApplyButton_Click(sender, e);
		}

		private void m_ApplyButton_Click(object sender, EventArgs e) {
			// Only the DictKeys pairs are copied, not the copy's recent-document history or menu
			// index, and keys found only in the target are kept.
			foreach (String s in DialogCopy.ApplicationSettings.DictKeys) {
				Target.ApplicationSettings.SetProperty(s, DialogCopy.ApplicationSettings.GetProperty(s));
			}
			if (applyConfiguration != null)
				applyConfiguration(this, EventArgs.Empty);
		}
		/// <summary>
		/// Fires when the user has completed the configuration and would like the new values to be applied to the preferences object.
		/// </summary>
		public event EventHandler ApplyConfiguration {
			add {
				this.applyConfiguration += value;
			}
			remove {
				this.applyConfiguration -= value;
			}
		}
	}
	/// <summary>
	/// A control used by the application configration dialog
	/// </summary>
	internal class ConfigurationEditor : System.Windows.Forms.UserControl {
		private PropertyGrid m_ConfigGrid;

		private EventHandler propertyChanged;
		private void InitializeComponent() {
			this.m_ConfigGrid = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// m_ConfigGrid
			// 
			this.m_ConfigGrid.CommandsVisibleIfAvailable = true;
			this.m_ConfigGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ConfigGrid.LargeButtons = false;
			this.m_ConfigGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.m_ConfigGrid.Location = new System.Drawing.Point(0, 0);
			this.m_ConfigGrid.Name = "m_ConfigGrid";
			this.m_ConfigGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.m_ConfigGrid.Size = new System.Drawing.Size(240, 176);
			this.m_ConfigGrid.TabIndex = 0;
			this.m_ConfigGrid.Text = "PropertyGrid";
			this.m_ConfigGrid.ToolbarVisible = false;
			this.m_ConfigGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.m_ConfigGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.m_ConfigGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.m_ConfigGrid_PropertyValueChanged);
			// 
			// ConfigurationEditor
			// 
			this.Controls.Add(this.m_ConfigGrid);
			this.Name = "ConfigControl";
			this.Size = new System.Drawing.Size(240, 176);
			this.ResumeLayout(false);

		}
		public ConfigurationEditor() {
			InitializeComponent();

		}
		/// <summary>
		/// Fires when values in the control have changed.
		/// </summary>
		public event EventHandler PropertyChanged {
			add {
				this.propertyChanged += value;
			}
			remove {
				this.propertyChanged -= value;
			}
		}
		/// <summary>
		/// Set the object in which to edit the properties
		/// </summary>
		public void SetConfigObject(object o) {
			// The wrapper gives the grid properties ordered by ObjectAttribute index and labelled
			// with their display names.
			m_ConfigGrid.SelectedObject = o == null ? null : new SortedTypeDescriptor(o);
		}

		public void ClearConfigObject() {
			m_ConfigGrid.SelectedObject = null;
		}
		private void m_ConfigGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
			if (propertyChanged != null)
				propertyChanged(this, EventArgs.Empty);
		}
	}
	}
