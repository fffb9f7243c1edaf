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
		/// Loads the default key when no key has been loaded yet, and registers the input loaders
		/// once, so every conversion path that goes through the licence load has them.
		/// </summary>
		public static void VerifyLicense()
		{
			if (Security.CurrentKey == null)
				LoadLicense();
			Conversion.Html.Bootstrap.Initialize();
			App.Contracts.Bootstrap.Initialize();
		}

		public static void LoadLicense()
		{
			Security.Load(Security.DefaultKey);
		}
	}
}
