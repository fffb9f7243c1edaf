namespace Xml.HtmlReading
{
	using System.Xml;
	using Core.Model;

	internal class HtmlDocumentLoader : ParserBase
	{
		public HtmlDocumentLoader() : base(ParserBase.ParserKind.Html, null)
		{
		}

		public void Load()
		{
			// Builds the shared schema from this loader's keyword table; only the first loader's
			// call has any effect.
			HtmlSchema.Initialize(this.Keywords);
		}
	}
}
