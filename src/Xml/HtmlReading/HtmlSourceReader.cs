namespace Xml.HtmlReading
{
    using System;
    using System.Text;
    using System.IO;
    using System.Xml;
    
    /// <summary>
    /// Implement TextReader class. It supports "reading character - by - character".
    /// 
    /// Reads from stream character by character with correct encoding. We can't load 
    /// data chunk - by - chunk... because of tag parsing.
    /// </summary>
    internal class HtmlSourceReader : System.IO.TextReader
    {
        // Basics
        Decoder decoder;
        Stream stream;

        // byte-buffers
        byte[] preamble;
        byte[] byteBuffer;
        char[] charBuffer;

        // progress-variables
        int preamblePosition;
        int charCount;
        int charPosition;

        /// <summary>
        /// Open stream. Find look for enconding. 
        /// </summary>
        /// <param name="stream">Input stream</param>
        /// <exception cref="ArgumentNullException">Stream can't be null.</exception>
        /// <exception cref="ArgumentException">Can't load stream.</exception>
        public HtmlSourceReader(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            this.stream = stream;

            // Load first 4 bytes and try to detect encoding.
            preamble = new byte[4];
            // Inputs shorter than 4 bytes are rejected, because the byte-order-mark check needs
            // all four.
            if (stream.Read(preamble, 0, 4) < 4)
            {
                throw new ArgumentException("Invalid stream.");
            }
            // preamblePosition receives the index of the first preamble byte after any detected
            // byte-order mark. Bytes before it are skipped.
            var encoding = Core.Model.EncodingDetector.Detect(this.preamble, true, out preamblePosition);

            // We have to create decoders first!
            if (encoding == null)
            {
                // With no detected encoding the input is decoded as UTF-8.
                decoder = Encoding.UTF8.GetDecoder();
            }
            else
            {
                decoder = encoding.GetDecoder();
            }
            // Decoding takes a single byte per step; the char buffer holds up to a surrogate pair.
            charBuffer = new char[2];
            byteBuffer = new byte[1];
        }

        /// <summary>
        /// Read next character from input stream.
        /// </summary>
        /// <returns>Character. Empty, if no character!</returns>
        public char ReadChar()
        {
            if (charPosition < charCount)
            {
                return charBuffer[charPosition++];
            }
            int count = 0;
            // A decoder returns 0 chars while a multi-byte sequence is incomplete, so bytes are
            // fed until a char is produced.
            while (count == 0)
            {
                // The 4 buffered preamble bytes must be decoded before any new byte is read from
                // the stream, to keep the order.
                if (preamblePosition > 3)
                {
                    int value = stream.ReadByte();
                    if (value == -1)
                    {
                        // End of stream is signalled as '\0', so a real NUL character in the input
                        // looks the same as the end.
                        return '\0';
                    }
                    byteBuffer[0] = (byte)value;
                    count = decoder.GetChars(byteBuffer, 0, 1, charBuffer, 0);
                }
                else
                {
                    count = decoder.GetChars(preamble, preamblePosition, 1, charBuffer, 0);
                    preamblePosition++;
                }
            }
            charCount = count;
            charPosition = 1;
            return charBuffer[0];
        }

        /// <summary>
        /// Decoder used in that stream. 
        /// </summary>
        public Decoder Decoder
        {
            get
            {
                return decoder;
            }
            set
            {
                decoder = value;
            }
        }

        /// <summary>
        /// Close stream. Clear resources.
        /// </summary>
        public override void Close()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clear resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && stream != null)
                {
                    stream.Close();
                }
            }
            finally
            {
                // Nulling the stream makes a second Close or Dispose a no-op.
                if (stream != null)
                {
                    stream = null;
                    decoder = null;
                    byteBuffer = null;
                    preamble = null;
                    charBuffer = null;

                    base.Dispose(disposing);
                }
            }
        }

        public override int Peek()
        {
            throw new NotImplementedException("this method can't be invoked.");
        }

        /// <summary>
        /// At end of stream this returns -1.
        /// </summary>
        public override int Read()
        {
            char ch = ReadChar();
            return ch == '\0' ? -1 : ch;
        }

        public override int Read(char[] buffer, int index, int count)
        {
            if (stream == null)
            {
                throw new ObjectDisposedException("HTMLSourceReader");
            }
            int i;
            // Stops early at '\0' and returns the count copied so far, which is 0 at end of
            // stream.
            for (i = 0; i < count; i++)
            {
                char ch = ReadChar();
                if (ch == '\0')
                {
                    break;
                }
                buffer[index + i] = ch;
            }
            return i;
        }

        public override string ReadToEnd()
        {
            StringBuilder result = new StringBuilder();
            char ch;
            while ((ch = ReadChar()) != '\0')
            {
                result.Append(ch);
            }
            return result.ToString();
        }


        public override int ReadBlock(char[] buffer, int index, int count)
        {
            return Read(buffer, index, count);
        }

        public override string ReadLine()
        {
            StringBuilder result = new StringBuilder();
            char ch;
            while ((ch = ReadChar()) != '\0')
            {
                // Only '\n' ends a line. A preceding '\r' stays in the result.
                if (ch == '\n')
                {
                    break;
                }
                result.Append(ch);
            }
            if (ch == '\0' && result.Length == 0)
            {
                return null;
            }
            return result.ToString();
        }
    }
}
