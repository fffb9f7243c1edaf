using System;
using System.Net;
using System.Xml;

namespace App.Core {
	/// <summary>
	/// An XmlResolver that never fails and never goes on the network: local files (included
	/// stylesheets, DTDs beside the document) are read, and anything else, or a file that
	/// cannot be read, reads as empty.
	/// </summary>
	internal class SilentXmlResolver : XmlUrlResolver {
		public override ICredentials Credentials {
			set { }
		}

		public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn) {
			if (absoluteUri != null && absoluteUri.IsFile) {
				try {
					return base.GetEntity(absoluteUri, role, ofObjectToReturn);
				} catch (Exception) {
				}
			}
			return new System.IO.MemoryStream(new byte[0]);
		}
	}
}
