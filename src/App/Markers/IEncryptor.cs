using System.IO;

namespace App.Markers
{
	/// <summary>
	/// Encrypts the strings and streams of one indirect object, keyed by its number and
	/// generation.
	/// </summary>
	internal interface IEncryptor
	{
		byte[] EncryptString(PdfString value, int objectNumber, int generation);

		Stream EncryptStream(Stream data, int objectNumber, int generation);
	}
}
