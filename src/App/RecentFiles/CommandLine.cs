/*
 * Reads command-line arguments into static fields exposed by read-only properties: dash options
 * pick the output format or mark the next plain argument as the stylesheet, and other plain
 * arguments become the document path.
 */
namespace App.RecentFiles {
	internal class CommandLine {
		private static string m_DocumentPath;
		private static string m_StylesheetPath;
		private static string m_OutputFormat;

		public static string DocumentPath {
			get {
				return m_DocumentPath;
			}
		}

		public static string StylesheetPath {
			get {
				return m_StylesheetPath;
			}
		}

		public static string OutputFormat {
			get {
				return m_OutputFormat;
			}
		}

		public static void Parse(string[] p_Args) {
			bool isStylesheetNext = false;
			foreach (string arg in p_Args) {
				if(arg[0] == '-') {
					if(arg == "-s") {
						// For "-s a.xsl doc.xml", a.xsl becomes the stylesheet and doc.xml the
						// document.
						isStylesheetNext = true;
					}
					if(arg == "-svg") {
						m_OutputFormat = "SVG";
					}
					if(arg == "-xhtml") {
						m_OutputFormat = "XHTML";
					}
					if(arg == "-xslfo") {
						m_OutputFormat = "XSL-FO";
					}
				}
				else {
					if(isStylesheetNext) {
						m_StylesheetPath = arg;
					}
					else {
						m_DocumentPath = arg;
					}
					isStylesheetNext = false;
				}
			}
		}
	}
}
