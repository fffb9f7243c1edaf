using System;
using System.Xml;

namespace App.Core {
	/// <summary>
	/// Error describes a problem that spoils the translation. It is logged like a Warning, at a
	/// higher level, and can be thrown.
	/// </summary>
	internal class Error : Exception, LogEntry {
		public const double ErrorLevel = 100.0;

		private object data;
		private double level = ErrorLevel;

		public Error(string message, string source, object data) : base(message) {
			Source = source;
			this.data = data;
		}

		public Error(string message, string source) : this(message, source, (object)null) {
		}

		/// <summary>
		/// The data is the reader's position, as "line l, position p".
		/// </summary>
		public Error(string message, string source, XmlReader reader, IXmlLineInfo lineInfo)
			: this(message, source, (lineInfo != null && lineInfo.HasLineInfo()) ? String.Format("line {0}, position {1}", lineInfo.LineNumber, lineInfo.LinePosition) : null) {
		}

		object LogEntry.Data {
			get { return data; }
		}

		public double Level {
			get { return level; }
			set { level = value; }
		}

		public override string ToString() {
			return data == null ? Message : Message + " " + data;
		}
	}
}
