namespace App.Markers
{
	/// <summary>
	/// The crypt filter a stream is encrypted with: Identity leaves the data as it is, StdCF uses
	/// the document's security handler.
	/// </summary>
	internal class CryptFilter
	{
		private string name;

		public CryptFilter(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
	}
}
