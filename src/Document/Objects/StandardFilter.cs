using System;
using System.IO;
using System.Security.Cryptography;
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// The standard security handler of PDF 1.4 (RC4, revision 2 with a 40-bit key, revision 3
	/// with a 128-bit key): derives the O and U entries and the file key from the passwords, the
	/// permission word and the file ID, and encrypts each object with a key made from the file key
	/// and the object's number and generation.
	/// </summary>
	internal class StandardFilter : ISecurityHandler, IEncryptor
	{
		private static readonly byte[] Padding = {
			0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
			0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A};

		private int revision;
		private int keyLength;
		private uint permissions;
		private byte[] ownerEntry;
		private byte[] userEntry;
		private byte[] key;
		private PdfDictionary dictionary;

		/// <summary>
		/// Without an owner password the user password stands for both.
		/// </summary>
		public StandardFilter(DocumentSecurity security, byte[] fileId)
		{
			revision = security.Algorithm == EncryptionAlgorithm.Rc4Bit40 ? 2 : 3;
			keyLength = revision == 2 ? 5 : 16;
			permissions = security.Permissions | (uint)App.Core.PermissionFlags.Reserved1;
			permissions &= ~3u;
			string owner = security.OwnerPassword != null && security.OwnerPassword.Length > 0 ? security.OwnerPassword : security.UserPassword;
			ownerEntry = ComputeOwnerEntry(Pad(owner), Pad(security.UserPassword));
			key = ComputeKey(Pad(security.UserPassword), fileId);
			userEntry = ComputeUserEntry(fileId);
		}

		/// <summary>
		/// The handler a document's Encrypt dictionary asks for, when it is the standard one.
		/// </summary>
		public static ISecurityHandler Factory(PdfDictionary encryption, IPasswordProvider passwords)
		{
			PdfName filter = encryption["Filter"] as PdfName;
			if (filter == null || filter.Value != "Standard")
				return null;
			throw new NotSupportedException("Encrypted PDF files are not read");
		}

		private static byte[] Pad(string password)
		{
			byte[] result = new byte[32];
			int n = password == null ? 0 : Math.Min(password.Length, 32);
			for (int i = 0; i < n; i++)
				result[i] = (byte)password[i];
			Array.Copy(Padding, 0, result, n, 32 - n);
			return result;
		}

		private static byte[] Md5(params byte[][] parts)
		{
			using (MD5 md5 = MD5.Create())
			{
				for (int i = 0; i < parts.Length - 1; i++)
					md5.TransformBlock(parts[i], 0, parts[i].Length, null, 0);
				md5.TransformFinalBlock(parts[parts.Length - 1], 0, parts[parts.Length - 1].Length);
				return md5.Hash;
			}
		}

		private byte[] Truncate(byte[] data, int length)
		{
			byte[] result = new byte[length];
			Array.Copy(data, result, length);
			return result;
		}

		/// <summary>
		/// Algorithm 3.3: the padded user password encrypted with a key from the owner password.
		/// </summary>
		private byte[] ComputeOwnerEntry(byte[] owner, byte[] user)
		{
			byte[] hash = Md5(owner);
			if (revision >= 3)
				for (int i = 0; i < 50; i++)
					hash = Md5(Truncate(hash, keyLength));
			byte[] rc4Key = Truncate(hash, keyLength);
			byte[] result = Rc4(rc4Key, user);
			if (revision >= 3)
				for (int i = 1; i <= 19; i++)
					result = Rc4(XorKey(rc4Key, i), result);
			return result;
		}

		/// <summary>
		/// Algorithm 3.2: the file key from the user password, O, P and the first file ID.
		/// </summary>
		private byte[] ComputeKey(byte[] user, byte[] fileId)
		{
			byte[] p = {(byte)permissions, (byte)(permissions >> 8), (byte)(permissions >> 16), (byte)(permissions >> 24)};
			byte[] hash = Md5(user, ownerEntry, p, fileId);
			if (revision >= 3)
				for (int i = 0; i < 50; i++)
					hash = Md5(Truncate(hash, keyLength));
			return Truncate(hash, keyLength);
		}

		/// <summary>
		/// Algorithms 3.4 (revision 2) and 3.5 (revision 3, where the last 16 bytes are arbitrary
		/// padding).
		/// </summary>
		private byte[] ComputeUserEntry(byte[] fileId)
		{
			if (revision == 2)
				return Rc4(key, Padding);
			byte[] result = Rc4(key, Md5(Padding, fileId));
			for (int i = 1; i <= 19; i++)
				result = Rc4(XorKey(key, i), result);
			byte[] entry = new byte[32];
			Array.Copy(result, entry, 16);
			Array.Copy(Padding, 0, entry, 16, 16);
			return entry;
		}

		private static byte[] XorKey(byte[] source, int value)
		{
			byte[] result = new byte[source.Length];
			for (int i = 0; i < source.Length; i++)
				result[i] = (byte)(source[i] ^ value);
			return result;
		}

		/// <summary>
		/// Algorithm 3.1: the object key is the MD5 of the file key, three bytes of the object
		/// number and two of the generation, cut to the file key length plus 5 (16 at most).
		/// </summary>
		private byte[] ObjectKey(int objectNumber, int generation)
		{
			byte[] extra = {(byte)objectNumber, (byte)(objectNumber >> 8), (byte)(objectNumber >> 16), (byte)generation, (byte)(generation >> 8)};
			return Truncate(Md5(key, extra), Math.Min(keyLength + 5, 16));
		}

		/// <summary>
		/// RC4 is symmetric: the same call encrypts and decrypts.
		/// </summary>
		internal static byte[] Rc4(byte[] rc4Key, byte[] data)
		{
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++)
				s[i] = (byte)i;
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + s[i] + rc4Key[i % rc4Key.Length]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
			}
			byte[] result = new byte[data.Length];
			for (int n = 0, i = 0, j = 0; n < data.Length; n++)
			{
				i = (i + 1) & 0xFF;
				j = (j + s[i]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
				result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
			}
			return result;
		}

		public PdfDictionary Dictionary
		{
			get { return dictionary; }
		}

		public string Filter
		{
			get { return "Standard"; }
		}

		public int Revision
		{
			get { return revision; }
		}

		public uint Permissions
		{
			get { return permissions; }
		}

		public byte[] Encrypt(PdfString data, int objectNumber, int generation)
		{
			return Rc4(ObjectKey(objectNumber, generation), data.Bytes);
		}

		public byte[] Decrypt(PdfString data, int objectNumber, int generation)
		{
			return Rc4(ObjectKey(objectNumber, generation), data.Bytes);
		}

		public byte[] EncryptString(PdfString value, int objectNumber, int generation)
		{
			return Encrypt(value, objectNumber, generation);
		}

		public Stream EncryptStream(Stream data, int objectNumber, int generation)
		{
			MemoryStream copy = new MemoryStream();
			data.CopyTo(copy);
			return new MemoryStream(Rc4(ObjectKey(objectNumber, generation), copy.ToArray()));
		}

		public Stream DecryptStream(Stream data, int objectNumber, int generation)
		{
			return EncryptStream(data, objectNumber, generation);
		}

		public PdfDictionary CreateDictionary(App.Markers.Document document)
		{
			dictionary = App.Markers.PdfFactory.CreateDictionary();
			dictionary["Filter"] = App.Markers.PdfFactory.CreateName("Standard");
			dictionary["V"] = App.Markers.PdfFactory.CreateInteger(revision == 2 ? 1 : 2);
			dictionary["R"] = App.Markers.PdfFactory.CreateInteger(revision);
			dictionary["Length"] = App.Markers.PdfFactory.CreateInteger(keyLength * 8);
			PdfString o = App.Markers.PdfFactory.CreateString("");
			o.Bytes = ownerEntry;
			dictionary["O"] = o;
			PdfString u = App.Markers.PdfFactory.CreateString("");
			u.Bytes = userEntry;
			dictionary["U"] = u;
			dictionary["P"] = App.Markers.PdfFactory.CreateInteger((int)permissions);
			return dictionary;
		}
	}
}
