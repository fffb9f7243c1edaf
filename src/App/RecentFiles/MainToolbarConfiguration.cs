namespace App.RecentFiles {
	using System;
	using System.Collections;
	using App.Controls.Common.Persistence;

	/// <summary>
	/// The main window's toolbar layout, as the Customize Toolbar dialog edits it. Id 0 is the
	/// toolbar itself, ids 1 and up its buttons, in the order of ButtonNames.
	/// </summary>
	[Serializable]
	class MainToolbarConfiguration : ToolbarConfiguration {
		public const int MainToolbar = 0;

		public static readonly string[] ButtonNames = {
			"Main Toolbar", "Open Document", "Open Stylesheet", "Open URL", "Transform", "Format",
			"Check", "Preview", "Edit Configuration", "Permissions", "Exit"
		};

		// Buttons shown by default; the others start in the Available list
		private const int DefaultButtons = 7;

		public MainToolbarConfiguration() {
			this.groupIds.Add(MainToolbar);
			ResetToDefaults();
		}

		public override void ResetToDefaults() {
			ArrayList layout = new ArrayList();
			layout.Add(true);
			for(int id = 1; id < ButtonNames.Length; id++) {
				layout.Add(id);
				layout.Add(id <= DefaultButtons);
			}
			this.buttonLayouts[MainToolbar] = layout;
		}

		public override string GetButtonName(int buttonId) {
			return ButtonNames[buttonId];
		}

		public override int GetButtonIconIndex(int buttonId) {
			return buttonId - 1;
		}
	}
}
