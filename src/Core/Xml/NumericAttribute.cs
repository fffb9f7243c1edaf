using System;

namespace Core.Xml
{
	/// <summary>
	/// A number with its unit, as written in an attribute (type -1). Apply resolves it to points:
	/// absolute units convert directly, em through the context's font size and % against the
	/// reference length; a unitless number stays a number.
	/// </summary>
	internal class NumericAttribute : IXmlAttribute
	{
		public enum LengthKind
		{
			None,
			Point,
			Millimeter,
			Centimeter,
			Inch,
			Pica,
			Pixel,
			Em,
			Percent,
		}

		private double value;
		private LengthKind unit;

		public NumericAttribute( double value, LengthKind unit )
		{
			this.value = value;
			this.unit = unit;
		}

		public double Value
		{
			get { return value; }
		}

		public LengthKind Unit
		{
			get { return unit; }
		}

		/// <summary>
		/// Points in one unit of an absolute kind; NaN for em and %, which need a context.
		/// </summary>
		public static double GetPoints( LengthKind unit )
		{
			switch( unit )
			{
				case LengthKind.None:
				case LengthKind.Point: return 1;
				case LengthKind.Millimeter: return 72 / 25.4;
				case LengthKind.Centimeter: return 72 / 2.54;
				case LengthKind.Inch: return 72;
				case LengthKind.Pica: return 12;
				case LengthKind.Pixel: return 0.75;
				default: return double.NaN;
			}
		}

		/// <summary>
		/// The value in points (a unitless number as it stands); NaN while it is still relative.
		/// </summary>
		public double Measure()
		{
			return value * GetPoints( unit );
		}

		public int Type
		{
			get { return -1; }
		}

		public IXmlAttribute Convert( IXmlContext context )
		{
			return this;
		}

		/// <summary>
		/// Resolves to points: a percentage of reference (NaN when the reference is), em through
		/// the context (NaN without one).
		/// </summary>
		public NumericAttribute Apply( IXmlContext context, double reference )
		{
			switch( unit )
			{
				case LengthKind.None:
					return this;
				case LengthKind.Percent:
					return new NumericAttribute( value * reference / 100, LengthKind.Point );
				case LengthKind.Em:
					if( context == null )
						return new NumericAttribute( double.NaN, LengthKind.None );
					NumericAttribute resolved = this;
					context.Resolve( ref resolved );
					if( resolved.unit == LengthKind.Em || resolved.unit == LengthKind.Percent )
						return new NumericAttribute( double.NaN, LengthKind.None );
					return resolved.Apply( context, reference );
				default:
					return new NumericAttribute( Measure(), LengthKind.Point );
			}
		}

		/// <summary>
		/// As Apply with the reference length taken from the context's value of enclosure.
		/// </summary>
		public NumericAttribute Apply( IXmlContext context, QualifiedName enclosure )
		{
			return Apply( context, context == null ? double.NaN : context.GetDouble( enclosure ) );
		}

		/// <summary>
		/// As Apply against enclosure, falling back to the value of point when enclosure has none.
		/// </summary>
		public NumericAttribute Apply( IXmlContext context, QualifiedName enclosure, QualifiedName point )
		{
			double reference = context == null ? double.NaN : context.GetDouble( enclosure );
			if( double.IsNaN( reference ) && context != null )
				reference = context.GetDouble( point );
			return Apply( context, reference );
		}

		public double Measure( IXmlContext context, QualifiedName enclosure )
		{
			return Apply( context, enclosure ).Measure();
		}

		/// <summary>
		/// Numbers are compatible with numbers of the same unit.
		/// </summary>
		public bool IsCompatible( IXmlAttribute other )
		{
			NumericAttribute number = other as NumericAttribute;
			return number != null && number.unit == unit;
		}

		public override string ToString()
		{
			return value.ToString( System.Globalization.CultureInfo.InvariantCulture ) + GetUnitName( unit );
		}

		private static string GetUnitName( LengthKind unit )
		{
			switch( unit )
			{
				case LengthKind.Point: return "pt";
				case LengthKind.Millimeter: return "mm";
				case LengthKind.Centimeter: return "cm";
				case LengthKind.Inch: return "in";
				case LengthKind.Pica: return "pc";
				case LengthKind.Pixel: return "px";
				case LengthKind.Em: return "em";
				case LengthKind.Percent: return "%";
				default: return "";
			}
		}
	}
}
