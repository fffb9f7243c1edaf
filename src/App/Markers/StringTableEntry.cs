/*
 * Represents one entry of a byte table held in a PDF string, copying count bytes from data,
 * starting at offset, into the buffer. Writes update the copy and also replace one character of
 * the string's value, so the string and the buffer stay in step.
 */
using System;

namespace App.Markers {
    internal class StringTableEntry : App.Core.VertexBuffer {
        private PdfString source;
        private int componentCount;

        /// <summary>
        /// The entry's index in the table; in this class it is used only to find its character on
        /// write.
        /// </summary>
        internal int Position;

        internal StringTableEntry(PdfString text, int position, int count, byte[] data, int offset) : base(count) {
            Position = position;
            componentCount = count;
            source = text;
            for (int i = 0; i < count; i++) {
                Buffer[i] = data[i + offset];
            }
        }

        public override double this[int component] {
            get {
                return base[component];
            }

            // Replaces one character. For example, Position 1, count 4, component 2 gives index 6.
            // Each byte maps to the character with the same code (0-255).
            set {
                base[component] = value;
                string text = source.Value;
                byte[] bytes;
                byte[] singleByte = new byte[] {(byte)value};
                bytes = singleByte;
                // Text before and after that index is kept. If the index is not inside the text,
                // the second Substring throws ArgumentOutOfRangeException after the buffer has
                // already changed.
                text = text.Substring(0, Position * componentCount + component) + (char)bytes[0] + text.Substring(Position * componentCount + component + 1);
                source.Value = text;
            }
        }
    }
}
