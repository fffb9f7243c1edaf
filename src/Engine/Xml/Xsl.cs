using System;
using System.IO;
using System.Security.Policy;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Engine.Xml
{
	/// <summary>
	/// Runs an XSLT stylesheet over a document.
	/// </summary>
	internal sealed class Xsl
	{
		private Xsl()
		{
		}

		/// <summary>
		/// Returns the result as a stream positioned at its start. The resolver serves the
		/// stylesheet's imports and document() calls.
		/// </summary>
		public static Stream Transform(XmlReader document, XmlReader stylesheet, XmlResolver resolver, XmlSpace space, Evidence evidence)
		{
			XslTransform transform = new XslTransform();
			transform.Load(stylesheet, resolver, evidence);
			MemoryStream result = new MemoryStream();
			transform.Transform(new XPathDocument(document, space), null, result, resolver);
			result.Position = 0;
			return result;
		}
	}
}
