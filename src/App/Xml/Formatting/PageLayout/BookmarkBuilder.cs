using System;
using System.Collections;
using System.Text;
using App.Drawing.Document;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks;

namespace App.Xml.Formatting.PageLayout
{
	/// <summary>
	/// Reads an fo:bookmark-tree into the document's outline: each fo:bookmark an item with its
	/// bookmark-title, the position its internal-destination names or the URI of its
	/// external-destination, shown open unless its starting-state is hide.
	/// </summary>
	internal class BookmarkBuilder
	{
		public static void Build(FoElement tree, IList items, FormattingState state)
		{
			foreach(FoElement bookmark in tree.Contents)
			{
				if(bookmark.Name.Name != "bookmark")
					continue;
				StringBuilder title = new StringBuilder();
				foreach(FoElement child in bookmark.Contents)
					if(child.Name.Name == "bookmark-title")
						foreach(FoElement text in child.Contents)
							if(text is TextElement)
								title.Append(((TextElement)text).Text);
				OutlineItem item = new OutlineItem(string.Join(" ", title.ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));
				item.Destination = FoFunctions.Text(bookmark.Attributes == null ? null : bookmark.Attributes[FoObjectNames.InternalDestination]);
				item.Uri = FoFunctions.Text(bookmark.Attributes == null ? null : bookmark.Attributes[FoObjectNames.ExternalDestination]);
				if(item.Destination == null && item.Uri == null)
					state.Warn("A bookmark without a destination leads nowhere.", bookmark);
				else if(item.Destination != null && !state.Ids.ContainsKey(((MasterReference)bookmark[FoObjectNames.InternalDestination]).Key))
					state.Warn("The bookmark leads to the id " + item.Destination + ", which no element has.", bookmark);
				item.IsOpen = bookmark[FoObjectNames.StartingState].Type != 2;
				Build(bookmark, item.Items, state);
				items.Add(item);
			}
		}
	}
}
