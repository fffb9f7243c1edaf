using System.Collections;

namespace App.Model
{
	/// <summary>
	/// Glyph names by position: the post-table names of a font's glyphs, or the names of an
	/// encoding's 256 codes. A position never set is ".notdef".
	/// </summary>
	class GlyphNameList
	{
		private ArrayList names = new ArrayList();

		public int Count
		{
			get { return names.Count; }
		}

		public void Clear()
		{
			names.Clear();
		}

		public void Add( string name )
		{
			names.Add( name );
		}

		public void Set( int index, string name )
		{
			while ( names.Count <= index )
				names.Add( null );
			names[index] = name;
		}

		public string GetName( int index )
		{
			string name = index >= 0 && index < names.Count ? (string)names[index] : null;
			return name == null ? ".notdef" : name;
		}
	}
}
