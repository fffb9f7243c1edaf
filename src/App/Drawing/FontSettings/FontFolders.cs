using System;
using System.Collections;
using System.IO;

namespace App.Drawing.FontSettings
{
	/// <summary>
	/// The folders that are searched for font files.
	/// </summary>
	internal class FontFolders
	{
		/// <summary>
		/// The system's font folders that exist: the Fonts special folder, else the usual font
		/// folders of Unix systems.
		/// </summary>
		public static FolderList GetSystemFolders()
		{
			FolderList folders = new FolderList();
			string[] candidates = { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" };
			foreach (string folder in candidates)
			{
				if (folder != null && folder.Length > 0 && Directory.Exists(folder) && !folders.Contains(folder))
					folders.Add(folder);
			}
			return folders;
		}

		internal class FolderList : ArrayList
		{
			public void Assign(FolderList other)
			{
				Clear();
				if (other != null)
					AddRange(other);
			}
		}
	}
}
