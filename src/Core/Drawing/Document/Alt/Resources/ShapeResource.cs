using System;
using System.Collections;

namespace Core.Drawing.Document.Alt.Resources
{
	/// <summary>
	/// A font the document's text uses, under its resource name, with the characters drawn in it
	/// (the writers size the font's widths and subsets from them).
	/// </summary>
	internal class ShapeResource
	{
		private string name;
		private SortedList characters = new SortedList ();

		public ShapeResource (string name)
		{
			this.name = name;
		}

		public string Name
		{
			get {return name;}
		}

		/// <summary>
		/// Character code to glyph index, in code order.
		/// </summary>
		public SortedList Characters
		{
			get {return characters;}
		}

		public void Use (int character, int glyph)
		{
			characters[character] = glyph;
		}
	}
}
