/*
 * Holds an ordered list of values in an ArrayList that Items exposes directly, so changes made
 * through Items show in Count, the indexer and ToString.
 */
using System;
using System.Collections;
using System.Text;

namespace Core.Model
{
	/// <summary>
	/// A property value made of several values, such as a font family list.
	/// </summary>
	internal class ValueList : CssValue
	{
		protected ArrayList itemList;

		public ValueList()
		{
			itemList = new ArrayList();
		}

		public ValueList(ICollection values)
		{
			itemList = new ArrayList(values);
		}

		public ValueList(CssValue[] values) : this((ICollection)values)
		{
		}

		public void Add(CssValue value)
		{
			itemList.Add(value);
		}

		public int Count
		{
			get { return itemList.Count; }
		}

		/// <summary>
		/// Gives null for an item that is not a CssValue.
		/// </summary>
		public CssValue this[int index]
		{
			get { return itemList[index] as CssValue; }
		}

		public ArrayList Items
		{
			get { return itemList; }
		}

		public virtual int Type
		{
			get { return ValueTypes.List; }
		}

		/// <summary>
		/// Joins the items with commas and no spaces: items a and b give "a,b".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (object item in itemList)
			{
				if (sb.Length != 0)
				{
					sb.Append(',');
				}
				sb.Append(item);
			}
			return sb.ToString();
		}
	}
}
