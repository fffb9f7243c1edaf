namespace App.Markers
{
	/// <summary>
	/// Base of the typed views over a PDF object. The object keeps its wrapper, so one object has
	/// one view.
	/// </summary>
	internal class PdfWrapper
	{
		protected PdfObject baseObject;

		public PdfWrapper(PdfObject obj)
		{
			baseObject = obj;
			if (obj != null)
				obj.Wrapper = this;
		}

		public PdfObject DefiningObject
		{
			get { return baseObject; }
		}

		public PdfObject BaseObject
		{
			get { return baseObject; }
		}

		public virtual PdfDictionary Dictionary
		{
			get { return baseObject as PdfDictionary; }
		}

		/// <summary>
		/// The wrapped object itself, whatever its type.
		/// </summary>
		public PdfObject Target
		{
			get { return baseObject; }
		}

		public PdfReference Reference
		{
			get { return baseObject == null ? null : baseObject.Reference; }
		}
	}
}
