/*
 * Holds one log entry: a message, a source name, an arbitrary data object, an optional help link
 * and a level that defaults to 1.0. ReportLog.Add compares the level with the Recorder's
 * MaxRelevance and uses the message and the data's text as grouping keys, so equal warnings on one
 * step count once.
 */
using System;

namespace App.Core {
	/// <summary>
	/// Warning describes a recoverable problem with the translation.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A Warning contains a Message, Source, Data, Level and an optional HelpLink.
	/// </para>
	/// </remarks>
	internal class Warning : LogEntry {

		protected String MessageText;

		protected object DataValue;

		protected String HelpLinkText;

		protected double LevelValue;

		protected String SourceName;

		/// <summary>
		/// Parameters map by position, not by name: language is stored as Source and source as
		/// Data.
		/// </summary>
		public Warning(string message, string language, object source, string helpLink, double relevance) {
			SourceName = language;
			MessageText = message;
			DataValue = source;
			HelpLinkText = helpLink;
			LevelValue = relevance;
		}

		public Warning(string message, string language, object source, string helpLink) : this(message, language, source, helpLink, 1.0) {}
		
		public Warning(string message, string language, object source) : this(message, language, source, null, 1.0) {}

		public Warning(string message, string language) : this(message, language, null, null, 1.0) {} 

		/// <summary>
		/// Empty message and no data, so such warnings group under empty keys.
		/// </summary>
		public Warning() : this("", null, null, null, 1.0) {}

		/// <summary>
		/// Builds "message data ( see link )", leaving out null parts; this text becomes the
		/// message of the Exception thrown for an over-level entry.
		/// </summary>
		public override string ToString() {
			String s = Message;
			if (Data != null) {
				s = s + " " + Data.ToString();
			}
			if (HelpLink != null) {
				s = s + " ( see " + HelpLink + " )";
			}
			return s;
		}

		public String Message {
			set {
				MessageText = value;
			}
			get {
				return MessageText;
			}
		}
		
		public object Data {
			set {
				DataValue = value;
			}
			get {
				return DataValue;
			}
		}

		public virtual String HelpLink {
			set {
				HelpLinkText = value;
			}
			get {
				return HelpLinkText;
			}
		}

		public virtual double Level {
			set {
				LevelValue = value;
			}
			get {
				return LevelValue;
			}
		}

		public String Source {
			set {
				SourceName = value;
			}
			get {
				return SourceName;
			}
		}

	}
}
