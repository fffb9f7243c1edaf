using System;
using System.Collections;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The area of a flow or static-content in its region: the root of the region's layout
	/// tree, which content is the last of when it is the last of the flow.
	/// </summary>
	internal class FlowRoot : FlowObject
	{
		/// <summary>
		/// Children laid out in rows, each row holding its own children.
		/// </summary>
		internal class ChildTable : ArrayList
		{
			internal class Row
			{
				private IList children = new ArrayList();

				public IList Children
				{
					get { return children; }
				}
			}

			public IList Rows
			{
				get { return this; }
			}

			public new Row this[int index]
			{
				get { return (Row)base[index]; }
			}
		}

		public FlowRoot(FoElement element, FormattingState state) : base(null, element, state)
		{
		}

		/// <summary>
		/// The assemble handler of flow and static-content.
		/// </summary>
		public static new FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new FlowRoot(element, context.State);
		}
	}
}
