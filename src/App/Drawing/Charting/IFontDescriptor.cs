/*
 * Describes a requested font by families, size, style, weight and classification flags;
 * IFontFace.Compare takes one of these.
 */
using System.Drawing;

namespace App.Drawing.Charting
{
	internal interface IFontDescriptor
	{
		FontFamily[] Families { get; }
		float Size { get; }
		App.Drawing.Charting.FontStyle Style { get; }
		bool IsBoldDescriptor { get; }
		ushort Weight { get; }

		bool IsItalic { get; }
		bool IsFixedPitch { get; }
		bool IsSerif { get; }
		bool IsSymbolic { get; }
		System.Collections.IList Variants { get; }
	}
}
