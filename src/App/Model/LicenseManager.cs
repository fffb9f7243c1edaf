using System;
using App.Core;

namespace App.Model
{
	/// <summary>
	/// Makes sure a run has a licence key loaded before any options are built.
	/// </summary>
	internal sealed class LicenseManager
	{
		private LicenseManager()
		{
		}

		/// <summary>
		/// Loads the default key when no key has been loaded yet.
		/// </summary>
		public static void VerifyLicense()
		{
			if (Security.CurrentKey == null)
				LoadLicense();
		}

		public static void LoadLicense()
		{
			Security.Load(Security.DefaultKey);
		}
	}
}
