/*
 * Chooses and drives font outline programs: Create inspects a stream and returns either an
 * EmptyFontProgram or a CffFontProgram. Callers render glyphs through the public Render overloads,
 * which all lead into one abstract Render that subclasses implement. A small codec reads and
 * writes signed 2.14 fixed-point values through a shared two-byte buffer.
 */
namespace App.Model {
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Soap;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.EnterpriseServices;
	
	 	abstract class FontProgram
	{
		protected System.IO.Stream baseStream;
		internal int explicitIndex;
		internal bool hasExplicitIndex;
		
		public abstract bool IsValid {get;}
		public abstract int UsageCount {get;}
		public abstract int Length {get;}
		
		internal abstract void Render(OutlineSink sink, GlyphCollection glyphs, int index, double[] matrix, bool nested);
		
		internal abstract void WriteGlyphPath(OutlineSink sink, TrueTypeReader reader, int x, int y);
		
		/// <summary>
		/// An empty stream and a stream in which a Type 1 header is found both yield an
		/// EmptyFontProgram; every other stream goes to CffFontProgram.
		/// </summary>
		public static FontProgram Create(System.IO.Stream stream)
		{
			if (stream.Length == 0)
			{
				return new EmptyFontProgram(stream);
			}
			
			if (StreamReader.FindType1Header(stream) >= 0)
			{
				return new EmptyFontProgram(stream);
			}
			
			return new CffFontProgram(stream);
		}
		
		public static FontProgram Create()
		{
			return new EmptyFontProgram();
		}
		
		public System.IO.Stream Stream
		{
			get
			{
				return baseStream;
			}
		}
		
		public abstract bool IsEmbeddable {get;}
		
		public void Render(OutlineSink sink, GlyphCollection glyphs, int index)
		{
			Render(sink, glyphs, index, (double[])null, false);
		}
		
		/// <summary>
		/// Sets the explicit-index flag and value before rendering; nothing here clears them, so
		/// they stay set for later calls on this instance.
		/// </summary>
		public void Render(OutlineSink sink, GlyphCollection glyphs, int index, int programIndex)
		{
			hasExplicitIndex = true;
			explicitIndex = programIndex;
			Render(sink, glyphs, index, (double[])null, false);
		}
		
		public void Render(OutlineSink sink, GlyphCollection glyphs, int index, double[] matrix)
		{
			Render(sink, glyphs, index, matrix, false);
		}
		
		public virtual void Save()
		{
		}
		
		public void CopyBoundsTo(int[] target)
		{
			bounds.CopyTo(target, 0);
		}
		public abstract System.Collections.ArrayList ListGlyphs(GlyphCollection glyphs, double[] matrix);
		
		public int[] Bounds
		{
			get
			{
				return bounds;
			}
			set
			{
				bounds = value;
			}
		}
		
		/// <summary>
		/// Four ints; CopyBoundsTo writes all of them from index 0, so its target needs at least
		/// four elements.
		/// </summary>
		protected int[] bounds = new int[4];
	
	 	}
	
	 	class F2Dot14Codec
	{
		static byte[] buffer = new byte[2];
		
		/// <summary>
		/// Bit 7 is the sign, bit 6 the integer part and the low 14 bits the fraction, so bytes
		/// 0x60 0x00 give 1.0 + 8192/16384 = 1.5.
		/// </summary>
		public static double ReadF2Dot14(System.IO.Stream stream)
		{
			stream.Read(buffer, 0, 2);
			double num;
			if ((buffer[0] & 64) != 0)
			{
				num = 1.0;
			}
			else
			{
				num = 0.0;
			}
			num += ((buffer[0] & 63) * 256 + buffer[1]) / 16384.0;
			if ((buffer[0] & 128) != 0)
			{
				num *= -1.0;
			}
			return num;
		}
		
		/// <summary>
		/// Mirrors ReadF2Dot14: for -1.5 the sign and integer bits are set and the remaining 0.5
		/// becomes 8192, written as 0xE0 0x00.
		/// </summary>
		public static void WriteF2Dot14(System.IO.Stream stream, double value)
		{
			byte b2;
			buffer[0] = (b2 = 0);
			buffer[1] = b2;
			if (value < 0.0)
			{
				buffer[0] |= 128;
				value = System.Math.Abs(value);
			}
			if (value >= 1.0)
			{
				buffer[0] |= 64;
				value -= 1.0;
			}
			int num = (int)(value * 16384.0);
			buffer[0] |= (byte)(num / 256);
			buffer[1] = (byte)(num % 256);
			stream.Write(buffer, 0, 2);
		}
	
	 	}
}
