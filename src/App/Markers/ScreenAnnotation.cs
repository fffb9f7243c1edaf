namespace App.Markers
{
	/// <summary>
	/// A screen annotation: the page area where media is played.
	/// </summary>
	internal class ScreenAnnotation : Annotation
	{
		public ScreenAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
	}
}
