using System;
using System.Xml;

namespace Core.Model.Conditions
{
	/// <summary>
	/// One selector of a style rule with the declarations of the rule. The selectors of a group
	/// ("h1, h2 { ... }") each get a rule, all sharing one declaration block.
	/// </summary>
	internal class SelectorRule : StyleTarget
	{
		private KeySelector selector;
		private AttributeCollection2 attributes;
		private AttributeParser parser;

		public SelectorRule(KeySelector selector, AttributeCollection2 attributes, AttributeParser parser)
		{
			this.selector = selector;
			this.attributes = attributes;
			this.parser = parser;
		}

		public KeySelector Selector
		{
			get { return selector; }
		}

		public AttributeCollection2 Attributes
		{
			get { return attributes; }
		}

		public AttributeParser Parser
		{
			get { return parser; }
		}

		public ElementDefinition Name
		{
			get { return null; }
		}

		public ComputedStyle ComputedStyle
		{
			get { return null; }
		}

		public StyleTarget Parent
		{
			get { return null; }
		}

		public ConditionalStyle Style
		{
			get { return null; }
		}

		public void WriteTo(XmlWriter writer)
		{
			writer.WriteComment(" " + selector.String + " ");
		}
	}
}
