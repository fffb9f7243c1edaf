using System;
using System.IO;
using System.Xml;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Surfaces;

namespace App.Drawing.FontSettings
{
	/// <summary>
	/// One font that text can be set in: a standard PDF font or a font file found in the font
	/// folders. Entries made from files are kept in the font cache.
	/// </summary>
	internal abstract class FilterArgs
	{
		private PseudoFontSettings settings;
		private bool cached;

		public FilterArgs(PseudoFontSettings settings, bool cached)
		{
			this.settings = settings;
			this.cached = cached;
		}

		public PseudoFontSettings Settings
		{
			get { return settings; }
		}

		public bool IsCached
		{
			get { return cached; }
		}

		public virtual bool IsEmbedded
		{
			get { return true; }
		}

		public virtual int CompareTo(FilterArgs info)
		{
			return string.CompareOrdinal(Path, info.Path);
		}

		public virtual int FormatVersion
		{
			get { return 0; }
		}

		public abstract string Path { get; }

		/// <summary>
		/// The family name, or the PostScript name for the standard fonts.
		/// </summary>
		public abstract string FontFamily { get; }

		public virtual float CapHeight
		{
			get { return 0f; }
		}

		public virtual IDictionary Properties
		{
			get { return null; }
		}

		/// <summary>
		/// The weight, 100 to 900.
		/// </summary>
		public abstract ushort Flags { get; }

		public abstract System.Drawing.FontStyle Style { get; }

		public abstract IFontFace GetFontFile(bool vertical);

		/// <summary>
		/// The face to set text in; subset asks for only the glyphs used to be embedded.
		/// </summary>
		public IFontFace CreateFace(bool subset)
		{
			IFontFace face = GetFontFile(false);
			if (face != null && IsEmbedded)
				face.IsSubset = subset;
			return face;
		}

		/// <summary>
		/// Lets go of a loaded font file.
		/// </summary>
		public virtual void Release()
		{
		}

		public void Dispose()
		{
			Release();
		}

		/// <summary>
		/// The fonts known to a document, by path: the fourteen standard fonts and the TrueType
		/// files of the font folders.
		/// </summary>
		internal class LayerCollection : Hashtable
		{
			protected PseudoFontSettings settings;
			private FontFolders.FolderList folders = new FontFolders.FolderList();
			private string cachePath;
			private bool scanned, standard;

			public LayerCollection(PseudoFontSettings settings)
			{
				this.settings = settings;
			}

			public FontFolders.FolderList Folders
			{
				get { return folders; }
			}

			public FilterArgs this[string path]
			{
				get
				{
					Scan();
					return base[path] as FilterArgs;
				}
			}

			public override ICollection Values
			{
				get
				{
					Scan();
					return base.Values;
				}
			}

			/// <summary>
			/// The standard fonts and the system's font folder.
			/// </summary>
			public void LoadDefaults()
			{
				standard = true;
				scanned = false;
				folders.Clear();
				folders.Add(FontFolders.SystemFolder);
			}

			/// <summary>
			/// A document lets go of the fonts when it is disposed; the next lookup finds them
			/// again.
			/// </summary>
			public override void Clear()
			{
				base.Clear();
				scanned = false;
			}

			/// <summary>
			/// The folders are kept as one ';'-separated "folders" value of the "fonts" section.
			/// </summary>
			public void Load(ConfigNode.ConfigElement element)
			{
				ConfigNode.ConfigElement fonts = element.GetSection("fonts", false);
				if (fonts != null && fonts["folders"].Length > 0)
				{
					folders.Clear();
					folders.AddRange(fonts["folders"].Split(';'));
					scanned = false;
				}
			}

			public void Save(ConfigNode.ConfigElement element)
			{
				element.GetSection("fonts").GetAttribute("folders").Value = folders.ToString();
			}

			/// <summary>
			/// Reads the fonts found by an earlier scan from an XML cache file, so their files
			/// need not be read again; fonts missing from it are added to it on the next scan.
			/// </summary>
			public void LoadCache(string path)
			{
				cachePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
				scanned = false;
			}

			/// <summary>
			/// Registers the TrueType files of the folders once.
			/// </summary>
			private void Scan()
			{
				if (scanned)
					return;
				scanned = true;
				for (int i = 0; standard && i < 14; i++)
				{
					Type1FontInfo info = new Type1FontInfo((GlyphCategory)i, settings);
					base[info.Path] = info;
				}
				Hashtable cache = new Hashtable();
				try
				{
					if (cachePath != null && File.Exists(cachePath))
					{
						XmlDocument document = new XmlDocument();
						document.Load(cachePath);
						foreach (XmlElement font in document.DocumentElement.ChildNodes)
							cache[font.GetAttribute("path")] = new TrueTypeFontInfo(font.GetAttribute("path"), font.GetAttribute("family"), font.GetAttribute("name"), ushort.Parse(font.GetAttribute("weight")), font.GetAttribute("italic") == "true", settings);
					}
				}
				catch (Exception)
				{
					cache.Clear();
				}
				bool changed = false;
				foreach (string file in folders.GetFontFiles())
				{
					FilterArgs info = cache[file] as FilterArgs;
					if (info == null)
					{
						try
						{
							info = new TrueTypeFontInfo(file, settings);
						}
						catch (Exception)
						{
							continue;
						}
						changed = true;
					}
					base[file] = info;
				}
				if (changed && cachePath != null)
					SaveCache();
			}

			private void SaveCache()
			{
				try
				{
					XmlDocument document = new XmlDocument();
					document.AppendChild(document.CreateElement("fonts"));
					foreach (FilterArgs info in base.Values)
					{
						TrueTypeFontInfo file = info as TrueTypeFontInfo;
						if (file == null || !file.IsCached)
							continue;
						XmlElement font = document.CreateElement("font");
						font.SetAttribute("path", file.Path);
						font.SetAttribute("family", file.FontFamily);
						font.SetAttribute("name", file.PostScriptName);
						font.SetAttribute("weight", file.Flags.ToString());
						font.SetAttribute("italic", file.Style == System.Drawing.FontStyle.Italic ? "true" : "false");
						document.DocumentElement.AppendChild(font);
					}
					document.Save(cachePath);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}

		/// <summary>
		/// The font list of the font settings.
		/// </summary>
		internal class FontProviders : LayerCollection
		{
			public FontProviders(PseudoFontSettings settings) : base(settings)
			{
			}
		}
	}
}
