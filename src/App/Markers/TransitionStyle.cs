namespace App.Markers
{
	/// <summary>
	/// A transition dictionary (Trans): how a page is shown when it is turned to.
	/// </summary>
	internal class TransitionStyle : DictionaryWrapper
	{
		public static TransitionStyle Factory(PdfObject obj)
		{
			return new TransitionStyle(obj);
		}

		public TransitionStyle(PdfObject obj) : base(obj)
		{
		}
	}
}
