/*
 * Base for token readers that expose an element name together with a style string, and walk that
 * string as a sequence of name:value declarations. Create always returns an HtmlSourceParser,
 * supplying an empty KeywordTable and, in the three-argument form, an empty Hashtable when none is
 * given. GetElementDefinition looks names up in the elements table and builds a new definition on
 * a miss. FirstAttribute and NextAttribute parse attributeText in place. CurrentName and
 * CurrentValue report either the element or the current declaration, depending on whether that
 * walk is in progress.
 */
namespace Core.Model
{
	using System;
	using System.Collections;
	using App.Core;
	using Reader.Collections;
	using Conversion.Html;
	using Publishing;

	internal abstract class XmlTokenReader
	{
		// Basics
		protected KeywordTable keywords;
		private Hashtable elements;

		protected string unknownAttribute;
		protected bool plainText;
        protected ElementDefinition errorElement;
        private bool readingAttributes;
        private int attributePosition;
		protected CssString attributeText;
        private CssString attributeValue;
        protected ElementDefinition elementName;
        private ElementDefinition attributeName;

		public abstract bool Read();
		public abstract string ReadInnerXml();
		public abstract void Skip();
		public abstract System.Xml.XmlNodeType NodeType
		{
			get;
		}
		public abstract bool IsEmptyElement
		{
			get;
		}

		public abstract bool MoveToFirstAttribute();
		public abstract bool MoveToNextAttribute();

        public static XmlTokenReader Create(System.IO.Stream stream, KeywordTable keywords, Hashtable elements)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if (keywords == null)
			{
                keywords = new KeywordTable();
			}
			if (elements == null)
			{
				elements = new Hashtable();
			}
            return new global::Xml.HtmlReading.HtmlSourceParser(stream, keywords, elements);
		}

        public static XmlTokenReader Create(System.IO.Stream stream, KeywordTable keywords)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			if (keywords == null)
			{
                keywords = new KeywordTable();
			}
            // elements is null here, so GetElementDefinition throws MarkupException until Elements
            // is set.
            return new global::Xml.HtmlReading.HtmlSourceParser(stream, keywords, null);
		}

        protected XmlTokenReader(KeywordTable keywords, Hashtable elements)
		{
			this.elements = elements;
			this.keywords = keywords;
			plainText = false;
		}

		#region Helpers

		public string UnknownAttribute
		{
			get
			{
				return unknownAttribute;
			}
		}

		protected ElementDefinition GetElementDefinition(string name, string namespaceUri, string prefix)
		{
			return GetElementDefinition(keywords[name],
				keywords[namespaceUri],
				prefix);
		}

		protected ElementDefinition GetElementDefinition(Tag name, Tag namespaceUri, string prefix)
		{
			if (ReferenceEquals(elements, null))
			{
				throw new MarkupException("Dictionary of XMLTags is null.");
			}
			// The key is the sum of the two codes, with 0 for no namespace; for example, name code
			// 12 in namespace code 30 looks up 42. A miss returns a new definition that is not
			// stored in the table.
			ElementDefinition elementPair = elements[name.Code + (namespaceUri == null ? 0 : namespaceUri.Code)] as ElementDefinition;
			if (elementPair != null)
			{
				return elementPair;
			}
			return new ElementDefinition(name, namespaceUri, prefix);
		}
		
		public Hashtable Elements
		{
			get
			{
				return (elements);
			}
			set
			{
				elements = value;
			}
		}
		
		public ElementDefinition ErrorElement
		{
			get
			{
				return errorElement;
			}
		}

		public ElementDefinition CurrentName
		{
			get
			{
                // During a NextAttribute walk this is the declaration name; otherwise it is the
                // element's name.
                if (!readingAttributes)
				{
					return elementName;
				}
                return attributeName;
			}
		}

		public CssString CurrentValue
		{
			get
			{
                // Outside a walk this is the whole style text; during one, it is the current
                // declaration's value.
                if (!readingAttributes)
				{
					return attributeText;
				}
                return attributeValue;
			}
		}

        #endregion

        #region Attributes

        private static bool NoAttribute()
        {
            return false;
        }

		public bool FirstAttribute()
		{
            // Clearing the flag makes NextAttribute restart at position 0.
            readingAttributes = false;
			return NextAttribute();
		}

		public bool NextAttribute()
		{
			if (CssString.IsNullOrEmpty(attributeText))
			{
				return NoAttribute();
			}

            attributeValue = null;
            attributeName = null;

            if (!readingAttributes)
			{
				attributePosition = 0;
                readingAttributes = true;
			}
			// At the end of the text the walk ends and both properties show the element again; the
			// other false returns leave the walk flag set.
			if (!attributeText.SkipWhiteSpace(ref attributePosition))
			{
                readingAttributes = false;
				return false;
			}
			int nTagOff = attributeText.GetNameLength(attributePosition);
			if (nTagOff == 0)
			{
				return NoAttribute();
			}
            // Declaration names take the element's namespace and prefix.
            attributeName = GetElementDefinition(attributeText.GetTag(keywords, attributePosition, nTagOff), elementName.NamespaceURI, elementName.Prefix);
			attributePosition += nTagOff;
			if (!attributeText.SkipWhiteSpace(ref attributePosition) || attributeText[attributePosition] != ':')
			{
				return NoAttribute();
			}
			attributePosition++;
			// With ':' at index 5, the value starts at 6. If ';' is at 10, the length is 10 - 6 =
			// 4, so the value covers indices 6 to 9; with no ';' the value runs to the end.
			int end = attributeText.IndexOf(';', attributePosition);
			nTagOff = (end < 0 ? attributeText.Length : end) - attributePosition;
            // The value is not trimmed: for "color: red" it is " red", with the leading space.
            attributeValue = attributeText.Substring(attributePosition, nTagOff);
            // Moves the cursor past the value and the ';' after it. In the example that gives
            // 6 + 4 + 1 = 11, just after the ';'.
            attributePosition += nTagOff + 1;
			return true;
		}
		#endregion
    }
}
