/*
 * Wraps a URI string, as created by BackgroundParser.ReadImage; Uri and ToString both return it,
 * and Type is always -9.
 */
using System;

namespace Core.Model
{
	internal class UriValue : CssValue
	{
		private string uri;

		public UriValue(string uri)
		{
			this.uri = uri;
		}

		public string Uri
		{
			get
			{
				return uri;
			}
		}

		public override string ToString()
		{
			return uri;
		}

		public int Type
		{
			get
			{
				return -9;
			}
		}
	}
}
