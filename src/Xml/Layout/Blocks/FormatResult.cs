using System;

namespace Xml.Layout.Blocks
{
	internal enum FormatStatus
	{
		/// <summary>
		/// The content is laid out to its end.
		/// </summary>
		Complete,
		/// <summary>
		/// The content stops at a break opportunity; the rest goes on the next line or area.
		/// </summary>
		Break,
		/// <summary>
		/// The content stops at a forced break.
		/// </summary>
		ForcedBreak,
	}

	/// <summary>
	/// The outcome of formatting a node: whether it placed any content, and why it stopped.
	/// </summary>
	internal class FormatResult
	{
		private bool hasContent;
		private FormatStatus status;

		private FormatResult(bool hasContent, FormatStatus status)
		{
			this.hasContent = hasContent;
			this.status = status;
		}

		public static FormatResult Create(bool hasContent, FormatStatus status)
		{
			return new FormatResult(hasContent, status);
		}

		public bool HasContent
		{
			get { return hasContent; }
		}

		public FormatStatus Status
		{
			get { return status; }
		}
	}
}
