/*
 * A property-grid view of a configuration. DisplayConfig hands the object returned by the
 * settings' GetDocument to the grid, which edits that object directly, and the docked splitter
 * sits to the left of the grid.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Conversion;

namespace App.Controls.Operations
{
	internal class RuntimeConfigEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.PropertyGrid propertyGrid;

		private System.ComponentModel.Container components = null;
	
		private void InitializeComponent()
		{
			this.splitter = new System.Windows.Forms.Splitter();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.SuspendLayout();
			// 
			// spVertical
			// 
			this.splitter.Location = new System.Drawing.Point(0, 0);
			this.splitter.Name = "spVertical";
			this.splitter.Size = new System.Drawing.Size(3, 480);
			this.splitter.TabIndex = 2;
			this.splitter.TabStop = false;
			// 
			// pgProperties
			// 
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.Location = new System.Drawing.Point(3, 0);
			this.propertyGrid.Name = "pgProperties";
			this.propertyGrid.Size = new System.Drawing.Size(637, 480);
			this.propertyGrid.TabIndex = 3;
			// 
			// RuntimeConfigEditor
			// 
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.splitter);
			this.Name = "RuntimeConfigEditor";
			this.Size = new System.Drawing.Size(640, 480);
			this.ResumeLayout(false);

		}

		public RuntimeConfigEditor()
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

		public void DisplayConfig(DocumentSettings settings)
		{
			// settings must be non-null, since GetDocument is called on it.
			propertyGrid.SelectedObject = settings.GetDocument();
		}
	}
}
