namespace App.Rendering
{
	/// <summary>
	/// An import element: the ids of the SVG document at Source become known in this one.
	/// </summary>
	internal class SvgImportElement : SvgNamedElement
	{
		public override int Type
		{
			get { return 26; }
		}

		public string Source
		{
			get { return GetAttribute("href"); }
		}
	}
}
