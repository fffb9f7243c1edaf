/*
 * Implements the managed PDF object layer. IndirectObject is a numbered reference whose content
 * loads lazily from its owning PdfDocument, and whose dirty flag lives in that document's xref
 * entry. IndirectObjectEnumerator walks the xref table and creates such references on demand.
 * PureManagedFactory creates documents and PDF values; Initialize installs one instance and
 * records the host platform. A detached reference, one with no document, keeps its content in
 * memory, reports generation -1 and always counts as modified.
 */
using System;
using App.Markers;

namespace Document.Objects
{
	using Document = App.Markers.Document;

	internal sealed class IndirectObject : PdfObjectBase, PdfReference, PdfItem, System.ICloneable
	{
		private PdfValue content;

		internal int objectNumber;
		private PdfDocument document;
                
		/// <summary>
		/// Equality depends on object number plus owning document, so two separate instances that
		/// point at the same slot compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			PdfReference r2 = obj as PdfReference;
			if (r2 == null)
				return false;
			return objectNumber == r2.ObjectNumber && OwningDocument == r2.Document;
		}

		public override object Payload
		{
			get { return null; }
			set {}
		}

        public override int GetHashCode()
        {
            return ObjectNumber;
        }

		/// <summary>
		/// An owned reference is cloned by registering its content with the document's object table
		/// and returning that result. A detached reference is cloned as a new detached reference
		/// that holds a deep clone of the content.
		/// </summary>
		public override object Clone()
		{
			if (OwningDocument != null)
				return OwningDocument.Objects.Register(Content);
			IndirectObject r3 = new IndirectObject();
			r3.Content = (PdfObject)Content.Clone();
			return r3;
		}

		internal IndirectObject(PdfDocument owner, int number) { document = owner; objectNumber = number; }
		/// <summary>
		/// Detached references use object number -1 until AssignOwner attaches them.
		/// </summary>
		internal IndirectObject() { document = null; objectNumber = -1; }
		/// <summary>
		/// Returns the current content and leaves the null-object singleton in its place. Reading
		/// Content here first loads the object if nothing has been loaded yet.
		/// </summary>
		public PdfObject DetachContent()
		{
			PdfObject r2 = Content;
			content = PdfNullObject.Instance;
			return r2;
		}
		public int Generation 
		{
			get { 
				if (document == null) 
					return -1;
				// The generation is read from this object's xref entry on every call.
				return ((XrefEntry)document.XrefTable[objectNumber]).Generation;
			}
		}
 
		public int ObjectNumber 
		{
			get { return objectNumber; }
		}

		public override PdfObjectType Kind 
		{
			get 
			{
				if (Content == null)
					return PdfObjectType.Null;
				return Content.Kind;
			}
		}

		public override bool IsIndirect 
		{
			get { return true; }
		}

		public override Document OwningDocument
		{
			get { return document; }
		}

		public override bool IsModified
		{
			get
			{
				// With no document there is nothing to track, so a detached reference always
				// reports itself as modified.
				if (document == null)
					return true;
				return ((XrefEntry)document.XrefTable[objectNumber]).Dirty;
			}
			set
			{
				if (document == null)
					return;
				// The reference is queued only on the change from clean to dirty, so repeated sets
				// to true add it to ModifiedQueue once. Setting false only clears the flag.
				if (document.ModifiedQueue != null && ((XrefEntry)document.XrefTable[objectNumber]).Dirty == false)
				{
					if (value == true)
						document.ModifiedQueue.Enqueue(this);
				}
				((XrefEntry)document.XrefTable[objectNumber]).Dirty = value;
			}
		}

		public override PdfReference Resolved { get { return this; } }

		public override PdfObject Content
		{
			get
			{
				// The first read of an owned reference loads the object from the document and
				// caches it, so later reads skip the load.
				if (content == null && document != null)
				{
					content = document.LoadObject(objectNumber);
					// When the document has a security handler, a loaded stream is given this
					// reference's object number and generation.
					if (document.SecurityHandler != null)
					{
						PdfStreamObject ds = content as PdfStreamObject;
						if (ds != null)
						{
							ds.GenerationNumber = Generation;
							ds.ObjectNumber = ObjectNumber;
						}
					}

					content.Parent = this;
				}
				if (content == null)
					content = PdfNullObject.Instance;
				return content;
			}
			set
			{
				// The old content is detached first. The new value is then stored with this
				// reference as its parent, null is turned into the null object, and the reference
				// is marked modified.
				DetachContent();
				if (value == null)
					content = PdfNullObject.Instance;
				else
				{
					content = (PdfValue)value;
					value.Parent = this;
				}
				IsModified = true;
			}
		}
		/// <summary>
		/// Attaching works one way only. The same owner is a no-op, a different owner after the
		/// first throws, and otherwise the reference is inserted into the owner's object table and
		/// its content is attached too.
		/// </summary>
		internal override void AssignOwner(Document owner)
		{
			if (owner == document)
				return;
			if (document != null)
				throw new System.InvalidOperationException("Can't change ownership of indirect object");
			document = (PdfDocument)owner;
			((ObjectTable)owner.Objects).Insert(this);
			((PdfValue)Content).AssignOwner(owner);
		}
	}

	/// <summary>
	/// Position 0 means "before the first item", and because MoveNext increments before reading,
	/// xref slot 0 is never returned.
	/// </summary>
	internal class IndirectObjectEnumerator : System.Collections.IEnumerator
	{
		private PdfDocument document;
		private int position;

		internal IndirectObjectEnumerator(PdfDocument owner)
		{
			document = owner;
			position = 0;
		}
		public object Current
		{
			get
			{
				if (position == 0)
					return null;
				return ((XrefEntry)document.XrefTable[position]).Reference;
			}
		}
		public void Reset()
		{
			position = 0;
		}
		public bool MoveNext()
		{
			XrefEntry entry;
			while(++position < document.XrefTable.Count) 
			{
				entry = (XrefEntry)document.XrefTable[position];
				// Entries with status 0 are skipped. A reference for a live entry is created once
				// and cached on the entry, so later enumerations return the same instance.
				if (entry.Status != 0)
				{
					if (entry.Reference == null)
						entry.Reference = new IndirectObject(document, position);
					return true;
				}
			}
			return false;
		}
	}

    internal class PureManagedFactory : PdfFactory
    {
        PlatformKind platform;
        public static readonly string PureManagedMarker = "PureManaged";

        /// <summary>
        /// Returns true at once if an instance already exists, so only the first call has any
        /// effect. This overload also resets Filters to hold only the standard filter.
        /// </summary>
        public static bool Initialize()
        {
            if (Instance != null)
                return true;
            Filters.Clear();
            Filters.Add(new FilterEntry(StandardFilter.Factory));
            // The constructor makes the new factory current, and the casts of Instance below
            // expect it to be there.
            new PureManagedFactory(new System.Collections.Hashtable());
            // Hosts that are not Windows get the PureManaged setting. The platform is Win32 when
            // the OS string contains Windows and Unix when it contains Unix, checked in that order
            // so Unix wins if both appear. Otherwise the platform keeps its default.
            if (System.Environment.OSVersion.ToString().IndexOf("Windows") == -1)
                PdfFactory.Settings[PureManagedMarker] = true;

            if (System.Environment.OSVersion.ToString().IndexOf("Windows") != -1)
                ((PureManagedFactory)Instance).platform = PlatformKind.Win32;
            if (System.Environment.OSVersion.ToString().IndexOf("Unix") != -1)
                ((PureManagedFactory)Instance).platform = PlatformKind.Unix;
            return true;
        }
        /// <summary>
        /// Same as the parameterless overload, but it stores the caller's options and leaves
        /// Filters untouched.
        /// </summary>
        public static bool Initialize(System.Collections.Hashtable options)
        {
            if (Instance != null)
                return true;
            new PureManagedFactory(options);            
            if (System.Environment.OSVersion.ToString().IndexOf("Windows") == -1)
                PdfFactory.Settings[PureManagedMarker] = true;

            if (System.Environment.OSVersion.ToString().IndexOf("Windows") != -1)
                ((PureManagedFactory)Instance).platform = PlatformKind.Win32;
            if (System.Environment.OSVersion.ToString().IndexOf("Unix") != -1)
                ((PureManagedFactory)Instance).platform = PlatformKind.Unix;
            return true;
        }

        internal PureManagedFactory(System.Collections.Hashtable options)
        {
            PdfFactory.CurrentFactory = this;
            Options = options;
        }
        protected override PlatformKind Platform { get { return platform; } }
        protected override Document CreateDocument(string path, OpenMode mode, 
            System.IO.FileShare share, string password, DocumentSecurity security, 
            ErrorHandler errorHandler)
        {
            return new PdfDocument(path, mode, share, password, security, errorHandler);
        }
        protected override Document CreateDocument(System.IO.Stream stream, OpenMode mode, 
            System.IO.FileShare share, string password, DocumentSecurity security, 
            ErrorHandler errorHandler)
        {
            return new PdfDocument(stream, mode, share, password, security, errorHandler);
        }
        protected override PdfBoolean CreateBoolean(Boolean value)
        {
            return new PdfBooleanObject(value);
        }
        protected override PdfInteger CreateInteger(long value)
        {
            return new PdfIntegerObject(value);
        }
        protected override PdfReal CreateReal(double value)
        {
            return new PdfRealObject(value);
        }
        protected override PdfString CreateString(string value)
        {
            return new PdfStringObject(value);
        }
        /// <summary>
        /// Encodes the text as UTF-16 big-endian behind an FE FF byte-order mark by swapping each
        /// little-endian pair from Encoding.Unicode, so "A" gives FE FF 00 41. Null or empty text
        /// gives an empty string with no mark.
        /// </summary>
        protected override PdfString CreateUnicodeString(string text)
        {
            if (text == null || text.Length == 0)
                return new PdfStringObject("");
            byte[] tmp = new byte[2 + 2 * text.Length];
            tmp[0] = 0xFE;
            tmp[1] = 0xFF;
            byte[] x = System.Text.Encoding.Unicode.GetBytes(text);
            for (int i = 0; i < text.Length; i++)
            {
                tmp[2 * i + 2] = x[2 * i + 1];
                tmp[2 * i + 3] = x[2 * i];
            }
            PdfStringObject rv = new PdfStringObject("");
            rv.RawBytes = tmp;
            return rv;
        }
        protected override PdfName CreateNameObject(string value)
        {
            return new PdfNameObject(value);
        }
        protected override PdfArray CreateReference(int capacity)
        {
            return new PdfArrayObject(capacity);
        }
        protected override PdfDictionary CreateDictionary()
        {
            return new PdfDictionaryObject();
        }
        protected override PdfNull CreateNull()
        {
            return PdfNullObject.Instance;
        }
        protected override PdfReference CreateIndirect()
        {
            return new IndirectObject();
        }
        /// <summary>
        /// A missing dictionary is replaced by an empty one. The stream reads a window of length
        /// bytes starting at offset in the source stream.
        /// </summary>
        protected override PdfStream CreateStream(System.IO.Stream stream, long offset, long length, PdfDictionary dictionary, 
            Boolean encoded)
        {
            if (dictionary == null)
                dictionary = CreateDictionary();
            return new PdfStreamObject(new App.Core.SubStream(stream, offset, length), (PdfDictionaryObject)dictionary, encoded);
        }
        protected override PdfStream CreateStream(byte[] data, int offset, int length, Boolean copy, PdfDictionary dictionary, 
            Boolean encoded)
        {
            if (dictionary == null)
                dictionary = CreateDictionary();
            // With copy set, the whole array is cloned before wrapping, so later changes to the
            // caller's array don't reach the stream. Offset and length then select the window.
            if (copy)
                data = (byte[])data.Clone();
            return new PdfStreamObject(new System.IO.MemoryStream(data, offset, length), 
                (PdfDictionaryObject)dictionary, encoded);
        }
    }
}
