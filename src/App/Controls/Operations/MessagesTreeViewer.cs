/*
 * Wraps a docked TreeView with an 18-pixel icon list so callers can fill it through Nodes. The
 * message runners clear it and add one expanded result node per run. ShowImages and ShowRootLines
 * pass straight through to the inner tree, and DocumentContent only stores a value.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using App.Ui.Captions;


namespace App.Controls.Operations
{
	/// <summary>
	/// Shows the messages of an operation as a tree.
	/// </summary>
	internal class MessagesTreeViewer : System.Windows.Forms.UserControl
	{
        private System.Windows.Forms.ImageList m_MessageIcons;
		private System.Windows.Forms.TreeView m_MessagesTreeView;
		private System.ComponentModel.IContainer components;

		protected Content content = null;

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MessagesTreeViewer));
            this.m_MessagesTreeView = new System.Windows.Forms.TreeView();
            this.m_MessageIcons = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // m_MessagesTreeView
            // 
            this.m_MessagesTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_MessagesTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_MessagesTreeView.ImageList = this.m_MessageIcons;
            this.m_MessagesTreeView.Location = new System.Drawing.Point(0, 0);
            this.m_MessagesTreeView.Name = "m_MessagesTreeView";
            this.m_MessagesTreeView.ShowRootLines = false;
            this.m_MessagesTreeView.Size = new System.Drawing.Size(528, 328);
            this.m_MessagesTreeView.TabIndex = 6;
            // 
            // m_MessageIcons
            // 
            this.m_MessageIcons.ImageSize = new System.Drawing.Size(18, 18);
            this.m_MessageIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_MessageIcons.ImageStream")));
            this.m_MessageIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // WarningsTreeViewer
            // 
            this.Controls.Add(this.m_MessagesTreeView);
            this.Name = "WarningsTreeViewer";
            this.Size = new System.Drawing.Size(528, 328);
            this.ResumeLayout(false);

		}
		#endregion

        [Browsable(false)]
        public Content DocumentContent
        {
            get { return content; }
            set { content = value; }
        }

		[Description("Specifies if the images are drawn within the control"),DefaultValue(true),Browsable(true)]
        public bool ShowImages
		{
			// Images count as shown while the icon list is attached; setting false detaches the
			// list rather than hiding each icon.
			get {return m_MessagesTreeView.ImageList != null; }
			set 
			{
				m_MessagesTreeView.ImageList = value ? this.m_MessageIcons : null;
			}
		}

		[Description("Specifies if the root lines of the control are drawn"),DefaultValue(false), Browsable(true)]
		public bool ShowRootLines
		{
			get { return m_MessagesTreeView.ShowRootLines; }
			set { m_MessagesTreeView.ShowRootLines = value; }
		}

        /// <summary>
        /// This is the live collection of the inner tree, so adding or clearing here changes what
        /// is displayed at once.
        /// </summary>
        public TreeNodeCollection Nodes
        {
            get { return this.m_MessagesTreeView.Nodes; }
        }

        public MessagesTreeViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// The container owns the icon list, so disposing it releases the images too.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

      
    }
}
