/*
 * Builds a new PDF in memory and writes it out whole. The constructor makes xref slot 0 the
 * free-list head, then registers the catalog, page tree and info dictionary, which become objects
 * 1, 2 and 3. AddPage registers each page dictionary and appends its reference to the page tree's
 * Kids. Save writes the header and then every live object in slot order, recording each byte
 * offset in its xref entry. It then writes the xref section, the trailer with a fresh ID, and the
 * startxref offset.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// A PDF document built in memory and written as a whole: header, numbered objects, one xref
	/// section and the trailer. Documents are only created; reading existing files is not
	/// supported.
	/// </summary>
	internal class PdfDocument : App.Markers.Document
	{
		/// <summary>
		/// The index is the object number; slot 0 is the free-list head, so real objects start at
		/// 1.
		/// </summary>
		private ArrayList xrefTable = new ArrayList();
		private Queue modifiedQueue = null;
		private ObjectTable objects;
		private Catalog catalog;
		private PdfDictionary info;
		private PdfDictionary pageTree;
		private PdfArray kids;
		private ISecurityHandler securityHandler;
		private Stream target;
		private DocumentSecurity security;

		public PdfDocument(string path, OpenMode mode, FileShare share, string password, DocumentSecurity security, ErrorHandler errorHandler)
			: this(path == null ? null : new FileStream(path, FileMode.Create, FileAccess.Write, share), mode, share, password, security, errorHandler)
		{
		}

		public PdfDocument(Stream stream, OpenMode mode, FileShare share, string password, DocumentSecurity security, ErrorHandler errorHandler)
		{
			if (mode != OpenMode.Create)
				throw new NotSupportedException("Only new PDF documents can be made");
			target = stream;
			this.security = security;
			XrefEntry head = new XrefEntry();
			// 65535 is the generation PDF gives the head of the free list.
			head.Generation = 65535;
			xrefTable.Add(head);
			objects = new ObjectTable(this);
			PdfDictionary root = App.Markers.PdfFactory.CreateDictionary();
			root["Type"] = App.Markers.PdfFactory.CreateName("Catalog");
			objects.Add(root);
			pageTree = App.Markers.PdfFactory.CreateDictionary();
			pageTree["Type"] = App.Markers.PdfFactory.CreateName("Pages");
			pageTree["Kids"] = kids = App.Markers.PdfFactory.CreateArray();
			pageTree["Count"] = App.Markers.PdfFactory.CreateInteger(0);
			// The catalog was registered before the page tree, so the catalog is object 1 and the
			// page tree is object 2.
			root["Pages"] = objects.Add(pageTree);
			catalog = new Catalog(root);
			info = App.Markers.PdfFactory.CreateDictionary();
			objects.Add(info);
		}

		public ArrayList XrefTable
		{
			get { return xrefTable; }
		}

		public Queue ModifiedQueue
		{
			get { return modifiedQueue; }
		}

		/// <summary>
		/// Objects of a new document live in memory only; a slot not yet filled holds null.
		/// </summary>
		public PdfValue LoadObject(int number)
		{
			return PdfNullObject.Instance;
		}

		public override IObjectTable Objects
		{
			get { return objects; }
		}

		public override Catalog Catalog
		{
			get { return catalog; }
		}

		public override PdfDictionary Info
		{
			get { return info; }
		}

		public override ISecurityHandler SecurityHandler
		{
			get { return securityHandler; }
		}

		public override Page AddPage(App.Core.BoundingBox mediaBox)
		{
			PdfDictionary dictionary = App.Markers.PdfFactory.CreateDictionary();
			dictionary["Type"] = App.Markers.PdfFactory.CreateName("Page");
			// Each page points back at the page tree. After each add, Count is replaced with the
			// new size of Kids.
			dictionary["Parent"] = pageTree.Reference;
			kids.Add(objects.Add(dictionary));
			pageTree["Count"] = App.Markers.PdfFactory.CreateInteger(kids.Count);
			Page page = new Page(dictionary);
			page.MediaBox = mediaBox;
			return page;
		}

		public override Page this[PdfReference page]
		{
			get
			{
				PdfObject dictionary = page.Resolve();
				// Reuses a Page that already wraps the dictionary, else makes a new one.
				return dictionary.Wrapper as Page ?? new Page((PdfDictionary)dictionary);
			}
		}

		/// <summary>
		/// Writes to the stream given when the document was made.
		/// </summary>
		public void Save()
		{
			Save(target, security);
			target.Flush();
		}

		/// <summary>
		/// With passwords in security the strings and streams of every object are encrypted by
		/// the standard security handler; its dictionary is written inline in the trailer, so its
		/// own strings stay plain.
		/// </summary>
		public override void Save(Stream stream, DocumentSecurity security)
		{
			byte[] id = NewId();
			PdfWriter writer = new PdfWriter();
			// Cleared on every save, so a plain save after an encrypted one carries no Encrypt
			// entry.
			securityHandler = null;
			if (security != null && security.IsEncrypted)
			{
				// The handler gets the same ID that is written to the trailer, since the standard
				// security handler derives its keys from the first ID.
				StandardFilter handler = new StandardFilter(security, id);
				securityHandler = handler;
				writer.encryptor = handler;
			}
			// ASCII encoding turns the four characters after the second % into question marks.
			// Bytes 10 to 13 are therefore set directly to high bytes, which mark the file as
			// binary.
			byte[] header = Encoding.ASCII.GetBytes("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
			header[10] = 0xE2; header[11] = 0xE3; header[12] = 0xCF; header[13] = 0xD3;
			stream.Write(header, 0, header.Length);
			writer.AttachStream(stream);
			for (int number = 1; number < xrefTable.Count; number++)
			{
				XrefEntry entry = (XrefEntry)xrefTable[number];
				// Deleted slots write no object, but their xref entries remain.
				if (entry.Status == 0)
					continue;
				PdfObject content = objects[number].Resolve();
				// Streams are encoded first, so their dictionaries carry the final /Length.
				if (content is PdfStream)
					((PdfStream)content).GetDataStream();
				// The offset is taken before the obj line, because that is where the xref entry
				// must point.
				entry.Offset = writer.Position;
				writer.WriteRaw(number + " " + entry.Generation + " obj");
				writer.WriteNewline();
				writer.Write(content);
				writer.WriteNewline();
				writer.WriteRaw("endobj");
				writer.WriteNewline();
				entry.Dirty = false;
			}
			long start = writer.Position;
			writer.WriteRaw("xref");
			writer.WriteNewline();
			// Writes one section starting at object 0 and covering every slot, so the free-list
			// head and deleted slots appear too.
			writer.WriteXrefTable(xrefTable, 0, 0, xrefTable.Count);
			PdfDictionary trailer = App.Markers.PdfFactory.CreateDictionary();
			// Size counts slot 0, so a document with 3 objects gives 4.
			trailer["Size"] = App.Markers.PdfFactory.CreateInteger(xrefTable.Count);
			trailer["Root"] = catalog.Dictionary.Reference;
			trailer["Info"] = info.Reference;
			if (securityHandler != null)
				trailer["Encrypt"] = securityHandler.CreateDictionary(this);
			PdfArray ids = App.Markers.PdfFactory.CreateArray();
			// Both ID entries hold the same bytes, as the document is new.
			PdfString first = App.Markers.PdfFactory.CreateString("");
			first.Bytes = id;
			ids.Add(first);
			ids.Add((PdfItem)first.Clone());
			trailer["ID"] = ids;
			writer.WriteRaw("trailer");
			writer.WriteNewline();
			writer.Write(trailer);
			writer.WriteNewline();
			writer.WriteRaw("startxref");
			writer.WriteNewline();
			// startxref gives the byte offset of the xref keyword, recorded in start above.
			writer.WriteRaw(start.ToString());
			writer.WriteNewline();
			writer.WriteRaw("%%EOF");
			writer.WriteNewline();
			writer.Flush();
			writer.DetachStream();
		}

		private static byte[] NewId()
		{
			// An MD5 hash of a new GUID gives a 16-byte identifier that differs from one save to
			// the next.
			using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
				return md5.ComputeHash(Guid.NewGuid().ToByteArray());
		}
	}
}
