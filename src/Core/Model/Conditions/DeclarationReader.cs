using System;
using System.Collections;
using App.Core;
using Publishing;
using Reader.Collections;

namespace Core.Model.Conditions
{
	/// <summary>
	/// The token a style declaration is handed to its property handler with: it walks
	/// "name:value" text, with the names looked up in the rule keyword table.
	/// </summary>
	internal class DeclarationReader : XmlTokenReader
	{
		public DeclarationReader(KeywordTable rules) : base(rules, new Hashtable())
		{
			elementName = new ElementDefinition(new Tag(0, "style"), null);
		}

		public void SetText(CssString text)
		{
			attributeText = text;
		}

		public override bool Read()
		{
			return false;
		}

		public override string ReadInnerXml()
		{
			return attributeText == null ? string.Empty : attributeText.ToString();
		}

		public override void Skip()
		{
		}

		public override System.Xml.XmlNodeType NodeType
		{
			get { return System.Xml.XmlNodeType.Attribute; }
		}

		public override bool IsEmptyElement
		{
			get { return true; }
		}

		public override bool MoveToFirstAttribute()
		{
			return FirstAttribute();
		}

		public override bool MoveToNextAttribute()
		{
			return NextAttribute();
		}
	}
}
