using System;

namespace App.Core {
	/// <summary>
	/// A writing mode: the inline progression direction (Kind) and the block progression direction
	/// (Base), each an Alignment2 read as a direction on the page: Start is left-to-right, Center
	/// right-to-left, End top-to-bottom and Justify bottom-to-top. There is one instance for each
	/// of the eight valid pairs, so two directions are equal exactly when they are the same
	/// object. The axes are unit vectors in page coordinates, with the Y axis pointing up.
	/// </summary>
	internal sealed class BidiDirection {
		private static readonly BidiDirection[] modes = new BidiDirection[25];

		public static readonly BidiDirection LeftToRight = Resolve(Alignment2.Start, Alignment2.End);

		private Alignment2 kind;
		private Alignment2 baseKind;

		private BidiDirection(Alignment2 kind, Alignment2 baseKind) {
			this.kind = kind;
			this.baseKind = baseKind;
		}

		/// <summary>
		/// The writing mode with the given inline progression and block progression; null when
		/// both run along the same axis or either is not a direction.
		/// </summary>
		public static BidiDirection Resolve(Alignment2 kind, Alignment2 baseKind) {
			if(!IsDirection(kind) || !IsDirection(baseKind) || IsVerticalKind(kind) == IsVerticalKind(baseKind))
				return null;
			int index = (int)kind * 5 + (int)baseKind;
			lock(modes) {
				if(modes[index] == null)
					modes[index] = new BidiDirection(kind, baseKind);
				return modes[index];
			}
		}

		public static BidiDirection Rotate(BidiDirection direction, int angle) {
			int turns = ((angle / 90) % 4 + 4) % 4;
			Alignment2 kind = direction.kind;
			Alignment2 baseKind = direction.baseKind;
			for(int i = 0; i < turns; i++) {
				kind = Turn(kind);
				baseKind = Turn(baseKind);
			}
			return Resolve(kind, baseKind);
		}

		private static Alignment2 Turn(Alignment2 kind) {
			switch(kind) {
				case Alignment2.Start: return Alignment2.Justify;
				case Alignment2.Justify: return Alignment2.Center;
				case Alignment2.Center: return Alignment2.End;
				default: return Alignment2.Start;
			}
		}

		private static bool IsDirection(Alignment2 kind) {
			return kind >= Alignment2.Start && kind <= Alignment2.Justify;
		}

		private static bool IsVerticalKind(Alignment2 kind) {
			return kind == Alignment2.End || kind == Alignment2.Justify;
		}

		private static DoublePoint AxisOf(Alignment2 kind) {
			switch(kind) {
				case Alignment2.Start: return new DoublePoint(1, 0);
				case Alignment2.Center: return new DoublePoint(-1, 0);
				case Alignment2.End: return new DoublePoint(0, -1);
				default: return new DoublePoint(0, 1);
			}
		}

		/// <summary>
		/// The inline progression direction.
		/// </summary>
		public Alignment2 Kind {
			get { return kind; }
		}

		/// <summary>
		/// The block progression direction.
		/// </summary>
		public Alignment2 Base {
			get { return baseKind; }
		}

		public bool IsRightToLeft {
			get { return kind == Alignment2.Center; }
		}

		public bool IsHorizontal {
			get { return !IsVerticalKind(kind); }
		}

		public bool IsVertical {
			get { return IsVerticalKind(kind); }
		}

		public DoublePoint InlineAxis {
			get { return AxisOf(kind); }
		}

		public DoublePoint BlockAxis {
			get { return AxisOf(baseKind); }
		}

		public override string ToString() {
			return kind + "-" + baseKind;
		}
	}
}
