/*
 * Declares a filter delegate over font FilterArgs and a visitor over font faces. Also declares a
 * color contract whose components belong to a profile that gives their count and name, with alpha,
 * complement, inverse and RGB conversion.
 */
namespace Reader.Drawing
{
	internal delegate bool FilterPredicate( App.Drawing.FontSettings.FilterArgs args );

	internal delegate void FontVisitor( App.Drawing.Charting.IFontFace font );
}

namespace Reader.Drawing.Colors
{
	internal interface IColor
	{
		IColorProfile Profile { get; }

		double[] Components { get; }

		IColor Complement { get; }
		IColor Inverse { get; }

		RgbColor ToRgb( );

		double Alpha { get; }

		bool Equals( IColor other );
	}

	internal interface IColorProfile
	{
		int ComponentCount { get; }
		string Name { get; }
	}
}
