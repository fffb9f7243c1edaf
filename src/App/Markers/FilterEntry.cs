namespace App.Markers
{
	/// <summary>
	/// One registered security handler: the factory builds it from the document's Encrypt
	/// dictionary and the passwords.
	/// </summary>
	internal class FilterEntry
	{
		private SecurityHandlerFactory factory;

		public FilterEntry(SecurityHandlerFactory factory)
		{
			this.factory = factory;
		}

		public SecurityHandlerFactory Factory
		{
			get { return factory; }
		}
	}
}
