namespace App.Model
{
	/// <summary>
	/// One record of a name table: a string with its platform, encoding, language and name ids.
	/// </summary>
	class NameRecord
	{
		public int PlatformId;
		public int EncodingId;
		public int LanguageId;
		public int NameId;
		public string value;

		public NameRecord()
		{
		}

		public NameRecord( NameRecord record )
		{
			PlatformId = record.PlatformId;
			EncodingId = record.EncodingId;
			LanguageId = record.LanguageId;
			NameId = record.NameId;
			value = record.value;
		}
	}
}
