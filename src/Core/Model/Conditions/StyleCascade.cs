using System.Collections;

namespace Core.Model.Conditions
{
	/// <summary>
	/// Puts style rules over a parsed document: the rules of the user agent and of the user (either
	/// may be null), then those given to Reset. The elements' styles take the matching rules from
	/// the parse when first asked for.
	/// </summary>
	internal class StyleCascade
	{
		private RuleList agentRules;
		private RuleList userRules;
		private StyleSheetProvider sheets;
		private RuleList rules = new RuleList();
		private ElementDefinition root;

		public StyleCascade(RuleList agentRules, RuleList userRules, StyleSheetProvider sheets)
		{
			this.agentRules = agentRules;
			this.userRules = userRules;
			this.sheets = sheets;
		}

		public StyleSheetProvider Sheets
		{
			get { return sheets; }
		}

		/// <summary>
		/// The element the rules were given for.
		/// </summary>
		public ElementDefinition Root
		{
			get { return root; }
		}

		/// <summary>
		/// Starts over with these rules, for documents whose outermost element is root.
		/// </summary>
		public void Reset(RuleList rules, ElementDefinition root)
		{
			this.rules = rules;
			this.root = root;
		}

		public void Apply(AttributeParser parser)
		{
			foreach (RuleList list in new RuleList[] { agentRules, userRules, rules })
			{
				if (list != null)
				{
					parser.Rules.Items.AddRange(list.Items);
				}
			}
		}
	}
}
