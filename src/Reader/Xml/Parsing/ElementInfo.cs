using System.Xml;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// Where a message about an FO element points: the element's name and the line and column of
	/// its start tag, shown as "&lt;fo:block&gt; at line 12 pos 5".
	/// </summary>
	internal class ElementInfo
	{
		private string name;
		private int lineNumber;
		private int linePosition;

		private ElementInfo(string name, int lineNumber, int linePosition)
		{
			this.name = name;
			this.lineNumber = lineNumber;
			this.linePosition = linePosition;
		}

		/// <summary>
		/// Null for a null element.
		/// </summary>
		public static ElementInfo Create(IXmlElement element)
		{
			if(element == null)
				return null;
			return Create(element.Name, element as IXmlLineInfo);
		}

		public static ElementInfo Create(QualifiedName name, IXmlLineInfo lineInfo)
		{
			if(lineInfo != null && lineInfo.HasLineInfo())
				return new ElementInfo(name.Name, lineInfo.LineNumber, lineInfo.LinePosition);
			return new ElementInfo(name.Name, -1, -1);
		}

		public int LineNumber
		{
			get { return lineNumber; }
		}

		public override string ToString()
		{
			string text = "<fo:" + name + ">";
			if(lineNumber > 0)
				text += " at line " + lineNumber + " pos " + linePosition;
			return text;
		}
	}
}
