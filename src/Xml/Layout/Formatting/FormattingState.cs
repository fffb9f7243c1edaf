using System;
using App.Core;
using App.Drawing.Document;

namespace Xml.Layout.Formatting
{
	/// <summary>
	/// What the formatting of one FO document shares: the recorder its messages go to and the
	/// document its pages are made in.
	/// </summary>
	internal class FormattingState
	{
		private Recorder log;
		private DocumentModel document;

		public FormattingState(Recorder log, DocumentModel document)
		{
			this.log = log;
			this.document = document;
		}

		public Recorder Log
		{
			get { return log; }
		}

		public DocumentModel Document
		{
			get { return document; }
		}
	}
}
