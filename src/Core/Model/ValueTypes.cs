/*
 * Holds the negative type numbers that value classes return from Type; the private constructor
 * means the class only carries constants.
 */
using System;

namespace Core.Model {
	/// <summary>
	/// Value type numbers
	/// </summary>
	internal sealed class ValueTypes {

		//************************
		//  Constant
		//************************

		public const int Length = -1;
		public const int Character = -2;
		public const int Color = -3;
		public const int String = -4;
		public const int Integer = -5;
		public const int Number = -6;
		public const int List = -7;
		public const int Composit = -8;
		public const int Uri = -9;

		//************************
		//  private interface
		//************************

		private ValueTypes() {
		}
	}
}
