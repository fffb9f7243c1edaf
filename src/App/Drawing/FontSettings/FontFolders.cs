using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;

namespace App.Drawing.FontSettings
{
	/// <summary>
	/// The folders searched for font files.
	/// </summary>
	internal class FontFolders
	{
		/// <summary>
		/// The system's font folder where there is one, otherwise the shared font folder of
		/// Unix systems.
		/// </summary>
		public static string SystemFolder
		{
			get
			{
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
				return folder != null && folder.Length > 0 && Directory.Exists(folder) ? folder : "/usr/share/fonts";
			}
		}

		internal class FolderList : StringCollection
		{
			public void Assign(FolderList source)
			{
				Clear();
				foreach (string folder in source)
					Add(folder);
			}

			/// <summary>
			/// The TrueType and OpenType files of every folder, subfolders included. Missing folders are
			/// skipped.
			/// </summary>
			public ArrayList GetFontFiles()
			{
				ArrayList files = new ArrayList();
				foreach (string folder in this)
				{
					if (!Directory.Exists(folder))
						continue;
					foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories))
					{
						if (file.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".otf", StringComparison.OrdinalIgnoreCase))
							files.Add(file);
					}
				}
				return files;
			}

			public override string ToString()
			{
				string[] folders = new string[Count];
				CopyTo(folders, 0);
				return string.Join(";", folders);
			}
		}
	}
}
