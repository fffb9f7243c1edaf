/*
 * Holds a fixed-length array of doubles and exposes it as an ICollection, with implicit
 * conversions to and from double[] and from a single double. The length is set at construction and
 * never changes. CopyFrom overwrites values in place and requires equal lengths. The indexer is
 * virtual, and CopyFrom writes through it, so a subclass that overrides the indexer sees every
 * value copied in that way. The ICollection members pass straight to the inner array.
 */
using System;
using System.Collections;

namespace App.Core {
    internal class VertexBuffer : ICollection {
        protected double[] Buffer;

        public VertexBuffer(int size) {
            Buffer = new double[size];
        }

        /// <summary>
        /// The new array gets the source's length first, so the length check inside CopyFrom always
        /// passes here.
        /// </summary>
        public VertexBuffer(VertexBuffer source) {
            Buffer = new double[source.Count];
            CopyFrom(source);
        }

        /// <summary>
        /// Copies element by element; for example, {1, 2, 3} becomes a buffer whose Count is 3.
        /// </summary>
        public static implicit operator VertexBuffer(double[] source) {
            VertexBuffer result = new VertexBuffer(source.Length);
            for (int i = 0; i < source.Length; i++) {
                result[i] = source[i];
            }
            return result;
        }

        /// <summary>
        /// Wraps one number as a one-element buffer, so a single value can be passed where a buffer
        /// is expected, as CalGrayColorSpace does with gamma.
        /// </summary>
        public static implicit operator VertexBuffer(double source) {
            VertexBuffer result = new VertexBuffer(1);
            result[0] = source;
            return result;
        }

        public static implicit operator double[](VertexBuffer source) {
            double[] result = new double[source.Count];
            for (int i = 0; i < source.Count; i++) {
                result[i] = source[i];
            }
            return result;
        }

        /// <summary>
        /// Throws ArithmeticException when Count differs, before any element changes; otherwise
        /// copies each element through the indexer and returns this for chaining.
        /// </summary>
        public VertexBuffer CopyFrom(VertexBuffer source) {
            if (Count != source.Count) {
                throw new ArithmeticException("Sizes of arrays must match");
            }
            for (int i = 0; i < source.Count; i++) {
                this[i] = source[i];
            }
            return this;
        }

        public VertexBuffer CopyFrom(double[] source) {
            if (Count != source.Length) {
                throw new ArithmeticException("Sizes of arrays must match");
            }
            for (int i = 0; i < source.Length; i++) {
                this[i] = source[i];
            }
            return this;
        }

        /// <summary>
        /// Virtual so that subclasses can act on writes; an index outside 0 to Count-1 throws from
        /// the array access.
        /// </summary>
        public virtual double this[int index] {
            get {
                return Buffer[index];
            }

            set {
                Buffer[index] = value;
            }
        }

        public int Count {
            get {
                return Buffer.Length;
            }
        }

        public bool IsSynchronized {
            get {
                return Buffer.IsSynchronized;
            }
        }

        public object SyncRoot {
            get {
                return Buffer.SyncRoot;
            }
        }

        /// <summary>
        /// Enumerates the inner array directly, yielding boxed doubles without going through the
        /// indexer.
        /// </summary>
        public IEnumerator GetEnumerator() {
            return Buffer.GetEnumerator();
        }

        public void CopyTo(Array array, int index) {
            Buffer.CopyTo(array, index);
        }
    }
}
