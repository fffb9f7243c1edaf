/*
 * Presents a dictionary's array entry of field objects as a list of Field wrappers. The base
 * collection holds the raw items, and CreateElement wraps each one through Resources.Get.
 */
namespace App.Markers
{
	/// Contains a collection of Field Objects 
	internal class FieldList : PdfObjectCollection
	{
		public FieldList(PdfDictionary dictionary, string key) : base(dictionary, key, false) {}

		#region Element factory
		internal override object CreateElement(PdfObject item) 
		{
			return Resources.Get(item, typeof(Field)) as Field;
		}

		#endregion Element factory

		#region Indexer
	
		public Field this[int index] 
		{
			get 
			{				
				return this.GetElement(index) as Field;
			}
			set 
			{
				this.SetElement(index, value, value.Dictionary);
			}
		}
		#endregion Indexer

		public void Add(Field value) 
		{
			// Appends by writing at index Count, one past the last element, through the indexer's
			// setter.
			this[this.Count] = value;
		}

		/// Remove the Field
		public void Remove(Field value)
		{
			this.RemoveElement(value);
		}
		/// Remove the Field by Index
		public void RemoveAt(int index)
		{
			RemoveElementAt(index);
		}

	}
}
