namespace App.Markers
{
	/// <summary>
	/// The pop-up window that shows the text of a markup annotation.
	/// </summary>
	internal class PopupAnnotation : Annotation
	{
		public PopupAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
	}
}
