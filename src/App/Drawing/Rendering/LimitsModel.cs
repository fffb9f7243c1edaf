using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// munder, mover and munderover: a base with scripts under and over it (a missing one is an
	/// empty row). A script that is no accent is set one script level deeper; an operator given
	/// as script is an accent unless the attribute says otherwise.
	/// </summary>
	internal class LimitsModel : ElementBase
	{
		private BooleanAttribute accentUnder;
		private ElementBase underscript;
		private ElementBase overscript;

		public LimitsModel(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
			ElementBase baseElement = GetPart(0);
			switch(Name)
			{
				case "munder":
					underscript = GetPart(1);
					overscript = new MathRow(parser);
					break;
				case "mover":
					underscript = new MathRow(parser);
					overscript = GetPart(1);
					break;
				default:
					underscript = GetPart(1);
					overscript = GetPart(2);
					break;
			}
			Nodes.Clear();
			Nodes.Add(baseElement);
			Nodes.Add(underscript);
			Nodes.Add(overscript);
		}

		protected override void ReadAttribute(string name, string value)
		{
			switch(name)
			{
				case "accent":
					accent = new BooleanAttribute(Parser, value);
					break;
				case "accentunder":
					accentUnder = new BooleanAttribute(Parser, value);
					break;
			}
		}

		public override void Inherit(MathAttributeSet parent)
		{
			SetAsScript(underscript, !AccentUnder.Value);
			SetAsScript(overscript, !Accent.Value);
			base.Inherit(parent);
		}

		public ElementBase Base
		{
			get { return GetPart(0); }
		}

		public ElementBase Underscript
		{
			get { return underscript; }
		}

		public ElementBase Overscript
		{
			get { return overscript; }
		}

		public new BooleanAttribute Accent
		{
			get
			{
				if(accent == null)
					accent = new BooleanAttribute(Parser, IsAccent(overscript) ? "true" : "false");
				return accent;
			}
		}

		public BooleanAttribute AccentUnder
		{
			get
			{
				if(accentUnder == null)
					accentUnder = new BooleanAttribute(Parser, IsAccent(underscript) ? "true" : "false");
				return accentUnder;
			}
		}

		/// <summary>
		/// An operator script of one stretchy character (a bar, brace or arrow) or one with its
		/// accent attribute set.
		/// </summary>
		private static bool IsAccent(ElementBase script)
		{
			OperatorElement op = script as OperatorElement;
			if(op == null)
				return false;
			if(op.HasAccent)
				return op.Accent.Value;
			return op.Text.Length == 1 && op.IsStretchy.Value;
		}
	}
}
