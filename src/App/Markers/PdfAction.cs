namespace App.Markers
{
	/// <summary>
	/// Base of the action views; Factory makes the view that matches /S.
	/// </summary>
	internal abstract class PdfAction : PdfWrapper
	{
		protected PdfAction(PdfObject obj) : base(obj)
		{
		}

		public static PdfAction Factory(PdfObject obj)
		{
			PdfDictionary dictionary = obj as PdfDictionary;
			PdfName type = dictionary == null ? null : dictionary["S"] as PdfName;
			if (type != null && type.Value == RenditionAction.Type)
				return new RenditionAction(obj);
			return null;
		}
	}
}
