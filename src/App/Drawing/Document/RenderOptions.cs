using System.Collections;
using App.Drawing.Document.Layout;

namespace App.Drawing.Document
{
	/// <summary>
	/// How pages are shown: for print or for screen, with or without antialiasing, and which
	/// optional layers are switched off.
	/// </summary>
	internal class RenderOptions
	{
		public bool Antialias = true;
		public bool ForPrinting = false;
		private Hashtable hidden = new Hashtable();

		public bool IsPrinting
		{
			get { return ForPrinting; }
		}

		public bool this[ChoiceItem layer]
		{
			get { return !hidden.ContainsKey(layer); }
			set { if (value) hidden.Remove(layer); else hidden[layer] = layer; }
		}
	}
}
