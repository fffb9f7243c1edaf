using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// The operator token mo. What the attributes leave open comes from a short operator
	/// dictionary: fences, bars and arrows stretch; large operators and limit words take their
	/// limits beside them when not in display style; relations and binary operators get space
	/// around them when they stand between two operands.
	/// </summary>
	internal class OperatorElement : MathTokenElement
	{
		public enum OperatorForm
		{
			Prefix,
			Infix,
			Postfix
		}

		private const string Fences = "()[]{}|\u2016\u2308\u2309\u230a\u230b\u2329\u232a\u27e8\u27e9";
		private const string Stretchers = "\u00af_\u0332\u203e^~\u2190\u2192\u2194\u21d0\u21d2\u21d4\u23de\u23df\u2212\u2015";
		private const string LargeOperators = "\u2211\u220f\u2210\u22c0\u22c1\u22c2\u22c3\u2a00\u2a01\u2a02\u2a04\u2a06";
		private const string Relations = "=<>\u2260\u2264\u2265\u2248\u2261\u223c\u2243\u2245\u221d\u2282\u2283\u2286\u2287\u2208\u2209\u220b\u2192\u2190\u2194\u21d2\u21d0\u21d4\u27f6\u2223\u226a\u226b";
		private const string Binary = "+-\u2212\u00b1\u2213\u00d7\u00f7\u22c5\u2217\u2218\u2219\u222a\u2229\u2227\u2228\u2295\u2297/*";

		private BooleanAttribute movableLimits;
		private BooleanAttribute largeOperator;
		private SpaceAttr spaceRspace;
		private OperatorForm form = OperatorForm.Infix;

		public OperatorElement(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
			// Fences, bars and arrows stretch unless stretchy says otherwise.
			if(isStretchy == null && (IsOneOf(Fences) || IsOneOf(Stretchers)))
				isStretchy = new BooleanAttribute(Parser, "true");
			if(fence == null && IsOneOf(Fences))
				fence = new BooleanAttribute(Parser, "true");
		}

		/// <summary>
		/// An operator made by the parser, such as the fences and separators of mfenced.
		/// </summary>
		public OperatorElement(MathMlParser parser, string text, bool fence) : base(parser)
		{
			Text = text;
			if(fence)
			{
				this.fence = new BooleanAttribute(parser, "true");
				isStretchy = new BooleanAttribute(parser, "true");
			}
		}

		protected override void Init()
		{
			Kind = Operator;
			base.Init();
		}

		protected override void ReadAttributes(MathMlEntityReader reader)
		{
			while(reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "stretchy":
						isStretchy = new BooleanAttribute(Parser, reader.Value);
						break;
					case "movablelimits":
						movableLimits = new BooleanAttribute(Parser, reader.Value);
						break;
					case "largeop":
						largeOperator = new BooleanAttribute(Parser, reader.Value);
						break;
					case "fence":
						fence = new BooleanAttribute(Parser, reader.Value);
						break;
					case "accent":
						accent = new BooleanAttribute(Parser, reader.Value);
						break;
					case "symmetric":
						symmetric = new BooleanAttribute(Parser, reader.Value);
						break;
					case "lspace":
						spaceLspace = new SpaceAttr(Parser, reader.Value, "lspace");
						break;
					case "rspace":
						spaceRspace = new SpaceAttr(Parser, reader.Value, "rspace");
						break;
				}
			}
			reader.MoveToElement();
			base.ReadAttributes(reader);
		}

		protected override void ReadContents(MathMlEntityReader reader)
		{
			ReadTextContent(reader, Name);
		}

		private bool IsOneOf(string set)
		{
			return Text.Length == 1 && set.IndexOf(Text[0]) >= 0;
		}

		public bool HasAccent
		{
			get { return accent != null; }
		}

		public OperatorForm Form
		{
			get { return form; }
			set { form = value; }
		}

		public BooleanAttribute MovableLimits
		{
			get
			{
				if(movableLimits == null)
					movableLimits = new BooleanAttribute(Parser, (IsOneOf(LargeOperators) || Text == "lim" || Text == "max" || Text == "min" || Text == "sup" || Text == "inf") ? "true" : "false");
				return movableLimits;
			}
		}

		/// <summary>
		/// Large operators are set bigger in display style.
		/// </summary>
		public BooleanAttribute LargeOperator
		{
			get
			{
				if(largeOperator == null)
					largeOperator = new BooleanAttribute(Parser, (IsOneOf(LargeOperators) || IsOneOf("\u222b\u222c\u222d\u222e")) ? "true" : "false");
				return largeOperator;
			}
		}

		/// <summary>
		/// Space before the operator: a relation gets 5/18 em and a binary operator 4/18 em when
		/// they stand between operands, anything else none.
		/// </summary>
		public SpaceAttr LeftSpace
		{
			get
			{
				if(spaceLspace == null)
					spaceLspace = new SpaceAttr(Parser, DefaultSpace(true), "lspace");
				return spaceLspace;
			}
		}

		public SpaceAttr RightSpace
		{
			get
			{
				if(spaceRspace == null)
					spaceRspace = new SpaceAttr(Parser, DefaultSpace(false), "rspace");
				return spaceRspace;
			}
		}

		private string DefaultSpace(bool left)
		{
			if(form == OperatorForm.Infix)
			{
				if(IsOneOf(Relations))
					return "thickmathspace";
				if(IsOneOf(Binary))
					return "mediummathspace";
				if(IsOneOf(",;"))
					return left ? "0em" : "verythickmathspace";
			}
			if(form == OperatorForm.Postfix && IsOneOf(",;"))
				return left ? "0em" : "verythickmathspace";
			if(form == OperatorForm.Prefix && (IsOneOf(LargeOperators) || IsOneOf("\u222b\u222c\u222d\u222e")))
				return left ? "0em" : "thinmathspace";
			return "0em";
		}
	}
}
