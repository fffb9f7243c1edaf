using System.Collections;

namespace App.Model
{
	/// <summary>
	/// A glyph program with no outline: an empty charstring, or a Type 1 font stream, whose
	/// charstrings are not read here. It draws nothing and lists no glyphs.
	/// </summary>
	class EmptyFontProgram : FontProgram
	{
		public EmptyFontProgram()
		{
		}

		public EmptyFontProgram( System.IO.Stream stream )
		{
			baseStream = stream;
		}

		public override bool IsValid
		{
			get { return false; }
		}

		public override int UsageCount
		{
			get { return 0; }
		}

		public override int Length
		{
			get { return baseStream == null ? 0 : (int)baseStream.Length; }
		}

		public override bool IsEmbeddable
		{
			get { return false; }
		}

		internal override void Render( OutlineSink sink, GlyphCollection glyphs, int index, double[] matrix, bool nested )
		{
		}

		internal override void WriteGlyphPath( OutlineSink sink, TrueTypeReader reader, int x, int y )
		{
		}

		public override ArrayList ListGlyphs( GlyphCollection glyphs, double[] matrix )
		{
			return new ArrayList();
		}
	}
}
