/*
 * A modal editor for a configuration document: the File menu creates, opens or saves a config, and
 * the OK and Apply buttons write it back to its file. Loading and creating are handed off through
 * events. LoadConfig and CreateConfig call a handler chain whose last subscriber supplies the
 * DocumentSettings. They then pass the result to ConfigLoaded, which the dialog itself uses to
 * show it in the embedded property editor. currentPath and currentConfig are the shared state, and
 * a null or empty path means the config has never been saved, so saving asks for a file name.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Conversion;

namespace App.Controls.Operations
{
	internal class ConfigurationDialog : System.Windows.Forms.Form
	{
		private ResourceLoader configLoadHandler;
		private ResourceProvider configCreateHandler;
		private ItemCallback configLoadedHandler;

		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem fileMenuItem;
		private System.Windows.Forms.MenuItem newMenuItem;
		private System.Windows.Forms.MenuItem openMenuItem;
		private System.Windows.Forms.StatusBar statusBar;
		private RuntimeConfigEditor configEditor;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.MenuItem saveAsMenuItem;

		protected DocumentSettings currentConfig;
		private System.ComponentModel.Container components = null;
		protected string currentPath;

		private void InitializeComponent()
		{
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.fileMenuItem = new System.Windows.Forms.MenuItem();
			this.newMenuItem = new System.Windows.Forms.MenuItem();
			this.openMenuItem = new System.Windows.Forms.MenuItem();
			this.saveAsMenuItem = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.configEditor = new RuntimeConfigEditor();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.applyButton = new System.Windows.Forms.Button();

			this.SuspendLayout();
			// 
			// m_Menu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				this.fileMenuItem});
			// 
			// m_FileMenuItem
			// 
			this.fileMenuItem.Index = 0;
			this.fileMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				 this.newMenuItem,
																				 this.openMenuItem,
																				 this.saveAsMenuItem});
			this.fileMenuItem.Text = "File";
			// 
			// m_NewMenuItem
			// 
			this.newMenuItem.Index = 0;
			this.newMenuItem.Text = "Create New Config...";
			this.newMenuItem.Click += new System.EventHandler(this.m_NewMenuItem_Click);
			// 
			// m_OpenMenuItem
			// 
			this.openMenuItem.Index = 1;
			this.openMenuItem.Text = "Open Config...";
			this.openMenuItem.Click += new System.EventHandler(this.m_OpenMenuItem_Click);
			// 
			// m_SaveAsMenuItem
			// 
			this.saveAsMenuItem.Index = 2;
			this.saveAsMenuItem.Text = "Save Config As...";
			this.saveAsMenuItem.Click += new System.EventHandler(this.m_SaveAsMenuItem_Click);
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 517);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(538, 22);
			this.statusBar.SizingGrip = false;
			this.statusBar.TabIndex = 0;
			// 
			// configEditor
			// 
			this.configEditor.Dock = System.Windows.Forms.DockStyle.Top;
			this.configEditor.Location = new System.Drawing.Point(0, 0);
			this.configEditor.Name = "configEditor";
			this.configEditor.Size = new System.Drawing.Size(538, 480);
			this.configEditor.TabIndex = 1;
			// 
			// _OKButton
			// 	
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(280, 488);
			this.okButton.Name = "_OKButton";
			this.okButton.Size = new System.Drawing.Size(80, 23);
			this.okButton.TabIndex = 12;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.m_OKButton_Click);			
			// 
			// _CancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(368, 488);
			this.cancelButton.Name = "_CancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 23);
			this.cancelButton.TabIndex = 13;
			this.cancelButton.Text = "Cancel";		
			// 
			// m_ApplyButton
			// 
			this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.applyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.applyButton.Location = new System.Drawing.Point(456, 488);
			this.applyButton.Name = "m_ApplyButton";
			this.applyButton.Size = new System.Drawing.Size(80, 23);
			this.applyButton.TabIndex = 14;
			this.applyButton.Text = "Apply";
			this.applyButton.Click += new System.EventHandler(this.m_OKButton_Click);

			// 
			// RuntimeConfigDialog_new
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(538, 539);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.configEditor);
			// A dialog frame, not a tool window: Mono shows no menu bar on tool windows.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.MinimizeBox = false;
			this.Name = "RuntimeConfigDialog_new";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Configuration - ";
			this.ResumeLayout(false);

		}

		public ConfigurationDialog()
		{
			InitializeComponent();

			// The dialog's own handlers go in first, so they run before any outside subscriber;
			// because a multicast call returns the last handler's value, an outside
			// ConfigLoadRequested subscriber decides the returned config while this one only sets
			// the title.
			this.configLoadHandler += new ResourceLoader(this.OnConfigLoadRequested);
			this.configCreateHandler += new ResourceProvider(this.OnConfigCreateRequested);
			// This keeps configLoadedHandler non-null, which LoadConfig and CreateConfig rely on
			// when they call it without a check.
			this.configLoadedHandler += new ItemCallback(this.OnConfigLoaded);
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

		#region Events

		public event ResourceLoader ConfigLoadRequested
		{
			add
			{
				configLoadHandler += value;
			}
			remove
			{
				configLoadHandler -= value;
			}
		}

		public event ResourceProvider ConfigCreateRequested
		{
			add
			{
				configCreateHandler += value;
			}
			remove
			{
				configCreateHandler -= value;
			}
		}

		public event ItemCallback ConfigLoaded
		{
			add
			{
				configLoadedHandler += value;
			}
			remove
			{
				configLoadedHandler -= value;
			}
		}		

		#endregion
		
		public String ConfigPath
		{
			get
			{
				return currentPath;
			}
		}

		public void LoadConfig(String path)
		{
			currentPath = path;
			// The path is stored even when no loader is subscribed, so a later Save As or OK still
			// targets it.
			if(configLoadHandler != null)
			{
				currentConfig = configLoadHandler(path);
				configLoadedHandler(currentConfig);
			}
		}

		public void CreateConfig()
		{
			// A null path marks the config as unsaved, which makes OK ask for a file name.
			currentPath = null;
			if(configCreateHandler != null)
			{
				currentConfig = configCreateHandler();
				configLoadedHandler(currentConfig);
			}
		}

		private void m_NewMenuItem_Click(object sender, System.EventArgs e)
		{
			CreateConfig();
		}

		private void m_OpenMenuItem_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.OpenFileDialog openDialog;
			openDialog = new System.Windows.Forms.OpenFileDialog();

			openDialog.Filter = "Config files (*.conf)|*.conf|All files (*.*)|*.*";
			if(openDialog.ShowDialog(this) == DialogResult.OK)
				LoadConfig(openDialog.FileName);
		}


		private void m_SaveAsMenuItem_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.SaveFileDialog saveDialog;
			saveDialog = new System.Windows.Forms.SaveFileDialog();

			saveDialog.Filter = "Config files (*.conf)|*.conf|All files (*.*)|*.*";
			if(currentPath == null || currentPath.Length == 0)
			{
				// The conf folder beside the program, e.g. "/opt/app/App.exe" gives "/opt/app/conf".
				saveDialog.InitialDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "conf");
				saveDialog.FileName = "New Config.conf";
			}
			else
			{
				// "/cfg/a.conf" gives directory "/cfg" and name "a.conf".
				saveDialog.InitialDirectory = System.IO.Path.GetDirectoryName(currentPath);
				saveDialog.FileName = System.IO.Path.GetFileName(currentPath);
			}

			if(saveDialog.ShowDialog(this) == DialogResult.OK)
			{
				// Save As needs a config that was loaded or created first; the path is updated
				// only after the save call returns, so a throwing save leaves the old path in
				// place.
				currentConfig.Save(saveDialog.FileName);						
				currentPath = saveDialog.FileName;
			}
		}
		
		private DocumentSettings OnConfigLoadRequested(string path)
		{
			this.Text = "Edit Configuration - " + System.IO.Path.GetFileName(path);
			return null;
		}
		private DocumentSettings OnConfigCreateRequested()
		{
			this.Text = "Edit Configuration - " + "New Config.conf";
			return null;
		}
				
		private void OnConfigLoaded(DocumentSettings settings)
		{
			configEditor.DisplayConfig(settings);
		}

		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			// An unsaved config asks for a name first; cancelling leaves the path empty, so the
			// check below skips saving. The OK button's DialogResult still closes the form, while
			// Apply shares this handler but keeps the dialog open.
			if(currentPath == null || currentPath.Length == 0)
			{
				System.Windows.Forms.SaveFileDialog saveDialog;
				saveDialog = new System.Windows.Forms.SaveFileDialog();
				saveDialog.InitialDirectory = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "conf");
				saveDialog.FileName = "New Config.conf";
				if(saveDialog.ShowDialog(this) == DialogResult.OK)
					currentPath = saveDialog.FileName;
			}
			if(currentPath != null && currentPath.Length > 0)
				currentConfig.Save(currentPath);
		}
	}
}
