/*
 * Represents one entry of a byte table kept in a PDF stream, copying its count bytes into the
 * buffer as numbers from 0 to 255. Reads come from that copy. Each write updates the copy and also
 * patches the matching byte in the stream: it reads all the stream's data, changes one byte and
 * sets the data again.
 */
using System;

namespace App.Markers {
    internal class StreamTableEntry : App.Core.VertexBuffer {
        private PdfStream source;
        private int componentCount;

        /// <summary>
        /// The entry's index in the table; in this class it is used only to find its bytes on
        /// write.
        /// </summary>
        internal int Position;

        internal StreamTableEntry(PdfStream stream, int position, int count, byte[] data, int offset) : base(count) {
            Position = position;
            componentCount = count;
            source = stream;
            for (int i = 0; i < count; i++) {
                Buffer[i] = data[offset + i];
            }
        }

        public override double this[int component] {
            get {
                return base[component];
            }

            set {
                base[component] = value;
                System.IO.Stream stream = source.OpenData();
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                stream.Close();
                // Entry Position starts at Position * componentCount; for example, Position 2 with
                // three components and component 1 gives index 7. The value is cast to byte before
                // it is stored.
                data[Position * componentCount + component] = (byte)value;
                // The new data is a non-writable MemoryStream over the patched array.
                source.SetData(new System.IO.MemoryStream(data, false));
            }
        }
    }
}
