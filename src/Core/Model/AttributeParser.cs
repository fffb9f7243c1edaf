using System;
using App.Core;
using Core.Model.Conditions;

namespace Core.Model
{
	/// <summary>
	/// One parse of a document: the loader, the recorder that takes its warnings, the root of the
	/// tree and the style rules in document order.
	/// </summary>
	internal class AttributeParser
	{
		private ParserBase owner;
		private Recorder recorder;
		private StyleTarget root;
		private RuleList rules;
		private string baseUri;

		public AttributeParser(ParserBase owner, Recorder recorder)
		{
			this.owner = owner;
			this.recorder = recorder == null ? new Recorder() : recorder;
			rules = new RuleList();
		}

		public ParserBase Owner
		{
			get { return owner; }
		}

		public Recorder Recorder
		{
			get { return recorder; }
		}

		public StyleTarget Root
		{
			get { return root; }
			set { root = value; }
		}

		public RuleList Rules
		{
			get { return rules; }
		}

		/// <summary>
		/// Where linked and imported style sheets are found.
		/// </summary>
		public string BaseUri
		{
			get { return baseUri; }
			set { baseUri = value; }
		}

		public void Warn(string message, object data)
		{
			recorder.Warnings.Add(new Warning(message, "CSS", data));
		}

		/// <summary>
		/// Warns that the value of the token's property is not valid; the property is left unset.
		/// </summary>
		public static void ReportInvalidValue(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			if (parser != null)
			{
				parser.Warn("Invalid value of property '" + token.CurrentName + "':", token.CurrentValue);
			}
		}
	}
}
