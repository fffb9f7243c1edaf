using System;
using System.Xml;

namespace Core.Xml
{
	/// <summary>
	/// Describes where in the XML source a message was raised.
	/// </summary>
	internal class ErrorContext
	{
		protected string Description;

		private string elementName;
		private int lineNumber;
		private int linePosition;
		private string attributeName;
		private string extraInfo;

		

		private ErrorContext()
		{
		}


		public static ErrorContext Create( XmlLoader loader )
		{
			if( loader != null && loader.XmlReader != null )
			{
				if( loader.XmlReader is XmlTextReader )
				{
					return new ErrorContext( (XmlTextReader) loader.XmlReader, loader.XmlReader.Name ); 
				}
				// For a validating wrapper, line and position come from its inner text reader,
				// while the name is still read from the wrapper.
				if( loader.XmlReader is XmlValidatingReader && ((XmlValidatingReader) loader.XmlReader).Reader is XmlTextReader )
				{
					return new ErrorContext( (XmlTextReader) ((XmlValidatingReader) loader.XmlReader).Reader, loader.XmlReader.Name ); 
				}
			}
			// When no XmlTextReader can be reached, line and position become -1 and both names
			// stay null, so the description is empty.
			ErrorContext context = new ErrorContext();
			context.lineNumber = -1;
			context.linePosition = -1;
			context.BuildDescription();
			return context;
		}


		public static ErrorContext Create( XmlLoader loader, string value )
		{
			ErrorContext context = Create( loader );
			if( context != null )
			{
				context.extraInfo = value;
				context.BuildDescription();
			}
			return context;
		}
		
	
		/// <summary>
		/// Only the attribute case fills attributeName; line and position are whatever the reader
		/// reports for its current node.
		/// </summary>
		public ErrorContext( System.Xml.XmlTextReader reader, string nodeName )
		{
			if( reader.NodeType == System.Xml.XmlNodeType.Attribute )
			{
				elementName = reader.Name;
				lineNumber = reader.LineNumber;
				linePosition = reader.LinePosition;
				attributeName = reader.Name; 
			}
			else
			{
				elementName = reader.Name;
				lineNumber = reader.LineNumber;
				linePosition = reader.LinePosition;
				attributeName = null;
			}
            BuildDescription();
		}


		/// <summary>
		/// Builds the Description that looks like
		/// "[attr a ][in ]&lt;name&gt; at line l pos p [(value)]";
		/// parts that are not known are skipped.
		/// </summary>
		protected virtual void BuildDescription()
		{
			Description = "";

			if( attributeName != null )
				Description += "attr "+attributeName+" ";

			if( elementName != null )
			{
				if( Description.Length > 0 )
					Description += "in <"+elementName+"> ";
				else
					Description += "<"+elementName+"> ";
			}

			if( lineNumber != -1 )
			{
				if( Description.Length > 0 )
					Description += "at line "+lineNumber+" ";
				else
					Description += "line "+lineNumber+" ";
			}

			// Position is written only after some other part, so with no names, line -1 and
			// position 7 the text stays empty.
			if( linePosition != -1 && Description.Length > 0 )
				Description += "pos "+linePosition+" ";

            if (extraInfo != null)
                Description += "(" + extraInfo + ")";
		}


		public override string ToString()
		{
			return Description;
		}
	}
}
