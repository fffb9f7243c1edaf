using System.Collections;

namespace App.Markers
{
	/// <summary>
	/// A name tree stored under key of a parent dictionary: /Names holds the sorted name/value
	/// pairs, /Kids the subtrees. Reading walks the kids; new entries go into the root's /Names.
	/// The tree's root is made on the first write when the parent has none.
	/// </summary>
	internal class NameTree : IEnumerable
	{
		private PdfDictionary parent;
		private string key;
		private int limit;

		/// <summary>
		/// limit is the number of levels read below the root; -1 reads without limit.
		/// </summary>
		public NameTree(PdfDictionary parent, string key, int limit)
		{
			this.parent = parent;
			this.key = key;
			this.limit = limit < 0 ? int.MaxValue : limit;
		}

		public PdfDictionary Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public PdfDictionary Dictionary
		{
			get { return parent == null ? null : parent[key] as PdfDictionary; }
		}

		public PdfItem this[string name]
		{
			get { return Find(Dictionary, name, limit); }
			set
			{
				PdfDictionary root = Dictionary;
				if (root == null)
					parent[key] = root = PdfFactory.CreateDictionary();
				PdfArray names = root["Names"] as PdfArray;
				if (names == null)
					root["Names"] = names = PdfFactory.CreateArray();
				int i = 0;
				while (i < names.Count && string.CompareOrdinal(((PdfString)names[i]).Value, name) < 0)
					i += 2;
				if (i < names.Count && ((PdfString)names[i]).Value == name)
					names[i + 1] = value;
				else
				{
					names.Insert(i, PdfFactory.CreateString(name));
					names.Insert(i + 1, value);
				}
			}
		}

		private static PdfItem Find(PdfDictionary node, string name, int depth)
		{
			if (node == null)
				return null;
			PdfArray names = node["Names"] as PdfArray;
			if (names != null)
				for (int i = 0; i + 1 < names.Count; i += 2)
					if (((PdfString)names[i]).Value == name)
						return names[i + 1, false];
			PdfArray kids = node["Kids"] as PdfArray;
			if (kids != null && depth > 0)
				foreach (PdfItem kid in kids)
				{
					PdfItem found = Find(kid.Value as PdfDictionary, name, depth - 1);
					if (found != null)
						return found;
				}
			return null;
		}

		private static void Collect(PdfDictionary node, ArrayList entries, int depth)
		{
			if (node == null)
				return;
			PdfArray names = node["Names"] as PdfArray;
			if (names != null)
				for (int i = 0; i + 1 < names.Count; i += 2)
					entries.Add(new DictionaryEntry(((PdfString)names[i]).Value, names[i + 1, false]));
			PdfArray kids = node["Kids"] as PdfArray;
			if (kids != null && depth > 0)
				foreach (PdfItem kid in kids)
					Collect(kid.Value as PdfDictionary, entries, depth - 1);
		}

		/// <summary>
		/// Gives name/value DictionaryEntry pairs in tree order.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList entries = new ArrayList();
			Collect(Dictionary, entries, limit);
			return entries.GetEnumerator();
		}
	}
}
