namespace App.Drawing.Document.Pages.Preview {
    internal partial class PageViewer {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        internal new System.Windows.Forms.HScrollBar HorizontalScroll;
        internal new System.Windows.Forms.VScrollBar VerticalScroll;

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.HorizontalScroll = new System.Windows.Forms.HScrollBar();
            this.VerticalScroll = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // hscroll
            // 
            this.HorizontalScroll.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.HorizontalScroll.Name = "hscroll";
            this.HorizontalScroll.TabIndex = 1;
            this.HorizontalScroll.ValueChanged += new System.EventHandler(this.OnScrollValueChanged);
            // 
            // vscroll
            // 
            this.VerticalScroll.Dock = System.Windows.Forms.DockStyle.Right;
            this.VerticalScroll.Name = "vscroll";
            this.VerticalScroll.TabIndex = 0;
            this.VerticalScroll.ValueChanged += new System.EventHandler(this.OnScrollValueChanged);
            // 
            // XmlPreview
            // 
            this.Controls.Add(this.HorizontalScroll);
            this.Controls.Add(this.VerticalScroll);
            this.Name = "XmlPreview";
            this.Size = new System.Drawing.Size(408, 280);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
