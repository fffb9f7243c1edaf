/*
 * Keeps double and int ranges, and points, as views over a flat VertexBuffer in which entry i
 * occupies positions 2i and 2i+1. Each collection builds one slot per pair when it is constructed.
 * A slot copies its two values from the buffer at that moment and afterwards reads its own copy.
 * Its setters update both that copy and the buffer, so writes made straight to the buffer after
 * construction are not seen through existing slots.
 */
using System;
using App.Core;

namespace App.Core {
	internal class DoubleRange {
		protected double MinValue;
		protected double MaxValue;

		public DoubleRange() {
		}

		public DoubleRange(double min, double max) {
			MinValue = min;
			MaxValue = max;
		}

		/**
		 * obtains min
		 */
		public virtual double Min {
			get {
				return MinValue;}
			set { MinValue = value;}
		}

		/**
		 * obtains max
		 */
		public virtual double Max {
			get {
				return MaxValue;}
			set { MaxValue = value; }
		}
	}

	internal class DoubleRangeSlot: DoubleRange {
		private DoubleRangeCollection owner;
		internal int Index;

		internal DoubleRangeSlot(DoubleRangeCollection collection, int index) {
			owner = collection;
			Index = index;
			// Seeds the cached bounds from the buffer pair; for index 3 that is Buffer[6] and
			// Buffer[7].
			base.Min = collection.Buffer[index*2];
			base.Max = collection.Buffer[index*2+1];
		}

		public override double Min {
			get {
				return base.Min;}
			set {
				// Updating the cache and then the buffer keeps the getter and the storage equal
				// after any assignment made through the slot.
				base.Min = value;
				owner.Buffer[Index*2] = value;
			}
		}

		public override double Max {
			get {
				return base.Max;}
			set {
				base.Max = value;
				owner.Buffer[Index*2+1] = value;
			}
		}
	}

	internal class DoubleRangeCollection:System.Collections.ICollection{
		protected internal VertexBuffer Buffer;
		DoubleRangeSlot[] slots;

		public VertexBuffer Storage {
			get {
				return Buffer;
			}
		}

		public DoubleRangeCollection(VertexBuffer source) {
			Buffer = source;
			// Integer division drops an unpaired last value: a buffer of 7 values yields 3 slots,
			// and Buffer[6] belongs to none.
			slots = new DoubleRangeSlot[source.Count/2];
			for (int i = 0; i < slots.Length; i++) {
				slots[i] = new DoubleRangeSlot(this, i);
			}
		}

		/// <summary>
		/// The getter hands out the live slot, so assigning Min or Max on it writes to the buffer.
		/// The setter copies the given bounds into the existing slot instead of replacing it, so
		/// slots already handed out stay attached.
		/// </summary>
		public virtual DoubleRange this[int index] { 
			get { 
				return slots[index];
			}
			set {
				slots[index].Min = value.Min;
				slots[index].Max = value.Max;
			}
		}

		/// <summary>
		/// Copies range by range up to source.Count. A shorter source leaves the remaining ranges
		/// as they were. A longer one makes the indexer throw once i reaches this collection's
		/// Count, after the earlier ranges have already been written.
		/// </summary>
		public virtual DoubleRangeCollection CopyFrom(DoubleRangeCollection source) {
			for (int i = 0; i < source.Count; i++) {
				this[i] = source[i];
			}
			return this;
		}


		public int Count { 
			get { 
				return slots.Length;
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
		/// Enumeration yields the slot objects, whereas CopyTo copies the raw buffer values, two
		/// per range.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() {
			return slots.GetEnumerator();
		}

		public void CopyTo(System.Array array, int index) {
			Buffer.CopyTo(array, index);
		}
	}

	internal class IntRange {
		protected int MinValue;
		protected int MaxValue;

		/**
		 * obtains min
		 */
		public virtual int Min {
			get {
				return MinValue;}
			set { MinValue = value;}
		}

		/**
		 * obtains max
		 */
		public virtual int Max {
			get {
				return MaxValue;}
			set { MaxValue = value; }
		}
	}

	internal class IntRangeSlot: IntRange {
		private IntRangeCollection owner;
		internal int Index;

		internal IntRangeSlot(IntRangeCollection collection, int index) {
			owner = collection;
			Index = index;
			// Buffer values are converted with an explicit int cast when the slot is built; the
			// setters store the int back into the same two positions.
			base.Min = (int) collection.Buffer[index*2];
			base.Max = (int) collection.Buffer[index*2+1];
		}

		public override int Min {
			get {
				return base.Min;}
			set {
				base.Min = value;
				owner.Buffer[Index*2] = value;
			}
		}

		public override int Max {
			get {
				return base.Max;}
			set {
				base.Max = value;
				owner.Buffer[Index*2+1] = value;
			}
		}
	}

	internal class IntRangeCollection:System.Collections.ICollection{
		protected internal VertexBuffer Buffer;
		IntRangeSlot[] slots;

		public VertexBuffer Storage {
			get {
				return Buffer;
			}
		}

		public IntRangeCollection(VertexBuffer source) {
			Buffer = source;
			slots = new IntRangeSlot[source.Count/2];
			for (int i = 0; i < slots.Length; i++) {
				slots[i] = new IntRangeSlot(this, i);
			}
		}

		public virtual IntRange this[int index] { 
			get { 
				return slots[index];
			}
			set {
				slots[index].Min = value.Min;
				slots[index].Max = value.Max;
			}
		}

		public virtual IntRangeCollection CopyFrom(IntRangeCollection source) {
			for (int i = 0; i < source.Count; i++) {
				this[i] = source[i];
			}
			return this;
		}


		public int Count { 
			get { 
				return slots.Length;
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

		public System.Collections.IEnumerator GetEnumerator() {
			return slots.GetEnumerator();
		}

		public void CopyTo(System.Array array, int index) {
			Buffer.CopyTo(array, index);
		}
	}


	/// <summary>
	/// Mirrors the range slots for points: X comes from Source[2i] and Y from Source[2i+1], and
	/// only the PosX and PosY setters write back to Source.
	/// </summary>
	internal class PointSlot: Point {
		private PointCollection owner;
		internal int Index;

		internal PointSlot(PointCollection collection, int index) {
			owner = collection;
			Index = index;
			base.X = collection.Source[index*2];
			base.Y = collection.Source[index*2+1];
		}

		public override double PosX {
			get {
				return base.X;}
			set {
				base.X = value;
				owner.Source[Index*2] = value;
			}
		}

		public override double PosY {
			get {
				return base.Y;
			}
			set {
				base.Y = value;
				owner.Source[Index*2+1] = value;
			}
		}
	}
 }
