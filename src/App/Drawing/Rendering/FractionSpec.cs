/*
 * Reads an mfrac element's own attributes and hands its two children out as numerator and
 * denominator. Inherit first checks the child count, then marks both parts as scripts, then lets
 * the base pass attributes down. That order matters because the base applies each child's script
 * level during its own Inherit. Unset attributes get their defaults when first asked for.
 */
using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// mfrac: numerator and denominator, the rule's thickness, bevelled and the alignment of the
	/// two parts. Outside display style both parts are set one script level deeper.
	/// </summary>
	internal class FractionSpec : ElementBase
	{
		private BooleanAttribute bevelled;
		private AlignAttr numeratorAlign;
		private AlignAttr denominatorAlign;

		public FractionSpec(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
		}

		/// <summary>
		/// Any other name is ignored here; lineThickness is a field of the base class.
		/// </summary>
		protected override void ReadAttribute(string name, string value)
		{
			switch(name)
			{
				case "linethickness":
					lineThickness = new LineAttr(Parser, value);
					break;
				case "bevelled":
					bevelled = new BooleanAttribute(Parser, value);
					break;
				case "numalign":
					numeratorAlign = new AlignAttr(Parser, value);
					break;
				case "denomalign":
					denominatorAlign = new AlignAttr(Parser, value);
					break;
			}
		}

		public override void Inherit(MathAttributeSet parent)
		{
			// The warning does not stop layout: GetPart adds an empty row for each missing part.
			if(Nodes.Count != 2)
				Loader.AddWarning("<mfrac> takes two arguments", Nodes.Count.ToString());
			// The element's own displaystyle wins; otherwise the parent's is used, since the base
			// has not yet copied it.
			bool display = displayStyle != null ? displayStyle.Value : parent.DisplayStyle.Value;
			// Inline, both parts go one level deeper: under a parent at script level 0 they end at
			// level 1.
			SetAsScript(Numerator, !display);
			SetAsScript(Denominator, !display);
			base.Inherit(parent);
		}

		public ElementBase Numerator
		{
			get { return GetPart(0); }
		}

		public ElementBase Denominator
		{
			get { return GetPart(1); }
		}

		public BooleanAttribute Bevelled
		{
			get
			{
				// Not bevelled unless the markup says so.
				if(bevelled == null)
					bevelled = new BooleanAttribute(Parser, "false");
				return bevelled;
			}
		}

		public AlignAttr NumeratorAlign
		{
			get
			{
				// This AlignAttr has no name, so it reads the across keywords; center is 1.
				if(numeratorAlign == null)
					numeratorAlign = new AlignAttr(Parser, "center");
				return numeratorAlign;
			}
		}

		public AlignAttr DenominatorAlign
		{
			get
			{
				if(denominatorAlign == null)
					denominatorAlign = new AlignAttr(Parser, "center");
				return denominatorAlign;
			}
		}
	}
}
