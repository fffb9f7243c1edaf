using System;

namespace App.Core {
	/// <summary>
	/// The licence key set through the legacy settings, and whether it was replaced during a run.
	/// </summary>
	internal sealed class LicenseStore {
		private static string key;
		private static bool keyChanged;

		private LicenseStore() {
		}

		public static string Key {
			get { return key; }
			set { key = value; }
		}

		public static bool KeyChanged {
			get { return keyChanged; }
			set { keyChanged = value; }
		}
	}
}
