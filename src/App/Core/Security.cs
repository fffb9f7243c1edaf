using System;

namespace App.Core {
	/// <summary>
	/// Stand-in for the licence engine, whose code is not part of this source. It holds the key
	/// a run uses and answers the licence calls the program makes, but it validates no key: no
	/// key format is known here, so every run is an evaluation run. Conversions go ahead with
	/// the evaluation marks, and the calls kept for licensed use ("CheckConformance" and any
	/// other) throw.
	/// </summary>
	internal sealed class Security {
		/// <summary>
		/// The key that stands for evaluation, as Converter.LoadLicense documents it.
		/// </summary>
		public const string EvaluationKey = "void";

		public const string EvaluationStatus = "Evaluation license";

		private static string currentKey;

		private Security() {
		}

		/// <summary>
		/// The key loaded for this process, null before the first Load.
		/// </summary>
		public static string CurrentKey {
			get { return currentKey; }
		}

		/// <summary>
		/// The key stored through LicenseStore, or the evaluation key when none is stored.
		/// </summary>
		public static string DefaultKey {
			get {
				string key = LicenseStore.Key;
				return (key == null || key.Length == 0) ? EvaluationKey : key;
			}
		}

		public static void Load(string key) {
			currentKey = key;
		}

		/// <summary>
		/// "a" validates the key data of args[0] for the assembly in args[1]; no key validates
		/// here, so the run stays an evaluation run. "c" reports the status of the key data in
		/// args[0]. Any other call is closed to evaluation runs.
		/// </summary>
		public static object Invoke(string code, object[] args) {
			switch (code) {
				case "a":
					return null;
				case "c":
					return EvaluationStatus;
			}
			throw new NotSupportedException(code + " is not available in the evaluation version.");
		}
	}
}
