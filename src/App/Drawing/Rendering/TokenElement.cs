using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// The token elements mi, mn, mtext, ms and mspace: text set in one font. A single-letter
	/// identifier is italic unless a variant is given; ms is set between its quotes; mspace is an
	/// empty token as wide as its width attribute.
	/// </summary>
	internal class TokenElement : MathTokenElement
	{
		public TokenElement(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
		}

		protected override void Init()
		{
			switch(Name)
			{
				case "mi": Kind = Identifier; break;
				case "mn": Kind = Number; break;
				case "ms": Kind = StringLiteral; break;
				case "mspace": Kind = Space; break;
				default: Kind = TextKind; break;
			}
			base.Init();
		}

		protected override void ReadAttributes(MathMlEntityReader reader)
		{
			while(reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "width":
						spaceWidth = new SpaceAttr(Parser, reader.Value, "width");
						break;
					case "lquote":
						quote = new StringAttribute(Parser, reader.Value);
						break;
					case "rquote":
						quoteClose = new StringAttribute(Parser, reader.Value);
						break;
				}
			}
			reader.MoveToElement();
			base.ReadAttributes(reader);
		}

		protected override void ReadContents(MathMlEntityReader reader)
		{
			ReadTextContent(reader, Name);
			if(Kind == StringLiteral)
				Text = Quote.Value + Text + QuoteClose.Value;
		}

		/// <summary>
		/// Identifiers of one letter default to italic.
		/// </summary>
		public override void Inherit(MathAttributeSet parent)
		{
			if(Kind == Identifier && mathVariant == null && parent.MathVariant.Value == -1 && Text.Length == 1 && char.IsLetter(Text[0]))
				mathVariant = new MathVariant(Parser, "italic");
			base.Inherit(parent);
		}
	}
}
