using System;

namespace App.Core {
	/// <summary>
	/// Tells the output writers whether to draw the evaluation marks. Security validates no
	/// key, so every run is an evaluation run.
	/// </summary>
	internal sealed class LicenseState {
		private LicenseState() {
		}

		public static bool IsEvaluation() {
			return Security.EvaluationStatus.Equals(Security.Invoke("c", new object[] { LicenseKeyParser.Parse(Security.CurrentKey) }));
		}
	}
}
