namespace App.RecentFiles {
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.IO;
	using System.Windows.Forms;
	using App.Controls.Commands;
	using App.Core;
	using App.Controls.Common.Persistence;
	using App.Controls.Common.Registration;
	using App.Controls.Operations;
	using App.Designers.Layout;
	using App.Drawing.Document.Loaders;
	using App.Drawing.Document.Pages.Preview;
	using App.Drawing.Document.Surface;
	using App.Ui.Captions;
	using App.Ui.Controls;
	using App.Ui.Rendering;
	using Conversion;
	using SelectionMode = App.Drawing.Document.Pages.Preview.SelectionMode;

	/// <summary>
	/// The program's main window.
	/// </summary>
	class MainForm : Form {
		// Toolbar button ids of MainToolbarConfiguration
		const int OpenDocumentId = 1, OpenStylesheetId = 2, OpenUrlId = 3, TransformId = 4, FormatId = 5,
			CheckId = 6, PreviewId = 7, EditConfigurationId = 8, PermissionsId = 9, ExitId = 10;

		internal MenuBar menuBar;
		internal DockableTool toolbar;
		internal StatusBarControl statusBar;
		internal CommandHost toolbarItem;
		internal ImageList toolbarImages = new ImageList();
		internal MainToolbarConfiguration toolbarConfiguration;
		// The docked panes: the messages of an operation and the log of results
		internal CaptionBar dockManager;
		internal MessagesTreeViewer messages;
		internal SortableListView log;
		internal Content logContent;
		internal CommandHost messagesItem, logItem;
		// The preview pane: the pages of a formatted document beside their thumbnails, which
		// the print document prints
		internal PageViewer preview;
		internal ListView thumbnails;
		internal Content previewContent;
		internal CommandHost previewItem, printItem, printPreviewItem, handItem, zoomSelectionItem;
		internal PrintDocument printDocument = new PrintDocument();
		DocumentFormatter previewDocument;
		int printedPage;
		// Menu item of each toolbar button id, the button copies its text and state
		CommandHost[] commands = new CommandHost[MainToolbarConfiguration.ButtonNames.Length];
		ButtonCommand[] buttons = new ButtonCommand[MainToolbarConfiguration.ButtonNames.Length];
		// The document operations and the session they run on (document, stylesheet, input type,
		// config file, permissions and the recent files, kept in recent.xml)
		internal DocumentOperations operations;
		internal RecentFileList recent;
		internal CommandHost recentDocumentsItem, recentStylesheetsItem, useStylesheetItem, inputTypeItem;
		// The preferences, kept with the menu bar's state
		internal App.Controls.Configuration.SettingsStore preferences;

		public MainForm() {
			this.Text = Application.ProductName;
			this.ClientSize = new Size(800, 600);
			this.StartPosition = FormStartPosition.WindowsDefaultLocation;

			menuBar = new MenuBar();
			menuBar.Items.AddRange(new CommandHost[] {
				Menu("&File",
					Command(OpenDocumentId, "&Open Document...", Shortcut.CtrlO),
					Command(OpenStylesheetId, "Open &Stylesheet...", Shortcut.None),
					Command(OpenUrlId, "Open &URL...", Shortcut.None),
					new CommandHost("-"),
					recentDocumentsItem = new CommandHost("Recent &Documents"),
					recentStylesheetsItem = new CommandHost("Recent S&tylesheets"),
					new CommandHost("-"),
					printItem = Disabled(new CommandHost("&Print...", new EventHandler(OnPrint), Shortcut.CtrlP)),
					printPreviewItem = Disabled(new CommandHost("Print Pre&view...", new EventHandler(OnPrintPreview))),
					new CommandHost("-"),
					Command(ExitId, "E&xit", Shortcut.None)),
				Menu("&Run",
					useStylesheetItem = new CommandHost("&Use Stylesheet", new EventHandler(OnUseStylesheet)),
					inputTypeItem = new CommandHost("&Input Format"),
					new CommandHost("-"),
					Command(TransformId, "&Transform...", Shortcut.None),
					Command(FormatId, "&Format...", Shortcut.F5),
					Command(CheckId, "&Check", Shortcut.None),
					Command(PreviewId, "&Preview", Shortcut.None)),
				Menu("&Options",
					Command(EditConfigurationId, "Edit &Configuration...", Shortcut.None),
					Command(PermissionsId, "&Permissions...", Shortcut.None),
					new CommandHost("-"),
					new CommandHost("Customize &Toolbar...", new EventHandler(OnCustomizeToolbar)),
					new CommandHost("P&references...", new EventHandler(OnPreferences))),
				Menu("&View",
					toolbarItem = new CommandHost("&Toolbar", new EventHandler(OnToggleToolbar)),
					messagesItem = new CommandHost("&Messages", new EventHandler(OnTogglePane)),
					logItem = new CommandHost("&Log", new EventHandler(OnTogglePane)),
					previewItem = new CommandHost("&Preview", new EventHandler(OnTogglePane)),
					new CommandHost("-"),
					new CommandHost("Zoom &In", delegate { preview.ZoomIn(); }),
					new CommandHost("Zoom &Out", delegate { preview.ZoomOut(); }),
					new CommandHost("&Actual Size", delegate { preview.ActualSize(); }),
					// The viewer's FitHeight fits the page's width into the pane, FitWidth the whole
					// page; Refresh goes to the next page, Clear to the previous one
					new CommandHost("Fit &Width", delegate { preview.FitHeight(); }),
					new CommandHost("Fit P&age", delegate { preview.FitWidth(); }),
					handItem = new CommandHost("&Hand", new EventHandler(OnSelectionMode)),
					zoomSelectionItem = new CommandHost("Zoom to &Selection", new EventHandler(OnSelectionMode)),
					new CommandHost("&Next Page", delegate { preview.Refresh(); }),
					new CommandHost("P&revious Page", delegate { preview.Clear(); })),
				Menu("&Help",
					new CommandHost("&Register...", new EventHandler(OnRegister)))
			});
			commands[OpenDocumentId].Click += new EventHandler(OnOpenDocument);
			commands[OpenStylesheetId].Click += new EventHandler(OnOpenStylesheet);
			commands[OpenUrlId].Click += new EventHandler(OnOpenUrl);
			commands[TransformId].Click += new EventHandler(OnTransform);
			commands[FormatId].Click += new EventHandler(OnFormat);
			commands[CheckId].Click += new EventHandler(OnCheck);
			commands[PreviewId].Click += new EventHandler(OnPreview);
			commands[ExitId].Click += new EventHandler(OnExit);
			commands[EditConfigurationId].Click += new EventHandler(OnEditConfiguration);
			commands[PermissionsId].Click += new EventHandler(OnPermissions);
			for(int id = 1; id < commands.Length; id++) {
				toolbarImages.Images.Add(ButtonImage(MainToolbarConfiguration.ButtonNames[id]));
				buttons[id] = new ButtonCommand(toolbarImages.Images[id - 1], commands[id].Text.Replace("&", "").Replace("...", ""), null, new EventHandler(OnButtonClick));
				buttons[id].ToolTipText = buttons[id].Text;
				buttons[id].Tag = commands[id];
				buttons[id].Enabled = commands[id].Enabled;
			}

			toolbar = new DockableTool();
			toolbar.Text = MainToolbarConfiguration.ButtonNames[MainToolbarConfiguration.MainToolbar];
			toolbar.DisplayMode = ContentMode.ImageOnly;
			toolbar.Dock = DockStyle.Top;

			statusBar = new StatusBarControl();
			StatusPanel status = new StatusPanel();
			status.Text = "Ready";
			status.AutoSizeMode = StatusBarPanelAutoSize.Spring;
			statusBar.Panels.Add(status);

			CreatePanes();
			// The operations report into the messages pane; the session loads recent.xml and
			// registers the output formats; then the command line's files are opened
			operations = new DocumentOperations(this, messages);
			recent = new RecentFileList(operations);
			if(CommandLine.DocumentPath != null)
				OpenDocument(FullPath(CommandLine.DocumentPath));
			if(CommandLine.StylesheetPath != null)
				OpenStylesheet(FullPath(CommandLine.StylesheetPath));
			if(CommandLine.OutputFormat != null)
				recent.Type = CommandLine.OutputFormat;
			this.Controls.Add(statusBar);
			this.Controls.Add(toolbar);
			this.Controls.Add(menuBar);

			toolbarConfiguration = ToolbarConfiguration.Load(ToolbarFile) as MainToolbarConfiguration;
			if(toolbarConfiguration == null)
				toolbarConfiguration = new MainToolbarConfiguration();
			ApplyToolbar();

			preferences = App.Controls.Configuration.SettingsStore.LoadFromFile(PreferencesFile, menuBar);
			ApplyPreferences();
			UpdateCommands();
		}

		/// <summary>
		/// Run's commands are enabled once the files they need are open (a stylesheet too while
		/// Use Stylesheet is on); the recent files and input types are listed anew.
		/// </summary>
		void UpdateCommands() {
			commands[TransformId].Enabled = recent.IsComplete;
			commands[FormatId].Enabled = commands[CheckId].Enabled = commands[PreviewId].Enabled = recent.IsReady;
			for(int id = 1; id < commands.Length; id++)
				buttons[id].Enabled = commands[id].Enabled;
			useStylesheetItem.Checked = recent.IsPaired;
			FillMenu(recentDocumentsItem, recent.RecentData.DocumentHistory, null, new EventHandler(OnRecentDocument));
			FillMenu(recentStylesheetsItem, recent.RecentData.StylesheetHistory, null, new EventHandler(OnRecentStylesheet));
			FillMenu(inputTypeItem, ImageLoaderRegistry.Instance.GetLoaderNames(), recent.Type, new EventHandler(OnInputType));
			string title = Application.ProductName;
			if(recent.InputPath != null)
				title += " - " + Path.GetFileName(recent.InputPath) + (recent.IsPaired && recent.OutputPath != null ? " + " + Path.GetFileName(recent.OutputPath) : "");
			this.Text = title;
		}

		static void FillMenu(CommandHost menu, IList texts, string checkedText, EventHandler click) {
			menu.Items.Clear();
			foreach(string text in texts) {
				CommandHost item = menu.Items.Add(new CommandHost(text, click));
				if(checkedText != null)
					item.Checked = text == checkedText;
			}
			menu.Enabled = menu.Items.Count > 0;
		}

		/// <summary>
		/// Files from the command line are taken from the current folder; the operations change
		/// it to the stylesheet's.
		/// </summary>
		static string FullPath(string path) {
			return path.IndexOf("://") > 0 ? path : Path.GetFullPath(path);
		}

		/// <summary>
		/// The input type is that of the loader that knows the document; none for a document no
		/// loader knows, which then takes the type of what its stylesheet gives.
		/// </summary>
		internal void OpenDocument(string path) {
			recent.InputPath = path;
			using(XmlSource source = XmlSource.Parse(path, null)) {
				string type = ImageLoaderRegistry.Instance.FindLoaderName(source);
				recent.Type = type == null ? "" : type;
			}
			UpdateCommands();
		}

		void OpenStylesheet(string path) {
			recent.OutputPath = path;
			recent.IsPaired = true;
			UpdateCommands();
		}

		void OnOpenDocument(object sender, EventArgs e) {
			using(OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.Filter = ImageLoaderRegistry.Instance.BuildOpenFileFilter();
				if(dialog.ShowDialog(this) == DialogResult.OK)
					OpenDocument(dialog.FileName);
			}
		}

		void OnOpenStylesheet(object sender, EventArgs e) {
			using(OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.Filter = "XSLT Stylesheets (*.xsl;*.xslt)|*.xsl;*.xslt|All files (*.*)|*.*";
				if(dialog.ShowDialog(this) == DialogResult.OK)
					OpenStylesheet(dialog.FileName);
			}
		}

		void OnOpenUrl(object sender, EventArgs e) {
			using(OpenUrlDialog dialog = new OpenUrlDialog()) {
				dialog.PopulateLists(recent.RecentData.DocumentHistory, recent.RecentData.StylesheetHistory);
				if(dialog.ShowDialog(this) == DialogResult.OK) {
					if(dialog.UseStylesheet)
						recent.OutputPath = dialog.Stylesheet;
					recent.IsPaired = dialog.UseStylesheet;
					OpenDocument(dialog.Document);
				}
			}
		}

		void OnRecentDocument(object sender, EventArgs e) {
			OpenDocument(((CommandHost)sender).Text);
		}

		void OnRecentStylesheet(object sender, EventArgs e) {
			OpenStylesheet(((CommandHost)sender).Text);
		}

		void OnInputType(object sender, EventArgs e) {
			recent.Type = ((CommandHost)sender).Text;
			UpdateCommands();
		}

		void OnUseStylesheet(object sender, EventArgs e) {
			recent.IsPaired = !recent.IsPaired;
			UpdateCommands();
		}

		/// <summary>
		/// The XSLT result, or without a stylesheet the input type's own transformation to XSL-FO.
		/// </summary>
		void OnTransform(object sender, EventArgs e) {
			using(SaveFileDialog dialog = new SaveFileDialog()) {
				dialog.Filter = "XML Documents (*.xml;*.fo)|*.xml;*.fo|All files (*.*)|*.*";
				if(dialog.ShowDialog(this) == DialogResult.OK)
					AddResult(recent.Transform(dialog.FileName));
			}
		}

		/// <summary>
		/// The output type is the registered writer whose filter entry is chosen.
		/// </summary>
		void OnFormat(object sender, EventArgs e) {
			using(SaveFileDialog dialog = new SaveFileDialog()) {
				dialog.Filter = DocumentPipeline.Filter;
				if(dialog.ShowDialog(this) == DialogResult.OK) {
					ISourceFactory writer = (ISourceFactory)new ArrayList(DocumentPipeline.Factories)[dialog.FilterIndex - 1];
					AddResult(recent.Format(dialog.FileName, writer.Name, false));
				}
			}
		}

		/// <summary>
		/// Formats with the first registered writer and saves nothing.
		/// </summary>
		void OnCheck(object sender, EventArgs e) {
			foreach(ISourceFactory writer in DocumentPipeline.Factories) {
				AddResult(recent.Format(null, writer.Name, true));
				break;
			}
		}

		/// <summary>
		/// Formats into a page document that the preview pane then shows.
		/// </summary>
		void OnPreview(object sender, EventArgs e) {
			DocumentSettings settings = LoadConfiguration(recent.Title);
			DocumentFormatter formatter = new DocumentFormatter(new Reader.Drawing.XpsDrawingContext((App.Drawing.FontSettings.DrawingHost)null, new Recorder(), settings.Document), new App.Drawing.Document.RenderContext());
			Exception error = null;
			DocumentOperations.OperationStatus status = operations.FormatDocument(recent.InputPath, recent.IsPaired ? recent.OutputPath : null, recent.Type, formatter, ref error);
			if(status == DocumentOperations.OperationStatus.Success)
				ShowPreview(formatter);
			else
				formatter.Dispose();
			AddResult(status);
		}

		/// <summary>
		/// A run that was not cancelled gets its row in the log; the recent files may have changed.
		/// </summary>
		void AddResult(DocumentOperations.OperationStatus status) {
			if(status != DocumentOperations.OperationStatus.Aborted) {
				log.Items.Add(operations.LastResult);
				operations.LastResult.EnsureVisible();
			}
			UpdateCommands();
		}

		/// <summary>
		/// A row chosen in the log shows its run's messages.
		/// </summary>
		void OnLogSelected(object sender, EventArgs e) {
			if(log.SelectedItems.Count == 0)
				return;
			ResultListItem item = (ResultListItem)log.SelectedItems[0];
			messages.Nodes.Clear();
			if(item.Exception != null)
				messages.Nodes.Add(new TreeNode(item.Exception.Message, (int)TreeBuilder.TreeImage.Error, (int)TreeBuilder.TreeImage.Error));
			foreach(TreeNode node in item.TreeNodes)
				messages.Nodes.Add((TreeNode)node.Clone());
		}

		/// <summary>
		/// The session is kept for the next start.
		/// </summary>
		protected override void OnClosed(EventArgs e) {
			recent.Save();
			base.OnClosed(e);
		}

		/// <summary>
		/// The messages and log panes, docked side by side along the bottom.
		/// </summary>
		void CreatePanes() {
			dockManager = new CaptionBar(VisualStyle.Office2003);
			messages = new MessagesTreeViewer();
			messages.DocumentContent = dockManager.Add(messages, "Messages");
			log = new SortableListView();
			log.View = View.Details;
			log.FullRowSelect = true;
			foreach(string name in new string[] { "File", "Time", "State", "Duration", "Messages" }) {
				SortableColumnHeader column = new SortableColumnHeader();
				column.Text = name;
				column.Width = 100;
				log.Columns.Add(column);
			}
			((SortableColumnHeader)log.Columns[4]).SortKind = QueueMode.Enabled;
			log.SmallImageList = new ImageList();
			log.SmallImageList.Images.Add(StateImage(Color.ForestGreen));
			log.SmallImageList.Images.Add(StateImage(Color.Firebrick));
			log.MultiSelect = false;
			log.SelectedIndexChanged += new EventHandler(OnLogSelected);
			logContent = dockManager.Add(log, "Log");
			CreatePreview();
			dockManager.ContentsChanged += new EventHandler(OnPanesChanged);
			this.Controls.Add(dockManager);
			dockManager.ShowContent(messages.DocumentContent);
			dockManager.ShowContent(logContent);
		}

		/// <summary>
		/// The preview pane, docked on the right once shown; a thumbnail clicked shows its page.
		/// </summary>
		void CreatePreview() {
			preview = new PageViewer();
			preview.Dock = DockStyle.Fill;
			thumbnails = new ListView();
			thumbnails.Dock = DockStyle.Left;
			thumbnails.Width = preview.ThumbnailSize.Width + 40;
			thumbnails.MultiSelect = false;
			thumbnails.HideSelection = false;
			thumbnails.LargeImageList = new ImageList();
			thumbnails.LargeImageList.ImageSize = preview.ThumbnailSize;
			thumbnails.LargeImageList.ColorDepth = ColorDepth.Depth24Bit;
			thumbnails.SelectedIndexChanged += new EventHandler(OnThumbnailSelected);
			preview.PageChanged += new EventHandler(OnPreviewPageChanged);
			Panel pane = new Panel();
			pane.Controls.Add(preview);
			pane.Controls.Add(thumbnails);
			previewContent = dockManager.Add(pane, "Preview");
			previewContent.Block = new ContentBlock(new Restore(new Size(520, 400)), DockingMode.DockRight, previewContent);
			printDocument.BeginPrint += new PrintEventHandler(OnBeginPrint);
			printDocument.PrintPage += new PrintPageEventHandler(OnPrintPage);
		}

		/// <summary>
		/// Shows a formatted document's pages in the preview pane, with their thumbnails, and
		/// lets them be printed; a link to an ID goes to the first position of that name. The
		/// pane keeps the document until the next one replaces it.
		/// </summary>
		internal void ShowPreview(DocumentFormatter formatter) {
			formatter.Complete();
			ArrayList pages = new ArrayList();
			foreach(SurfacePage page in formatter.Elements)
				pages.Add(page);
			Hashtable targets = new Hashtable();
			foreach(DictionaryEntry entry in formatter.Options.GetNamedItems(formatter)) {
				App.Drawing.Document.PagePosition[] positions = (App.Drawing.Document.PagePosition[])entry.Value;
				if(positions.Length > 0)
					targets[entry.Key] = positions[0];
			}
			preview.Annotations = targets;
			preview.SetPages(pages);
			thumbnails.Items.Clear();
			thumbnails.LargeImageList.Images.Clear();
			foreach(SurfacePage page in pages) {
				thumbnails.LargeImageList.Images.Add(preview.GetThumbnail(page));
				thumbnails.Items.Add(new ListViewItem((page.Index + 1).ToString(), page.Index));
			}
			if(previewDocument != null && previewDocument != formatter)
				previewDocument.Dispose();
			previewDocument = formatter;
			printItem.Enabled = printPreviewItem.Enabled = pages.Count > 0;
			dockManager.ShowContent(previewContent);
			OnPreviewPageChanged(preview, EventArgs.Empty);
		}

		void OnThumbnailSelected(object sender, EventArgs e) {
			if(thumbnails.SelectedIndices.Count > 0 && thumbnails.SelectedIndices[0] != preview.CurrentPage)
				preview.GoToPage(thumbnails.SelectedIndices[0]);
		}

		/// <summary>
		/// The thumbnail of the page shown is the one selected.
		/// </summary>
		void OnPreviewPageChanged(object sender, EventArgs e) {
			if(preview.CurrentPage < thumbnails.Items.Count) {
				thumbnails.Items[preview.CurrentPage].Selected = true;
				thumbnails.Items[preview.CurrentPage].EnsureVisible();
			}
		}

		/// <summary>
		/// The hand drags the page, the selection zooms to the rectangle dragged over it; chosen
		/// again, the pointer is back.
		/// </summary>
		void OnSelectionMode(object sender, EventArgs e) {
			SelectionMode mode = sender == handItem ? SelectionMode.Dragging : SelectionMode.Selecting;
			preview.Selection = preview.Selection == mode ? SelectionMode.None : mode;
			handItem.Checked = preview.Selection == SelectionMode.Dragging;
			zoomSelectionItem.Checked = preview.Selection == SelectionMode.Selecting;
		}

		void OnPrint(object sender, EventArgs e) {
			PrintController controller = printDocument.PrintController;
			using(PrintDialog dialog = new PrintDialog()) {
				dialog.Document = printDocument;
				if(dialog.ShowDialog(this) == DialogResult.OK)
					printDocument.Print();
			}
			EndPrinting(controller);
		}

		/// <summary>
		/// The preview prints to the screen, never to the file a print may have been sent to
		/// (Mono's controller would ask for one each time the preview paints).
		/// </summary>
		internal void OnPrintPreview(object sender, EventArgs e) {
			PrintController controller = printDocument.PrintController;
			printDocument.PrinterSettings.PrintToFile = false;
			using(PrintPreviewDialog dialog = new PrintPreviewDialog()) {
				dialog.Document = printDocument;
				dialog.ShowDialog(this);
			}
			EndPrinting(controller);
		}

		/// <summary>
		/// Mono's Print and Print Preview dialogs put a controller with a "Printing" window on the
		/// document and leave it there, the window hidden: the next print or preview would go the
		/// last one's way (a preview to the printer, a print into the preview, Save As once more
		/// for each). The document gets its own controller back and the window is closed.
		/// </summary>
		void EndPrinting(PrintController controller) {
			printDocument.PrintController = controller;
			foreach(Form form in new ArrayList(Application.OpenForms))
				if(form.GetType().DeclaringType == typeof(PrintControllerWithStatusDialog))
					form.Dispose();
		}

		void OnBeginPrint(object sender, PrintEventArgs e) {
			printedPage = 0;
		}

		/// <summary>
		/// One preview page on each sheet, scaled to the paper.
		/// </summary>
		void OnPrintPage(object sender, PrintPageEventArgs e) {
			// libgdiplus places a gradient brush on a printer's page, a surface in points,
			// without the scale of the Display unit: that page is drawn in points
			if(!printDocument.PrintController.IsPreview)
				e.Graphics.PageUnit = GraphicsUnit.Point;
			preview.PrintPage(printedPage++, e);
			e.HasMorePages = printedPage < preview.PageCount;
		}

		void OnTogglePane(object sender, EventArgs e) {
			Content content = (sender == messagesItem) ? messages.DocumentContent : (sender == logItem) ? logContent : previewContent;
			if(content.Visible)
				dockManager.HideContent(content);
			else
				dockManager.ShowContent(content);
		}

		void OnPanesChanged(object sender, EventArgs e) {
			messagesItem.Checked = messages.DocumentContent.Visible;
			logItem.Checked = logContent.Visible;
			previewItem.Checked = previewContent.Visible;
		}

		/// <summary>
		/// Where the toolbar layout is kept, beside the recent files list.
		/// </summary>
		internal static string ToolbarFile {
			get {
				return Path.Combine(Application.StartupPath, "toolbar.xml");
			}
		}

		/// <summary>
		/// Where the preferences are kept, beside the recent files list.
		/// </summary>
		internal static string PreferencesFile {
			get {
				return Path.Combine(Application.StartupPath, "preferences.xml");
			}
		}

		static CommandHost Menu(string text, params CommandHost[] items) {
			CommandHost menu = new CommandHost(text);
			menu.Items.AddRange(items);
			return menu;
		}

		static CommandHost Disabled(CommandHost item) {
			item.Enabled = false;
			return item;
		}

		CommandHost Command(int id, string text, Shortcut shortcut) {
			commands[id] = new CommandHost(text, null, shortcut);
			return commands[id];
		}

		/// <summary>
		/// A placeholder glyph: the command's initial on a tile.
		/// </summary>
		static Image ButtonImage(string name) {
			Bitmap image = new Bitmap(16, 16);
			using(Graphics g = Graphics.FromImage(image))
			using(Font font = new Font(FontFamily.GenericSansSerif, 7f, FontStyle.Bold)) {
				g.Clear(Color.Transparent);
				g.FillRectangle(SystemBrushes.Highlight, 1, 1, 14, 14);
				StringFormat format = new StringFormat();
				format.Alignment = format.LineAlignment = StringAlignment.Center;
				g.DrawString(name.Substring(0, 1), font, SystemBrushes.HighlightText, new RectangleF(0, 0, 16, 16), format);
			}
			return image;
		}

		/// <summary>
		/// A log row's state: a disc, green for Succeeded, red for Failed.
		/// </summary>
		static Image StateImage(Color color) {
			Bitmap image = new Bitmap(16, 16);
			using(Graphics g = Graphics.FromImage(image))
			using(Brush brush = new SolidBrush(color)) {
				g.Clear(Color.Transparent);
				g.FillEllipse(brush, 3, 3, 10, 10);
			}
			return image;
		}

		/// <summary>
		/// Shows the buttons the configuration lists as current, in its order.
		/// </summary>
		internal void ApplyToolbar() {
			ArrayList layout = (ArrayList)toolbarConfiguration.ButtonLayouts[MainToolbarConfiguration.MainToolbar];
			toolbar.Commands.Clear();
			for(int i = 1; i < layout.Count; i += 2) {
				if((bool)layout[i + 1])
					toolbar.Commands.Add(buttons[(int)layout[i]]);
			}
			toolbar.Visible = toolbarItem.Checked = (bool)layout[0];
			// A docked toolbar takes its strip along, so no empty band is left
			if(toolbar.Parent is ControlStrip)
				toolbar.Parent.Visible = toolbarItem.Checked;
		}

		void OnButtonClick(object sender, EventArgs e) {
			((CommandHost)((ButtonCommand)sender).Tag).OnClick(new MenuClickEventArgs(MenuClickEventArgs.ClickSource.Mouse));
		}

		void OnExit(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Opens the dialog on the session's config file; the file chosen there is kept on OK.
		/// </summary>
		void OnEditConfiguration(object sender, EventArgs e) {
			using(ConfigurationDialog dialog = new ConfigurationDialog()) {
				dialog.ConfigLoadRequested += new ResourceLoader(LoadConfiguration);
				dialog.ConfigCreateRequested += new ResourceProvider(DocumentSettings.Create);
				if(recent.Title == null)
					dialog.CreateConfig();
				else
					dialog.LoadConfig(recent.Title);
				if(dialog.ShowDialog(this) == DialogResult.OK)
					recent.Title = dialog.ConfigPath;
			}
		}

		/// <summary>
		/// A file that does not load is reported, and the dialog shows the default settings in
		/// its place.
		/// </summary>
		DocumentSettings LoadConfiguration(string path) {
			try {
				return DocumentSettings.Create(path);
			}
			catch(Exception e) {
				MessageBox.Show(this, path + " is not a valid configuration file.\n\n" + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return DocumentSettings.Create();
			}
		}

		void OnPermissions(object sender, EventArgs e) {
			using(PermissionsDialog dialog = new PermissionsDialog()) {
				dialog.Permissions = recent.Access;
				if(dialog.ShowDialog(this) == DialogResult.OK)
					recent.Access = dialog.Permissions;
			}
		}

		/// <summary>
		/// The licence code validates the serial number typed there; a refused one leaves the run
		/// an evaluation run.
		/// </summary>
		void OnRegister(object sender, EventArgs e) {
			using(RegistrationForm form = new RegistrationForm(typeof(MainForm).Assembly))
				form.ShowDialog(this);
		}

		void OnPreferences(object sender, EventArgs e) {
			using(App.Controls.Configuration.ConfigurationDialog dialog = new App.Controls.Configuration.ConfigurationDialog(new App.Controls.Configuration.ApplicationPreferences(preferences))) {
				dialog.ApplyConfiguration += new EventHandler(OnApplyPreferences);
				dialog.ShowDialog(this);
			}
		}

		/// <summary>
		/// Apply and OK: the preferences take effect and are saved with the menu bar's state; the
		/// configuration file becomes the session's, which recent.xml keeps.
		/// </summary>
		void OnApplyPreferences(object sender, EventArgs e) {
			recent.Title = new App.Controls.Configuration.ApplicationPreferences(preferences).ConfigFile;
			ApplyPreferences();
			preferences.Schema.CaptureGroupStates(menuBar);
			App.Controls.Configuration.SettingsStore.WriteToFile(PreferencesFile, preferences);
		}

		void ApplyPreferences() {
			statusBar.Visible = new App.Controls.Configuration.ApplicationPreferences(preferences).ShowStatusBar;
		}

		void OnToggleToolbar(object sender, EventArgs e) {
			ArrayList layout = (ArrayList)toolbarConfiguration.ButtonLayouts[MainToolbarConfiguration.MainToolbar];
			layout[0] = !(bool)layout[0];
			ApplyToolbar();
			toolbarConfiguration.Save(ToolbarFile);
		}

		void OnCustomizeToolbar(object sender, EventArgs e) {
			ToolbarConfigurationDialog dialog = null;
			dialog = new ToolbarConfigurationDialog(toolbarConfiguration, toolbarImages, delegate {
				toolbarConfiguration = (MainToolbarConfiguration)dialog.Configuration.Clone();
				ApplyToolbar();
				toolbarConfiguration.Save(ToolbarFile);
			});
			dialog.ShowDialog(this);
			dialog.Dispose();
		}
	}
}
