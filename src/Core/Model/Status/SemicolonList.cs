/*
 * Copies a collection into its item list and writes the items back as text joined by ';'.
 */
using System.Collections.Generic;
using System.Text;
using System.Collections;

using App.Core;

namespace Core.Model.Status
{
	#region SemicolonList
	internal class SemicolonList:ValueList
	{
		#region constructors
		public SemicolonList(ICollection items)
		{
			this.itemList = new ArrayList(items);
		}
		#endregion


		#region object override

		public override string ToString() 
		{
			StringBuilder sb = new StringBuilder();
			// i is declared outside the loop so it ends on the last item, which gets no trailing
			// ';'. For items a, b, c the result is "a;b;c".
			int i=0;
			for(;i<Items.Count-1;i++)
			{
				sb.Append(Items[i].ToString());
				sb.Append(';');
			}
			sb.Append(Items[i].ToString());
			return sb.ToString();
		}
		#endregion
	}
	#endregion 
}
