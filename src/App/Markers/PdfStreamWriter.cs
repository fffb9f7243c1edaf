using System;
using System.IO;
using System.Globalization;
using System.Collections;

namespace App.Markers {
    ///<summary>Implements writing PDF objects into a stream</summary>
    internal class PdfWriter {
        ///<summary>The underlying stream (where bytes are going to be written). Although the OutputStream property is provided for access to underlying stream, direct usage of this stream is strongly discouraged.</summary>
        private Stream baseStream;
        ///<summary>This delegate supplies a new indirect object reference whenever one is needed.</summary>
        public PdfWriter.ReferenceFactory ReferenceSource;
        ///<summary>This object is required to write strings and operators to the underlying stream because underlying stream has no method to actually write .NET strings. However, direct usage of this object is same as with OutputStream object.</summary>
        private StreamWriter writer;

        ///<summary>If this object is not null, then it is used to encrypt strings and streams.</summary>
        public IEncryptor encryptor;

        ///<summary>Format information for writing of double values.</summary>
        private NumberFormatInfo realFormat = new NumberFormatInfo();

        ///<summary>Creates PdfWriter and initializes some necessary format constraints.</summary>
        public PdfWriter() {
            // The "." separator and six decimals drive the "{0:F}" format in WriteReal, whatever
            // the current culture is.
            realFormat.NumberDecimalSeparator = ".";
            realFormat.NumberDecimalDigits = 6;
        }

        ///<summary>Flushes underlying StreamWriter and Stream</summary>
        public void Flush() {
            // The StreamWriter is flushed first so that its buffered text reaches the stream
            // before the stream itself is flushed.
            writer.Flush();
            baseStream.Flush();
        }

        ///<summary>Returns current position in the underlying stream after flushing underlying StreamWriter.</summary>
        public long Position {
            get {
                // Buffered text must be flushed first, or the position would lag behind what has
                // already been written.
                writer.Flush();
                return baseStream.Position;
            }
        }
        
        ///<summary>Initializes the PdfWriter by associating it with specified Stream.</summary>
        ///<param name="stream">The stream to associate with PdfWriter.</param>
        public void AttachStream(Stream stream) {
            baseStream = stream;
            // The default StreamWriter encoding is UTF-8 without a byte order mark, so text
            // outside ASCII is written as multi-byte sequences.
            writer = new StreamWriter(stream);
        }

        ///<summary>Detaches the Stream from PdfWriter returning this stream.</summary>
        public Stream DetachStream() {
            Stream detached = baseStream;
            // The StreamWriter is dropped without a flush, so call Flush first if text may still
            // be buffered.
            writer = null;
            baseStream = null;
            return detached;
        }
        ///<summary>An underlying Stream that is associated with this PdfWriter.</summary>
        ///<remarks>Although this Stream can be used directly to write objects, it is strongly discouraged to do so. Instead, use WriteRaw(string), or use specific functions to write different kinds of PDF objects.</remarks>
        public Stream OutputStream {
            get {
                return baseStream;
            }
        }
        
        ///<summary>Writes PDF code string to the underlying stream</summary>
        ///<param name="value">The string to write</param>
        public void WriteRaw(string value) {
            writer.Write(value);
        }
        
        ///<summary>Writes end-of-line (carriage return) to the underlying stream</summary>
        public void WriteNewline() {
            // A lone carriage return is the end-of-line here; WriteStream and WriteXrefTable add a
            // line feed where CR LF is needed.
            writer.Write("\r");
        }

        ///<summary>Writes a space to the underlying stream</summary>
        public void WriteSpace() {
            writer.Write(" ");
        }

        ///<summary>Writes specified PDF object to the underlying stream, followed by a delimiter space.</summary>
        ///<param name="obj">The PDF object to write</param>
        public void WriteObjectSpace(Object obj) {
            Write(obj);
            WriteSpace();
        }

        ///<summary>Writes specified PDF object to the underlying stream, followed by an end-of-line.</summary>
        ///<param name="obj">The PDF object to write</param>
        public void WriteObjectNewline(Object obj) {
            Write(obj);
            WriteNewline();
        }

        ///<summary>Writes PDF object to the underlying stream.</summary>
        ///<param name="obj">The PDF object to write</param>
        public void Write(Object obj) {
            // A null obj throws NullReferenceException. The exact type tests below match only int,
            // long, double, bool and string, and a value of any other type writes nothing.
            Type objtype = obj.GetType();

            if (obj is PdfObject) {
                PdfItem item = (PdfItem)obj;
                switch (item.ObjectType) {
                case PdfObjectType.Array:
                    WriteArray((PdfArray)(object)item);
                    break;
                case PdfObjectType.Boolean:
                    WriteBoolean((PdfBoolean)(object)item);
                    break;
                case PdfObjectType.Dictionary:
                    WriteDictionary((PdfDictionary)(object)item);
                    break;
                case PdfObjectType.Real:
                    WriteReal((PdfReal)(object)item);
                    break;
                case PdfObjectType.Integer:
                    WriteInteger((PdfInteger)(object)item);
                    break;
                case PdfObjectType.Name:
                    WriteName((PdfName)(object)item);
                    break;
                case PdfObjectType.Null:
                    WriteNull();
                    break;
                case PdfObjectType.String:
                    WriteString((PdfString)(object)item);
                    break;
                case PdfObjectType.Stream:
                    WriteStream((PdfStream)(object)item);
                    break;
                default:
                    throw new PdfException("Invalid PDF object type");
                }
            } else if (obj is PdfReference) {
                WriteReference((PdfReference)obj);
            } else if (objtype == typeof(string)) {
                WriteString((string)obj);
            } else if (objtype == typeof(int)) {
                // An int is widened to long so both sizes share one writer.
                WriteInteger((long)(int)obj);
            } else if (objtype == typeof(long)) {
                WriteInteger((long)obj);
            } else if (objtype == typeof(double)) {
                WriteReal((double)obj);
            } else if (objtype == typeof(bool)) {
                WriteBoolean((bool)obj);
            }
        }

        ///<summary>Writes PDF string object to the underlying stream.</summary>
        ///<param name="value">The PdfString that is going to be written</param>
        public void WriteString(PdfString value) {
            byte[] data = value.Bytes;

            PdfItem rootParent = value;
            // Walk up to the nearest indirect ancestor, whose object number and generation key the
            // encryption. A string with no indirect ancestor is written unencrypted.
            while (!rootParent.IsIndirect) {
                rootParent = rootParent.Parent;
                if (rootParent == null) {
                    break;
                }
            }
            if (encryptor != null && rootParent != null) {
                data = encryptor.EncryptString(value, rootParent.Reference.ObjectNumber, rootParent.Reference.Generation);
            }

            // PdfString content is always written in hex form, so encrypted bytes need no
            // escaping.
            WriteHexBytes(data, 0, data.Length, true);
        }
        ///<summary>Writes PdfName object to the underlying stream.</summary>
        ///<param name="value">The PdfName that is going to be written</param>
        public void WriteName(PdfName value) {
            WriteName(value.Value);
        }
        ///<summary>Writes PdfInteger object to the underlying stream.</summary>
        ///<param name="value">The PdfInteger that is going to be written</param>
        public void WriteInteger(PdfInteger value) {
            WriteInteger(value.Value);
        }
        ///<summary>Writes PdfReal object to the underlying stream, using culture-neutral format.</summary>
        ///<param name="value">The PdfReal that is going to be written</param>
        public void WriteReal(PdfReal value) {
            WriteReal(value.Value);
        }
        ///<summary>Writes PdfBoolean object to the underlying stream.</summary>
        ///<param name="value">The PdfBoolean that is going to be written</param>
        public void WriteBoolean(PdfBoolean value) {
            WriteBoolean(value.Value);
        }
        ///<summary>Writes PdfDictionary object to the underlying stream.</summary>
        ///<param name="value">The PdfDictionary that is going to be written</param>
        ///<remarks>PdfDictionary is written with its leading and trailing delimiters</remarks>
        public void WriteDictionary(PdfDictionary value) {
            BeginDictionary();
            foreach (DictionaryEntry entry in value) {
                WriteObjectSpace(entry.Key);
                // Each key is followed by a space and each value by an end-of-line, e.g. "<</Count
                // 3\r>>".
                WriteObjectNewline(entry.Value);
            }
            EndDictionary();
        }
        ///<summary>Writes PdfArray object to the underlying stream.</summary>
        ///<param name="value">The PdfArray that is going to be written</param>
        ///<remarks>PdfArray is written with its leading and trailing delimiters</remarks>
        public void WriteArray(PdfArray value) {
            BeginArray();
            foreach (object element in value) {
                // Every element, including the last, is followed by a space, e.g. "[1 2 ]".
                WriteObjectSpace(element);
            }
            EndArray();
        }
        ///<summary>Writes a PDF null to the underlying stream.</summary>
        public void WriteNull() {
            writer.Write("null");
        }
        ///<summary>Writes PdfStream object to the underlying Stream.</summary>
        ///<param name="value">The PdfStream that is going to be written</param>
        ///<remarks>PdfStream will be encrypted if an encryptor is provided</remarks>
        public void WriteStream(PdfStream value) {
            WriteObjectNewline(value.Dictionary);
            WriteRaw("stream");
            WriteNewline();
            // PDF requires CR LF or LF after "stream", never a CR alone, so a line feed follows
            // the CR written above.
            WriteRaw("\n");
            // An external stream gets only its dictionary and an empty body.
            if (!value.IsExternal) {
                byte[] buffer = new byte[4096];
                Stream dataStream = value.GetDataStream();
                if (encryptor != null) {
                    // Stream data is keyed by the stream's own reference, so the stream must
                    // already have one when an encryptor is set.
                    dataStream = encryptor.EncryptStream(dataStream, value.Reference.ObjectNumber, value.Reference.Generation);
                }

                int nRead = 0;
                // Text buffered in the StreamWriter must reach the stream before raw bytes are
                // written directly, or it would land after the data.
                this.writer.Flush();
                while ((nRead = dataStream.Read(buffer, 0, buffer.Length)) != 0) {
                    this.baseStream.Write(buffer, 0, nRead);
                }
            }
            WriteNewline();
            WriteRaw("endstream");
        }
        ///<summary>Writes PdfReference object in a form "number number R" to the underlying stream.</summary>
        ///<param name="reference">The PdfReference to write</param>
        public void WriteReference(PdfReference reference) {
            WriteInteger((long)reference.ObjectNumber);
            WriteSpace();
            WriteInteger((long)reference.Generation);
            WriteSpace();
            writer.Write("R");
        }

        /// <summary>
        /// Writes one cross-reference subsection: a header "first count", then count entries taken
        /// from entries[start] onward and numbered from object first.
        /// </summary>
        public void WriteXrefTable(System.Collections.ArrayList entries, int start, int first, int count) {
            WriteObjectSpace((object)first);
            this.Write((object)count);
            WriteNewline();
            for (int index = start; index < start + count; index++) {
                XrefEntry e = (XrefEntry)entries[index];
                // Each entry is 20 bytes: a 10-digit offset, a space, a 5-digit generation, a
                // space, f or n, then CR LF, e.g. "0000000017 00000 n\r\n".
                this.WriteInteger(e.Offset, 10);
                WriteSpace();
                this.WriteInteger((long)e.Generation, 5);
                WriteSpace();
                // Status 0 marks a free entry, and any other value is written as in use.
                if (e.Status == 0) {
                    this.WriteRaw("f");
                } else {
                    this.WriteRaw("n");
                }
                WriteNewline();
                // This completes the two-byte CR LF that keeps every entry at 20 bytes.
                this.WriteRaw("\n");
            }
        }
        
        /// <summary>
        /// Writes a literal string: only parentheses and backslash are escaped, and no encryption
        /// is applied on this path.
        /// </summary>
        public void WriteString(string value) {
            writer.Write("(");
            foreach (char ch in value) {
                switch (ch) {
                case '(':
                    writer.Write("\\(");
                    break;
                case ')':
                    writer.Write("\\)");
                    break;
                case '\\':
                    writer.Write("\\\\");
                    break;
                default:
                    writer.Write(ch);
                    break;
                }
            }
            writer.Write(")");
        }

        ///<summary>Writes string to the underlying Stream as a PDF string object using hex notation (like "&lt;AAFF002C&gt;")</summary>
        ///<param name="value">The string that is going to be written</param>
        public void WriteHexString(string value) {
            writer.Write("<");
            string hexFormat = "X2";
            foreach (char ch in value) {
                if (ch > 0xFF) {
                    hexFormat = "X4";
                }
            }
            // Text with any char above 0xFF is written as UTF-16BE after the FE FF mark, so
            // readers take it as Unicode text.
            if (hexFormat == "X4") {
                writer.Write("FEFF");
            }
            foreach (char ch in value) {
                // Every char gets two digits, or four for all chars once any char is above 0xFF,
                // e.g. 0x4E2D gives "4E2D" and 0x41 then gives "0041".
                writer.Write("{0:S}", ((int)ch).ToString(hexFormat));
            }
            writer.Write(">");
        }
        
        public void WriteHexBytes(byte[] data, int offset, int count, bool delimit) {
            if (delimit) {
                writer.Write("<");
            }
            // There are two ASCII hex digits per byte; a count of 0 writes just "<>" when
            // delimited.
            byte[] buf = new byte[count * 2];
            int dstOffset = 0;
                byte ch;
                byte b;
            for (int srcOffset = offset; srcOffset < offset + count; ++srcOffset) {
                b = data[srcOffset];
                // A nibble becomes an uppercase hex digit, e.g. byte 0xAF gives 'A' (10 + 'A' -
                // 10) then 'F'.
                ch = (byte)(b >> 4);
                if (ch < 10) {
                    ch += (int)'0';
                } else {
                    ch += 'A' - 10;
                }
                buf[dstOffset++] = ch;
                
                ch = (byte)(b & 0x0F);
                if (ch < 10) {
                    ch += (int)'0';
                } else {
                    ch += 'A' - 10;
                }
                buf[dstOffset++] = ch;
            }
            // Buffered text, including the opening "<", must reach the stream before the raw bytes
            // are written.
            writer.Flush();
            baseStream.Write(buf, 0, dstOffset);
            if (delimit) {
                writer.Write(">");
            }
        }
        
        ///<summary>Writes PdfName object to the underlying Stream.</summary>
        ///<param name="value">The PdfName that is going to be written</param>
        ///<remarks>The name is validated first; characters outside the printable range are written as #XX escapes</remarks>
        public void WriteName(string value) {
            // Validation runs before anything is written, so a rejected name leaves no partial
            // output.
            Exception error = NameValidator.Validate(value);
            if (error != null) {
                throw error;
            }

            writer.Write("/");
            foreach (char ch in value) {
                // Characters outside '!'..'~' are escaped as #XX, e.g. a space becomes "#20".
                if ((ch < '!') || (ch > '~')) {
                    writer.Write("#{0:S}", ((int)ch).ToString("X2"));
                } else {
                    writer.Write(ch);
                }
            }
        }
        ///<summary>Writes bool value as a PDF object to the Stream</summary>
        ///<param name="value">The bool value that is going to be written</param>
        public void WriteBoolean(bool value) {
            if (value) {
                this.WriteRaw("true");
            } else {
                this.WriteRaw("false");
            }
        }
        ///<summary>Writes an integer in decimal notation</summary>
        ///<param name="value">The integer that is going to be written</param>
        ///<remarks>The value is written in decimal, using the default current culture.</remarks>
        public void WriteInteger(long value) {
            writer.Write("{0:D}", value);
        }
        
        ///<summary>Writes an integer in decimal notation, aligned to the requested digit count</summary>
        ///<param name="value">The integer that is going to be written</param>
        ///<param name="digits">Number of digits to pad to (see remarks)</param>
        ///<remarks>The value is written in decimal, using the default current culture and aligned to at least digits characters. This means that if represented number is smaller than requested number of digits, it is padded with leading zeros, and if represented number is bigger than requested number of digits, no padding is performed.</remarks>
        public void WriteInteger(long value, int digits) {
            // The value is padded with leading zeros up to the requested width, e.g. 17 with 10
            // digits gives "0000000017"; longer numbers are never cut.
            String str = String.Format("{0:D}", value > 0 ? value : -value);
            while (str.Length < digits) {
                str = "0" + str;
            }
            if (value < 0) {
                str = "-" + str.Substring(1);
            }
            writer.Write(str);
        }
        
        ///<summary>Writes a real number using culture-neutral format</summary>
        ///<param name="value">The real number that is going to be written</param>
        ///<exception cref="System.NotFiniteNumberException">System.NotFiniteNumberException is thrown if specified value is infinite or not a number</exception>
        public void WriteReal(double value) {
            // don't write these, it's error there anyway
            if (Double.IsInfinity(value) || Double.IsNaN(value)) {
                // NaN and the infinities have no PDF number form.
                throw new NotFiniteNumberException(String.Format("Can't write {0} to PDF file", value));
            }
            
            // F with six decimals always contains a point, so the trimming loop below stops there
            // at the latest, e.g. 1.5 gives "1.500000" and then "1.5".
            String str = String.Format(realFormat, "{0:F}", value);
            // strip trailing zeros, they take space and don't add anything
            while (str[str.Length - 1] == '0') {
                str = str.Substring(0, str.Length - 1);
            }
            // keep one digit after a trailing point
            if (str[str.Length - 1] == '.') {
                // For example, 2 trims to "2." and becomes "2.0".
                str += "0";
            }
            
            WriteRaw(str);
        }
        
        ///<summary>Writes PDF dictionary leading delimiter</summary>
        public void BeginDictionary() {
            writer.Write("<<");
        }

        ///<summary>Writes PDF dictionary trailing delimiter</summary>
        public void EndDictionary() {
            writer.Write(">>");
        }

        ///<summary>Writes PDF array leading delimiter</summary>
        public void BeginArray() {
            writer.Write("[");
        }

        ///<summary>Writes PDF array trailing delimiter</summary>
        public void EndArray() {
            writer.Write("]");
        }

        ///<summary>Specifies the prototype for the ReferenceSource delegate</summary>
        public delegate PdfReference ReferenceFactory();
    }
    
    internal class XrefEntry {
        public long Offset;
        public int Generation;
        public int ObjectNumber;
        public int Status;
        public bool Dirty;
        public PdfReference Reference;
    }
}
