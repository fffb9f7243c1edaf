using System;

namespace App.Contracts
{
	/// <summary>
	/// One-time set-up of the WordML module: registers its input loaders with the loader
	/// registry. Later calls do nothing, so every WordML open may call it.
	/// </summary>
	internal class Bootstrap
	{
		private static bool initialized;

		public static void Initialize()
		{
			if (initialized)
				return;
			initialized = true;
			foreach (string letter in new string[] { "d", "i", "k" })
				nFFFF.Invoke(letter);
		}
	}
}
