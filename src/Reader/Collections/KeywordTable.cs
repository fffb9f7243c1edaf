using System;
using System.Collections;
using System.Text;
using Publishing;

namespace Reader.Collections
{
	/// <summary>
	/// Keywords by name, each with its numeric code; names match without regard to case. A name
	/// asked for through the indexer and not held yet gets the next free code.
	/// </summary>
	internal class KeywordTable
	{
		private Hashtable names;
		private int nextCode = 1;

		public KeywordTable() : this(16)
		{
		}

		public KeywordTable(int capacity)
		{
			names = new Hashtable(capacity, StringComparer.OrdinalIgnoreCase);
		}

		public void Add(string name, int code)
		{
			names[name] = new Tag(code, name);
			if (code >= nextCode)
			{
				nextCode = code + 1;
			}
		}

		public Tag GetOrAdd(string name, int code)
		{
			Tag tag = names[name] as Tag;
			if (tag == null)
			{
				Add(name, code);
				tag = (Tag)names[name];
			}
			return tag;
		}

		public Tag this[string name]
		{
			get
			{
				if (name == null)
				{
					return null;
				}
				return GetOrAdd(name, nextCode);
			}
		}

		public Tag Lookup(string name)
		{
			Tag tag = names[name] as Tag;
			return tag == null ? new Tag(0, name) : tag;
		}

		public Tag Lookup(StringBuilder name, int start, int length)
		{
			return Lookup(name.ToString(start, length));
		}
	}
}
