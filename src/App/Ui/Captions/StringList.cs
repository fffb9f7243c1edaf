using System.Collections;

namespace App.Ui.Captions
{
	internal class StringList : CollectionBase
	{
		public void Add(string value)
		{
			List.Add(value);
		}

		public void Insert(int index, string value)
		{
			List.Insert(index, value);
		}

		public string this[int index]
		{
			get { return (string)List[index]; }
		}

		/// <summary>
		/// The strings joined by the separator, as a title over several contents shows them.
		/// </summary>
		public string Join(string separator)
		{
			string[] values = new string[Count];
			List.CopyTo(values, 0);
			return string.Join(separator, values);
		}
	}
}
