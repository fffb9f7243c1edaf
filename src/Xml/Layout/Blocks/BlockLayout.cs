using System;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Xml.Parsing;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The layout context of one node: the formatting state of its document (Context2), the FO
	/// settings (Environment), and the spacing and line height its element asks for. As a value
	/// context it resolves em against the node's font size.
	/// </summary>
	internal class BlockLayout : global::Xml.Parsing.ValueProvider
	{
		private FlowNode node;
		private FormattingState state;

		public BlockLayout(FlowNode node, FormattingState state)
		{
			this.node = node;
			this.state = state;
		}

		public FlowNode Node
		{
			get { return node; }
		}

		public FormattingState Context2
		{
			get { return state; }
		}

		public FoSettings Environment
		{
			get { return state.Settings; }
		}

		public override NumericAttribute Resolve(ref NumericAttribute value)
		{
			FontSize = node.FontSize;
			return base.Resolve(ref value);
		}

		/// <summary>
		/// The letter spacing: none for normal, else the length, which may be dropped at a line's
		/// edge.
		/// </summary>
		public ExtentRange LetterSpacing
		{
			get
			{
				double length = Length(FoNames.LetterSpacing);
				return ExtentRange.Create(double.IsNaN(length) ? 0 : length, 0, true);
			}
		}

		/// <summary>
		/// The room of one word space whose glyph is spaceWidth wide: for normal word-spacing it
		/// may shrink to 0.8 and stretch to 1.5 times the space; a given length adds to the space
		/// and is fixed. A space at a line's edge is dropped.
		/// </summary>
		public ExtentRange ResolveWordSpacing(double spaceWidth)
		{
			double length = Length(FoNames.WordSpacing);
			if(double.IsNaN(length))
				return ExtentRange.Create(spaceWidth * 0.8, spaceWidth, spaceWidth * 1.5, 0, true);
			return ExtentRange.Create(spaceWidth + length, 0, true);
		}

		/// <summary>
		/// The height of a line: 1.2 times the font size for normal, a plain number times the
		/// font size, a length or a percentage of the font size.
		/// </summary>
		public ExtentRange LineHeight
		{
			get
			{
				double fontSize = node.FontSize;
				IXmlAttribute value = node.SourceElement[FoNames.LineHeight];
				NumericAttribute number = value as NumericAttribute;
				double height = 1.2 * fontSize;
				if(number != null)
				{
					height = number.Unit == NumericAttribute.LengthKind.None ? number.Value * fontSize : number.Apply(this, fontSize).Measure();
					if(double.IsNaN(height))
						height = 1.2 * fontSize;
				}
				return ExtentRange.Create(height, 0, false);
			}
		}

		/// <summary>
		/// The length a spacing property gives, NaN for normal.
		/// </summary>
		private double Length(QualifiedName name)
		{
			IXmlAttribute value = node.SourceElement[name];
			return value is NumericAttribute ? value.Apply(this, node.FontSize).Measure() : double.NaN;
		}
	}
}
