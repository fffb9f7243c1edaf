using System;

namespace Conversion.Html
{
	/// <summary>
	/// Markup the HTML reader cannot read.
	/// </summary>
	[Serializable]
	internal class MarkupException : Exception
	{
		public MarkupException(string message) : base(message)
		{
		}
	}
}
