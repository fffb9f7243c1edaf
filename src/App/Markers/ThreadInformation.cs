namespace App.Markers
{
	/// <summary>
	/// The information dictionary of an article thread (/I: Title, Author, Subject, Keywords).
	/// </summary>
	internal class ThreadInformation : DictionaryWrapper
	{
		public ThreadInformation(PdfDictionary dictionary) : base(dictionary)
		{
		}
	}
}
