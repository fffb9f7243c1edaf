/*
 * Wraps a System.Drawing.Color as a style value that is compared and hashed by the colour alone.
 */
using System;
using System.Text;

namespace Core.Model {
	/// <summary>
	/// Colour value
	/// </summary>
	internal class ColorValue : CssValue {

		private System.Drawing.Color color;

		public ColorValue( System.Drawing.Color color ) {
			this.color = color;
		}

		public System.Drawing.Color Color {
			get {
				return color;
			}
		}

		//***********************

		public override string ToString() {
			StringBuilder sb = new StringBuilder( "rgb(" );
			// Alpha is written only when the colour is not fully opaque, and it comes first:
			// opaque red prints "rgb(255,0,0)", while the same red at alpha 128 prints
			// "rgb(128,255,0,0)".
			if( color.A != 255 ) {
				sb.Append( color.A );
				sb.Append( ',' );
			}
			sb.Append( color.R );
			sb.Append( ',' );
			sb.Append( color.G );
			sb.Append( ',' );
			sb.Append( color.B );
			sb.Append( ')' );
			return sb.ToString();
		}

		public override bool Equals( object value ) {
			ColorValue other = value as ColorValue;
			return other != null && color.Equals( other.color );
		}

		public override int GetHashCode() {
			return color.GetHashCode();
		}

		public int Type {
			get {
				return ValueTypes.Color;
			}
		}
	}
}
