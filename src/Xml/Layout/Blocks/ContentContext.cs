using System;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The state content is formatted in: the formatting of the document it belongs to.
	/// </summary>
	internal class ContentContext
	{
		private FormattingState state;

		public ContentContext(FormattingState state)
		{
			this.state = state;
		}

		public FormattingState State
		{
			get { return state; }
		}
	}
}
