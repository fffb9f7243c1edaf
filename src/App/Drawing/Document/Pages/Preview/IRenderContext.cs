namespace App.Drawing.Document.Pages.Preview
{
	/// <summary>
	/// What the views of a previewed page's links act on: the pointer shown over a link and the
	/// target a click on it opens.
	/// </summary>
	internal interface IRenderContext
	{
		Cursors Cursor { set; }

		/// <summary>
		/// Opens the link's target: its "URI" property, or the named position of its "ID".
		/// </summary>
		void Open(PageObject link);
	}
}
