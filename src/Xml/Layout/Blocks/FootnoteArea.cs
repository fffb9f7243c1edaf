using System;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:footnote: its footnote-body laid out as a block of the width it stands in, taking
	/// no room where the footnote stands; FootnoteLayout sets the bodies of the footnotes placed
	/// on a page at the foot of its region.
	/// </summary>
	internal class FootnoteArea : AreaNode
	{
		private FlowObject body;

		public FootnoteArea(FlowNode parent, FoElement element, FormattingState state) : base(parent, element, state, false)
		{
		}

		/// <summary>
		/// The assemble handler of fo:footnote.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new FootnoteArea(parent, element, context.State);
		}

		/// <summary>
		/// The laid out footnote-body; null for a footnote without one.
		/// </summary>
		public FlowObject Body
		{
			get { return body; }
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			Open(context, true);
			body = null;
			foreach(FoElement child in element.Contents)
			{
				if(child.Name.Name != "footnote-body")
					continue;
				body = new FlowObject(this, child, state);
				ContentContext bodyContext = new ContentContext(state);
				bodyContext.Width = context.Width;
				bodyContext.Available = double.PositiveInfinity;
				bodyContext.HasContent = false;
				body.Format(bodyContext, child.CreatePosition(bodyContext, null));
			}
			return Close(context, 0, FormatStatus.Complete, true);
		}
	}
}
