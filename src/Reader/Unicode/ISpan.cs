/*
 * Enumerations for character classes, toggles, text direction and break kinds, plus the text
 * element contract. A text element forms a tree and carries offsets, runs, text, a font, a
 * measured width, height and baseline, and visibility. Layout takes a context and a width and
 * returns a context, and GetLevel yields a byte level for a bidirectional direction and mode.
 */
using System;
using System.Collections;
using System.Drawing;

using Reader.Text2;
using Reader.Collections;
using Reader.Drawing;
using App.Drawing.Charting;
using Drawing.Document.Pdf;
using Core.Drawing.Document.Alt.Graphics;

namespace Reader.Unicode
{
	/// <summary>
	/// Byte-backed and numbered from 0: R is 3, B is 15 and None is 19.
	/// </summary>
	internal enum CharacterClass : byte
	{
		Zero = 0,
		One,
		Two,
		R,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		Ten,
		Eleven,
		Twelve,
		Thirteen,
		Fourteen,
		B,
		Sixteen,
		Seventeen,
		Eighteen,
		None
	}

	internal enum ToggleState
	{
		Unset,
		Set,
		R
	}

	/// <summary>
	/// Starts at 1, so a zero value, including that of a default field, matches no member.
	/// </summary>
	internal enum TextDirection : byte
	{
		LeftToRight = 1,
		RightToLeft = 2,
		TopToBottom = 3,
		BottomToTop = 4,
		Neutral = 5,
		Inherited = 6,
	}

	internal enum BreakKind : byte
	{
		None,
		Soft,
		Hard,
		Optional
	}

	internal interface ITextElement
	{
		ITextElement Parent { get; }
		ElementKind Type { get; }
		IList Contents{ get; }
		IList Runs{ get; }
		int StartOffset { get; set; }
		int EndOffset { get; set; }
		string Text { get; }
		
		IFontFace Font { get; set; }
		
		n3AE0 Layout( n3AE0 context, double width );
		
		int Width { get; }
		
		int Height { get; }
		
		int Baseline { get; }
		
		bool IsVisible { get; }
		
		Hashtable GetProperties();
		
		byte GetLevel( App.Core.BidiDirection direction, n365A.n1AFE mode );

		TextDirection Direction { get; set; }

		void AddChild( n365A child );
		void Flatten();
	}
}
