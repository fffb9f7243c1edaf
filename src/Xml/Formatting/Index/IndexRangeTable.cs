using System;
using System.Collections;
using Xml.Formatting.Index.Info;

namespace Xml.Formatting.Index
{
	/// <summary>
	/// The index ranges of a document by index key; a key not seen before gets an empty entry.
	/// </summary>
	internal class IndexRangeTable
	{
		private Hashtable keys = new Hashtable();

		public IndexRangeInfo this[string key]
		{
			get
			{
				IndexRangeInfo info = (IndexRangeInfo)keys[key];
				if(info == null)
					keys[key] = info = new IndexRangeInfo();
				return info;
			}
		}
	}
}
