/*
 * Exposes two entries of a settings store as typed properties: each getter reads its key and falls
 * back to a default when the key is unset, and each setter writes the value back under the same
 * key. The Object indexes put the configuration file first in the grid.
 */
namespace App.Controls.Configuration {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Windows.Forms;
	using DisplayNameAttribute = App.Core.ConfigurableObject.DisplayNameAttribute;

	/// <summary>
	/// The program's preferences: the values of the settings store that the Preferences dialog
	/// edits and the main window applies
	/// </summary>
	internal class ApplicationPreferences : ConfigurationHolder {
		const string ConfigFileKey = "path.to.config";
		const string ShowStatusBarKey = "show.status.bar";

		public ApplicationPreferences(SettingsStore applicationSettings) : base(applicationSettings) {
		}

		[Object(0), Category("Files"), DisplayName("Configuration File"), Description("The conversion settings file (.conf) the program starts on.")]
		public string ConfigFile {
			get {
				// A stored value that is not a string reads as unset, so the getter returns
				// conf/default.conf under the program's startup folder.
				string path = appSettings.GetProperty(ConfigFileKey) as string;
				return path != null ? path : Path.Combine(Application.StartupPath, Path.Combine("conf", "default.conf"));
			}
			set {
				appSettings.SetProperty(ConfigFileKey, value);
			}
		}

		[Object(1), Category("Window"), DisplayName("Show Status Bar"), Description("Whether the main window shows its status bar."), TypeConverter(typeof(BooleanConverter))]
		public bool ShowStatusBar {
			get {
				// An unset key means the status bar is shown; a stored value is unboxed as a bool.
				object show = appSettings.GetProperty(ShowStatusBarKey);
				return show == null || (bool)show;
			}
			set {
				appSettings.SetProperty(ShowStatusBarKey, value);
			}
		}
	}
}
