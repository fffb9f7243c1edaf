using System;

namespace App.Controls.Configuration {
	/// <summary>
	/// A document of a batch group, or of the recent list: its header, template and output.
	/// Two are the same document when all three match.
	/// </summary>
	[Serializable]
	internal class Document2 {
		protected string m_Header;
		protected string m_Template;
		protected string m_Output;

		public Document2(string header, string template, string output) {
			m_Header = header;
			m_Template = template;
			m_Output = output;
		}

		public override bool Equals(object obj) {
			Document2 other = obj as Document2;
			return other != null && m_Header == other.m_Header && m_Template == other.m_Template && m_Output == other.m_Output;
		}

		public override int GetHashCode() {
			return (m_Header + "\n" + m_Template + "\n" + m_Output).GetHashCode();
		}
	}
}
