/*
 * Writes text to a stream as PDF string operands. WriteTextObject chooses the form from the font
 * type. For a PdfFont it maps each character to a one-byte code through a lookup table and writes
 * a parenthesized literal string with backslash escapes. For a FontDefinition it writes the UTF-16
 * code units as an angle-bracketed hex string, and for a DecoratedFont it recurses on the parent
 * font. WriteCharCodes takes codes the caller has already mapped and writes them in one of the
 * same two forms, chosen by a flag.
 */
using System.IO;
using System.Collections;

namespace Drawing.Document.Pdf
{
	internal class PdfStringWriter
	{
		#region WriteTextObject
		/// <summary>
		/// Writes nothing when fontFace is none of the three handled types. Missed characters are
		/// reported only when recorder is non-null, and context is passed through unchanged into
		/// each warning.
		/// </summary>
		public static void WriteTextObject(App.Drawing.Charting.IFontFace fontFace, string text, App.Core.Recorder recorder, System.IO.Stream stream, object context)
		{
			
			if (fontFace is App.Drawing.Surfaces.PdfFont)
			{					
				App.Drawing.Surfaces.PdfFont font = fontFace as App.Drawing.Surfaces.PdfFont;
				
				int length = text.Length;
				// Each character becomes at most two bytes, a backslash and a letter, so twice the
				// text length is always enough. ind counts the bytes actually used.
				byte[] bArr = new byte[length*2];
				int ind = 0;
				for (int i=0;i<length;i++)
				{
					int ch = (int)text[i];
					int code;
					// Printable ASCII 33–125 passes through unchanged. Space, tilde and every
					// other character go through a table lookup chosen by the font's name.
					if (ch>=33 && ch<=125)
					{
						code = ch;
					}
					else
					{
						bool notFound = true;
						if (font.Name != App.Drawing.Surfaces.GlyphCategory.Halfwidth && font.Name != App.Drawing.Surfaces.GlyphCategory.Narrow)
						{
							code=0;
							// The loop increments code once more after a match before the test
							// stops it, hence the code-- below. For example, a match at index 65
							// leaves code at 66.
							for (;notFound && code<256;code++)
								if (App.Drawing.Surfaces.DrawingSurface.StandardCodes[App.Drawing.Surfaces.DrawingSurface.EncodingIndices[code]] == ch)
									notFound = false;
			
							// A character the table lacks keeps code at 256 unless it is one of
							// the five control characters or the no-break space (WinAnsi's second
							// space, code 160), so the default branch casts 256 to byte 0.
							if (!notFound)
								code--;
							else if (ch == 8 || ch=='\t' || ch=='\n' || ch=='\f' || ch=='\r' || ch == 0xA0)
								code = ch;
							else
							{
								if (recorder != null)
									recorder.Warnings.Add(new App.Core.Warning("Missed character", "Dalronia.PDFP", App.Markers.CharacterWarningFactory.Create(text[i], fontFace.PostScriptName, context)));
							}
						}
						else if (font.Name == App.Drawing.Surfaces.GlyphCategory.Halfwidth)
						{
							code=0;
							for (;notFound && code<256;code++)
								if (App.Drawing.Surfaces.DrawingSurface.HalfwidthCodes[code] == ch)
									notFound = false;

							if (!notFound)
								code--;
							else
							{
								if (recorder != null)
									recorder.Warnings.Add(new App.Core.Warning("Missed character", "Dalronia.PDFP", App.Markers.CharacterWarningFactory.Create(text[i], fontFace.PostScriptName, context)));
								// A miss in this table falls back to byte 0, with the warning
								// already recorded.
								code =0;
							}
						}
						else
						{
							code=0;
							for (;notFound && code<256;code++)
								if (App.Drawing.Surfaces.DrawingSurface.NarrowCodes[code] == ch)
									notFound = false;

							if (!notFound)
								code--;
							else
							{
								if (recorder != null)
									recorder.Warnings.Add(new App.Core.Warning("Missed character", "Dalronia.PDFP", App.Markers.CharacterWarningFactory.Create(text[i], fontFace.PostScriptName, context)));
								code=0;
							}
						}
					}						
					// Backspace, tab, line feed, form feed, carriage return, both parentheses and
					// backslash are written as two-byte escapes so the literal string stays well
					// formed. For example, '(' becomes a backslash followed by '('.
					switch (code)
					{
						case  8:  
						{
							bArr[ind ] = 92;
							bArr[ind+1 ] = 98;
							ind += 2;
							break;
						}
						case  9: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 116;
							ind +=2;
							break;						
						}
						case  10: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 110;
							ind +=2;
							break;						
						}
						case  12: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1  ] = 102;
							ind += 2;
							break;						
						}
						case  13: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 114;
							ind += 2;
							break;
						}
						case  40: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 40;
							ind += 2;
							break;
						}
						case  41: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 41;
							ind += 2;
							break;
						}
						case  92: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 92;
							ind += 2;
							break;
						}
						
						default:
						{
							bArr[ind] = (byte)code;
							ind += 1;
							break;
						}
					}			
				}

				// Wraps the collected bytes in parentheses to form the literal string.
				stream.WriteByte(40);
				stream.Write(bArr, 0, ind );
				stream.WriteByte(41);
			}
			else if (fontFace is App.Model.FontDefinition)
			{
				stream.WriteByte(60);
					
				// Produces UTF-16 little-endian code units, so a surrogate pair yields two
				// four-digit groups.
				byte[] bytes = System.Text.Encoding.Unicode.GetBytes(text);
				for (int i=0;i<bytes.Length/2d;i++)
				{
					// j runs 1 then 0, so the high byte comes first and the hex is big-endian. For
					// example, U+00E9 is stored as E9 00 and written as 00E9.
					for (int j=1;j>-1;j--)
					{
						// Each byte becomes two uppercase hex digits: nibble values 10–15 map to
						// 'A'–'F' and 0–9 map to '0'–'9'.
						if (bytes[2*i+j]/16 > 9)
							stream.WriteByte((byte)(65 + bytes[2*i+j]/16 - 10));
						else
							stream.WriteByte((byte)(48 + bytes[2*i+j]/16));
						if (bytes[2*i+j]%16 > 9)
							stream.WriteByte((byte)(65 + bytes[2*i+j]%16 - 10));
						else
							stream.WriteByte((byte)(48 + bytes[2*i+j]%16));
					}
				}

				stream.WriteByte(62);
			}
			else if (fontFace is App.Drawing.Charting.DecoratedFont)
			{
				// A DecoratedFont is written exactly as its parent font would be.
				WriteTextObject((fontFace as App.Drawing.Charting.DecoratedFont).Parent, text, recorder, stream, context);
			}
		}
		#endregion
		#region WriteCharCodes
		/// <summary>
		/// Each element of codes must be a boxed int, or the unboxing cast throws. singleByte
		/// selects a literal string with one byte per code; otherwise each code is written as four
		/// hex digits.
		/// </summary>
		public static void WriteCharCodes(bool singleByte, ArrayList codes, System.IO.Stream stream)
		{
			if (singleByte)
			{
				int count =codes.Count;
				byte[] bArr = new byte[count*2];
				int ind = 0;
				for (int i=0;i<count;i++)
				{
					int ch = (int)codes[i];
					switch (ch)
					{
						case  8:  
						{
							bArr[ind ] = 92;
							bArr[ind+1 ] = 98;
							ind+=2;
							break;
						}
						case  9: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 116;
							ind +=2;
							break;						
						}
						case  10: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 110;
							ind +=2;
							break;						
						}
						case  12: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 102;
							ind +=2;
							break;						
						}
						case  13: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 114;
							ind +=2;
							break;
						}
						case  40: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 40;
							ind +=2;
							break;
						}
						case  41: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 41;
							ind +=2;
							break;
						}
						case  92: 
						{
							bArr[ind  ] = 92;
							bArr[ind+1] = 92;
							ind +=2;
							break;
						}

						default:
						{
							// A code above 255 keeps only its low byte.
							bArr[ind] = (byte)ch;
							ind += 1;
							break;
						}
					}			
				}

				stream.WriteByte(40);
				stream.Write(bArr, 0, ind );
				stream.WriteByte(41);
			}
			else
			{
				stream.WriteByte(60);
				int inds = codes.Count;
				// Holds four ASCII hex digits per code, so the whole string goes out in one write.
				byte[] hex = new byte[inds*4];
				for (int i=0;i<inds;i++)
				{
					// X4 pads to four uppercase hex digits, so 65 becomes 0041.
					string encodeIn = ((int)codes[i]).ToString("X4");
					hex[4*i  ] = (byte)encodeIn[0];
					hex[4*i+1] = (byte)encodeIn[1];
					hex[4*i+2] = (byte)encodeIn[2];
					hex[4*i+3] = (byte)encodeIn[3];
				}
				stream.Write(hex, 0, 4*inds);
				stream.WriteByte(62);
			}

		}
		#endregion
	}
}
