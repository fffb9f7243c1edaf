using System;
using System.Collections;
using App.Core;

namespace App.Drawing.FontSettings
{
	internal partial class FilterArgs
	{
		/// <summary>
		/// Where fonts come from: the font folders, kept in the "folders" section of the font
		/// options, one property per folder in search order.
		/// </summary>
		internal class FontProviders
		{
			private PseudoFontSettings settings;
			private FontFolders.FolderList folders = new FontFolders.FolderList();

			public FontProviders(PseudoFontSettings settings)
			{
				this.settings = settings;
			}

			public FontFolders.FolderList Folders
			{
				get { return folders; }
			}

			public void LoadDefaults()
			{
				folders.Assign(FontFolders.GetSystemFolders());
			}

			/// <summary>
			/// A missing section keeps the current folders.
			/// </summary>
			public void Load(ConfigNode.ConfigElement fontElement)
			{
				ConfigNode.ConfigElement section = fontElement.GetSection("folders", false);
				if (section == null) return;
				IDictionary entries = section.GetChildrenOfType(ConfigNode.PropertyKind);
				SortedList ordered = new SortedList();
				if (entries != null)
				{
					foreach (ConfigNode.ConfigElement entry in entries.Values)
					{
						int index;
						if (int.TryParse(entry.Name, out index) && entry.Value != null && entry.Value.Length > 0)
							ordered[index] = entry.Value;
					}
				}
				folders.Clear();
				folders.AddRange(ordered.Values);
			}

			public void Save(ConfigNode.ConfigElement fontElement)
			{
				ConfigNode.ConfigElement section = fontElement.GetSection("folders");
				section.Clear();
				for (int i = 0; i < folders.Count; i++)
					section.GetProperty(i.ToString()).Value = (string)folders[i];
			}
		}
	}
}
