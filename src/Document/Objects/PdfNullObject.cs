using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// The one PDF null. It has no parent, so it can stand in any container.
	/// </summary>
	internal sealed class PdfNullObject : PdfValue, PdfNull
	{
		public static readonly PdfNullObject Instance = new PdfNullObject();

		private PdfNullObject()
		{
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Null; }
		}

		public override object Clone()
		{
			return this;
		}
	}
}
