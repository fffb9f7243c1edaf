namespace App.Markers
{
	/// <summary>
	/// How a document is encrypted when it is saved: the passwords, the permission word and the
	/// algorithm. No user and no owner password means no encryption.
	/// </summary>
	internal class DocumentSecurity
	{
		public string UserPassword;
		public string OwnerPassword;
		public uint Permissions = 0xFFFFFFFC;
		public EncryptionAlgorithm Algorithm = EncryptionAlgorithm.Rc4Bit128;

		public bool IsEncrypted
		{
			get { return (UserPassword != null && UserPassword.Length > 0) || (OwnerPassword != null && OwnerPassword.Length > 0); }
		}
	}
}
