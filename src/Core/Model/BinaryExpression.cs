/*
 * Represents an arithmetic node over two parsed values and reduces it to a number, either in a
 * requested unit (GetLength) or in whatever unit the operands produce (Evaluate). A null left side
 * marks a unary form, where only Negate and Add are evaluated and every other operator falls
 * through to NaN. Multiply and Divide evaluate both sides in their own units and scale the result
 * by factors from ExpressionEvaluator.Multiply. Add, Subtract and Remainder instead bring the
 * right side into a single unit before combining. ToString writes the operands around the operator
 * symbol with no spaces, except " mod " for Remainder.
 */
using System;
using System.Text;

namespace Core.Model {
	/// <summary>
	/// Arithmetic expression of two values
	/// </summary>
	internal class BinaryExpression : ParsedValue, CssValue
	{
		private ParsedValue left;
		private ParsedValue right;
		private ArithmeticOperator op;

		public BinaryExpression( ParsedValue leftSide, ParsedValue rightSide, ArithmeticOperator Op ) {
			left = leftSide;
			right = rightSide;
			op = Op;
		}

		//***********************

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			if( left != null ) {
				sb.Append( left.ToString() );
			}
			// Operators without a case here, such as Negate, add no text, so a unary form prints
			// only its operand.
			switch( op ) {
				case ArithmeticOperator.Add:
					sb.Append( '+' );
					break;
				case ArithmeticOperator.Divide:
					sb.Append( '/' );
					break;
				case ArithmeticOperator.Remainder:
					sb.Append( " mod " );
					break;
				case ArithmeticOperator.Multiply:
					sb.Append( '*' );
					break;
				case ArithmeticOperator.Subtract:
					sb.Append( '-' );
					break;
			}
			if( right != null ) {
				sb.Append( right.ToString() );
			}
			return sb.ToString();
		}

		public override bool Equals( object value ) {
			BinaryExpression compLength = value as BinaryExpression;
			if( compLength != null ) {
				// Left is null for unary forms, so it is compared in a null-aware way; two unary
				// expressions match when their right sides and operators match.
				if( left == null ? compLength.left == null : left.Equals( compLength.left ) ) {
					if( ( right.Equals( compLength.right ) ) ) {
						return op == compLength.op;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Combines the same three parts that Equals compares, so equal expressions hash alike; a
		/// null left side contributes 0.
		/// </summary>
		public override int GetHashCode() {
			return (left == null ? 0 : left.GetHashCode()) ^ right.GetHashCode() ^ op.GetHashCode();
		}

		//***********************

		public double GetLength( LengthUnit unit, IMeasureContext context ) {
			// Unary form: only a sign is applied to the right side, which is already measured in
			// the requested unit.
			if( left == null ) {
				if( op == ArithmeticOperator.Negate ) {
					return -right.GetLength( unit, context );
				} else if( op == ArithmeticOperator.Add ) {
					return right.GetLength( unit, context );
				}
			} else {
				switch( op ) {
					// For Add, Subtract and Remainder, both sides are measured directly in the
					// requested unit, so mixed units such as 1in + 2cm combine correctly.
					case ArithmeticOperator.Subtract:
						return left.GetLength( unit, context ) - right.GetLength( unit, context );
					case ArithmeticOperator.Add:
						return left.GetLength( unit, context ) + right.GetLength( unit, context );
					case ArithmeticOperator.Remainder:
						return left.GetLength( unit, context ) % right.GetLength( unit, context );
					// Both sides are evaluated in their own units; the first Multiply call gives a
					// factor and the combined unit in lastUnit, and the second gives the factor
					// from lastUnit to the requested unit.
					case ArithmeticOperator.Multiply: {
							LengthUnit leftUnit, rightUnit, lastUnit;
							return left.Evaluate( out leftUnit, context ) * right.Evaluate( out rightUnit, context ) * ExpressionEvaluator.Multiply( leftUnit, rightUnit, op, out lastUnit, context ) * ExpressionEvaluator.Multiply( lastUnit, unit, context );
						}
					case ArithmeticOperator.Divide: {
							LengthUnit addUnitLength, removeUnit, lastUnitType;
							return left.Evaluate( out addUnitLength, context ) / right.Evaluate( out removeUnit, context ) * ExpressionEvaluator.Multiply( addUnitLength, removeUnit, op, out lastUnitType, context ) * ExpressionEvaluator.Multiply( lastUnitType, unit, context );
						}
				}
			}
			// Reached for unary forms other than Negate and Add, and for operators that the switch
			// does not handle.
			return double.NaN;
		}

		public double Evaluate( out LengthUnit unit, IMeasureContext context ) {
			if( left == null ) {
				if( op == ArithmeticOperator.Negate ) {
					return -right.Evaluate( out unit, context );
				} else if( op == ArithmeticOperator.Add ) {
					return right.Evaluate( out unit, context );
				}
			} else {
				switch( op ) {
					case ArithmeticOperator.Subtract:
						// C# evaluates operands left to right, so left.Evaluate sets unit before
						// right.GetLength reads it; this puts the right side into the left side's
						// unit.
						return left.Evaluate( out unit, context ) - right.GetLength( unit, context );
					case ArithmeticOperator.Add:
						return left.Evaluate( out unit, context ) + right.GetLength( unit, context );
					case ArithmeticOperator.Remainder:
						return left.Evaluate( out unit, context ) % right.GetLength( unit, context );
					case ArithmeticOperator.Multiply: {
							LengthUnit leftUnit, rightUnit;
							// The combined unit from Multiply is returned through unit, so the
							// caller learns, for example, that a length times a number is still a
							// length.
							return left.Evaluate( out leftUnit, context ) * right.Evaluate( out rightUnit, context ) * ExpressionEvaluator.Multiply( leftUnit, rightUnit, op, out unit, context );
						}
					case ArithmeticOperator.Divide: {
							LengthUnit addUnitLength, removeUnit;
							return left.Evaluate( out addUnitLength, context ) / right.Evaluate( out removeUnit, context ) * ExpressionEvaluator.Multiply( addUnitLength, removeUnit, op, out unit, context );
						}
				}
			}
			// An out parameter must be assigned on every path, so unsupported forms report no unit
			// along with NaN.
			unit = LengthUnit.None;
			return double.NaN;
		}

		/// <summary>
		/// Reports Length whatever the operator is, so callers treat every expression as a length.
		/// </summary>
		public int Type {
			get {
				return ValueTypes.Length;
			}
		}
	}
}
