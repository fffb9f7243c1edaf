using System;
using System.Collections;
using App.Core;

namespace App.Drawing.Document.Loaders
{
	/// <summary>
	/// The output formats the program can write. A format is asked for by its name or by one of
	/// its extensions (".pdf" or "pdf"), case-insensitively.
	/// </summary>
	internal sealed class DocumentPipeline
	{
		private static ArrayList factories = new ArrayList();
		private static Hashtable byKey = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private static string filter = "";

		private DocumentPipeline()
		{
		}

		public static void Register(ISourceFactory factory)
		{
			factories.Add(factory);
		}

		public static ICollection Factories
		{
			get { return factories; }
		}

		/// <summary>
		/// A save-dialog filter with one entry per format, such as
		/// "PDF - Portable Document Format (*.pdf)|*.pdf".
		/// </summary>
		public static string Filter
		{
			get { return filter; }
		}

		/// <summary>
		/// Rebuilds the lookup table and the filter from the registered formats. A later format
		/// does not take a name or extension from an earlier one.
		/// </summary>
		public static void ReloadFilters()
		{
			byKey.Clear();
			ArrayList parts = new ArrayList();
			foreach (ISourceFactory factory in factories)
			{
				if (!byKey.ContainsKey(factory.Name))
					byKey[factory.Name] = factory;
				string[] patterns = new string[factory.Extensions.Length];
				for (int i = 0; i < patterns.Length; i++)
				{
					string extension = factory.Extensions[i];
					if (!byKey.ContainsKey(extension))
						byKey[extension] = factory;
					if (!byKey.ContainsKey(extension.TrimStart('.')))
						byKey[extension.TrimStart('.')] = factory;
					patterns[i] = "*" + extension;
				}
				parts.Add(factory.Name + " (" + string.Join(";", patterns) + ")|" + string.Join(";", patterns));
			}
			filter = string.Join("|", (string[])parts.ToArray(typeof(string)));
		}

		/// <summary>
		/// Returns null for a format no registered factory writes.
		/// </summary>
		public static DocumentModel Create(string format, Recorder recorder, ConfigNode config)
		{
			if (byKey.Count == 0)
				ReloadFilters();
			ISourceFactory factory = byKey[format] as ISourceFactory;
			return factory == null ? null : factory.Create(recorder, config);
		}
	}
}
