using System;

namespace Core.Model {
	/// <summary>
	/// Value carrying only its type number
	/// </summary>
	internal class IntValue : CssValue {

		private int type;

		/// <summary>
		/// The value carries nothing beyond its type number.
		/// </summary>
		public IntValue( int type ) {
			this.type = type;
		}

		public int Type {
			get {
				return type;
			}
		}
	}
}
