/*
 * Builds data for TrueType-style font tables: glyph names, a cmap stream with a Macintosh and a
 * Windows subtable, name records, and OS/2 data. The OS/2 data is either written fresh from a
 * Font2's dictionaries or recomputed into an existing FontFile's OS/2 table. Several methods walk
 * a cmap from its first code to its last with GetNextCode. BuildCMapStream fills in the first and
 * last character and the Unicode range set, which WriteOs2Data takes as arguments, so the cmap
 * must be built before the OS/2 data.
 */
namespace App.Model {
using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Xml.Serialization;
using System.EnterpriseServices;
	
	 	class TableWriter
	{
		
		/// <summary>
		/// Picks one of three naming sources in order: the string pool's charset when strings is
		/// given, generated hex names when there is no cmap, otherwise names derived from the cmap
		/// and GlyphList.
		/// </summary>
		public static void FillGlyphNames(GlyphNameList names, uint glyphCount, StringPool strings, FontTable cmap)
		{
			names.Clear();
			if (strings != null)
			{
				GlyphIndexMap charset = strings.Charset;
				// This path stores names by glyph index through Set, while the other paths append
				// with Add and so depend on the Clear above.
				for (int i = 0; i < glyphCount; i++)
				{
					names.Set(i, strings.GetString(charset.GetStringId(i)));
				}
				return;
			}
			if (cmap == null)
			{
				// Pads the hex index to four digits, so glyph 26 becomes glyph001A.
				string zeros = "0000";
				int length = 0;
				for (int i = 0; i < glyphCount; i++)
				{
					length = i.ToString("X").Length;
					names.Add(new StringBuilder().Append("glyph").Append(zeros.Substring(0, 4-length)).Append(i.ToString("X")).ToString());
				}
				return;
			}
			// Keeps the first name GlyphList gives for each code; later entries for the same code
			// are ignored.
			SortedList namesByCode = new SortedList();
			for (int j = 0; j < GlyphList.Count; j++)
			{
				if (!namesByCode.ContainsKey(GlyphList.Codes[j]))
				{
					namesByCode.Add(GlyphList.Codes[j], GlyphList.Names[j]);
				}
			}
			SortedList codesByGlyph = new SortedList();
			int glyph = 0;
			// Glyph 0 is always treated as mapped, to code 0, so it becomes uni0000 unless
			// GlyphList names code 0.
			codesByGlyph[0] = 0;
			int code;
			// glyph is passed by reference to both calls, and the value left by GetFirstCode
			// decides whether the first code is recorded.
			int lastCode = cmap.GetLastCode(ref glyph);
			int firstCode = cmap.GetFirstCode(ref glyph);
			if (glyph != 0)
			{
				codesByGlyph.Add(glyph, firstCode);
			}
			code = firstCode;
			// Walks codes up to lastCode, running at least once; each glyph keeps the code it was
			// first reached by, so a glyph mapped from several codes is named after the earliest
			// one in the walk.
			do
			{
				code = cmap.GetNextCode(code, ref glyph);
				if (!codesByGlyph.ContainsKey(glyph))
				{
					codesByGlyph.Add(glyph, code);
				}
			}
			while (code < lastCode);
			// A glyph with no code gets glyphXXXX, a code with no GlyphList name gives uniXXXX
			// (code 0x20AC gives uni20AC), otherwise the GlyphList name is used.
			for (int i = 0; i < glyphCount; i++)
			{
				if (!codesByGlyph.ContainsKey(i))
				{
					names.Add(new StringBuilder().Append("glyph").Append(i.ToString("X4")).ToString());
				}
				else if (!namesByCode.ContainsKey((int)codesByGlyph[i]))
				{
					names.Add(new StringBuilder().Append("uni").Append(((int)codesByGlyph[i]).ToString("X4")).ToString());
				}
				else
				{
					names.Add((string)namesByCode[codesByGlyph[i]]);
				}
			}
		}
		
		/// <summary>
		/// Returns a memory stream with a Macintosh (1, 0) format 6 subtable built from the font's
		/// 256-code encoding and a Windows (3, 1) format 4 subtable built from GlyphList code
		/// points. firstChar and lastChar receive the lowest and highest mapped code point and stay
		/// 255 and 0 when none is found; each mapped code point is also added to ranges.
		/// </summary>
		public static System.IO.Stream BuildCMapStream(Font2 font, ref int firstChar, ref int lastChar, UnicodeRangeSet ranges)
		{
			System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
			bool first = true;
			SortedList glyphsByName = new SortedList();
			int count, index;
			for (count = font.GlyphCount, index = 0; index < count; index++)
			{
				// If two glyphs share a name, the higher index wins.
				glyphsByName[font.GetGlyphName(index)] = index;
			}
			GlyphCollection glyphs;
			// Moves .notdef to glyph 0 by swapping it with the current first glyph in font.Glyphs
			// and updating the name map to match; when the first glyph's name maps to 0, it takes
			// over .notdef's old index.
			if ((int)glyphsByName[".notdef"] != 0)
			{
				glyphs = font.Glyphs;
				string firstName = font.GetGlyphName(0);
				if ((int)glyphsByName[firstName] == 0)
				{
					glyphsByName[firstName] = (int)glyphsByName[".notdef"];
				}
				glyphs.Swap(0, (int)glyphsByName[".notdef"]);
				glyphsByName[".notdef"] = 0;
			}
			TableSet tables = new TableSet();
			firstChar = 255;
			lastChar = 0;
			FontTable subtable = new FontTable();
			for (int i = 0; i < 256; i++)
			{
				string text = font.Encoding.GetName(i);
				// .notdef is never mapped, so codes whose encoding name is .notdef or absent from
				// the font stay unmapped.
				if (glyphsByName.ContainsKey(text) && text != ".notdef")
				{
					subtable.Map(i, (int)glyphsByName[text]);
				}
			}
			subtable.PlatformId = 1;
			subtable.EncodingId = 0;
			subtable.Format = 6;
			tables.AddEntry(subtable);
			subtable = new FontTable();
			// Compares every glyph name with every GlyphList entry, so a name listed under several
			// codes is mapped from each of them; entries with code 0 are skipped.
			foreach (DictionaryEntry dictionaryEntry in glyphsByName)
			{
				for (int j = 0; j < GlyphList.Count; j++)
				{
					if ((string)dictionaryEntry.Key == GlyphList.Names[j] && GlyphList.Codes[j] != 0)
					{
						subtable.Map(GlyphList.Codes[j], (int)dictionaryEntry.Value);
						ranges.Add(GlyphList.Codes[j]);
						if (first)
						{
							firstChar = (lastChar = GlyphList.Codes[j]);
							first = false;
						}
						firstChar = ((firstChar > GlyphList.Codes[j]) ? GlyphList.Codes[j] : firstChar);
						lastChar = ((lastChar < GlyphList.Codes[j]) ? GlyphList.Codes[j] : lastChar);
					}
				}
			}
			subtable.PlatformId = 3;
			subtable.EncodingId = 1;
			subtable.Format = 4;
			tables.AddEntry(subtable);
			tables.Save(memoryStream);
			return memoryStream;
		}
		
		/// <summary>
		/// Adds each record twice, first for Macintosh (1, 0, language 0), then for Windows (3, 1,
		/// language 1033), in name ID order 0, 1, 4, 6, 2, 3, 7, 5. One NameRecord is reused, and
		/// each Add gets a new NameRecord built from it before the next fields are changed.
		/// </summary>
		public static void WriteNameTable(NameRecordSink sink, Font2 font)
		{
			NameRecord record = new NameRecord();
			IPrototype notice = font[DictKeys.Copyright];
			if (notice == null)
			{
				notice = font[DictKeys.Notice];
			}
			if (notice != null)
			{
				record.NameId = 0;
				record.value = (notice as StringValue).Value;
				record.PlatformId = 1;
				record.EncodingId = 0;
				record.LanguageId = 0;
				sink.Add(new NameRecord(record));
				record.PlatformId = 3;
				record.EncodingId = 1;
				record.LanguageId = 1033;
				sink.Add(new NameRecord(record));
			}
			record.NameId = 1;
			record.value = font.FamilyName;
			record.PlatformId = 1;
			record.EncodingId = 0;
			record.LanguageId = 0;
			sink.Add(new NameRecord(record));
			record.PlatformId = 3;
			record.EncodingId = 1;
			record.LanguageId = 1033;
			sink.Add(new NameRecord(record));
			record.NameId = 4;
			record.value = font.FullName;
			record.PlatformId = 1;
			record.EncodingId = 0;
			record.LanguageId = 0;
			sink.Add(new NameRecord(record));
			record.PlatformId = 3;
			record.EncodingId = 1;
			record.LanguageId = 1033;
			sink.Add(new NameRecord(record));
			record.NameId = 6;
			record.value = font.PostScriptName;
			record.PlatformId = 1;
			record.EncodingId = 0;
			record.LanguageId = 0;
			sink.Add(new NameRecord(record));
			record.PlatformId = 3;
			record.EncodingId = 1;
			record.LanguageId = 1033;
			sink.Add(new NameRecord(record));
			TopDict fontInfo = null;
			fontInfo = (font[DictKeys.FontInfo] as TopDict);
			record.NameId = 2;
			record.value = font.Weight;
			// The subfamily is the Weight string plus " Italic" for a nonzero italic angle, so
			// Bold with angle -12 gives "Bold Italic".
			if (fontInfo[DictKeys.ItalicAngle] != null && (fontInfo[DictKeys.ItalicAngle] as RealDictEntry).Number != 0.0)
			{
				record.value += " Italic";
			}
			record.PlatformId = 1;
			record.EncodingId = 0;
			record.LanguageId = 0;
			sink.Add(new NameRecord(record));
			record.PlatformId = 3;
			record.EncodingId = 1;
			record.LanguageId = 1033;
			sink.Add(new NameRecord(record));
			record.NameId = 3;
			record.value = new StringBuilder().Append("1.01 : ").Append(font.PostScriptName).ToString();
			record.PlatformId = 1;
			record.EncodingId = 0;
			record.LanguageId = 0;
			sink.Add(new NameRecord(record));
			record.PlatformId = 3;
			record.EncodingId = 1;
			record.LanguageId = 1033;
			sink.Add(new NameRecord(record));
			record.NameId = 7;
			record.value = "Please refer to the Copyright section for the font trademark attribution notices.";
			record.PlatformId = 1;
			record.EncodingId = 0;
			record.LanguageId = 0;
			sink.Add(new NameRecord(record));
			record.PlatformId = 3;
			record.EncodingId = 1;
			record.LanguageId = 1033;
			sink.Add(new NameRecord(record));
			record.NameId = 5;
			record.value = "Version 1.0";
			if (fontInfo[DictKeys.Version] != null)
			{
				record.value = (fontInfo[DictKeys.Version] as StringValue).Value;
			}
			// The culture comparison puts strings such as 1.002 before Version, so they get the
			// prefix and become "Version 1.002"; strings that already start with Version sort
			// after it and are kept as they are.
			if (string.Compare(record.value, "Version") < 0)
			{
				record.value = new StringBuilder().Append("Version ").Append(record.value).ToString();
			}
			record.PlatformId = 1;
			record.EncodingId = 0;
			record.LanguageId = 0;
			sink.Add(new NameRecord(record));
			record.PlatformId = 3;
			record.EncodingId = 1;
			record.LanguageId = 1033;
			sink.Add(new NameRecord(record));
		}
		
		/// <summary>
		/// Writes OS/2 fields in order into a new memory stream: version 2, average width, weight
		/// class, a fixed block, PANOSE, Unicode ranges, vendor bytes, selection flags, first and
		/// last char, typo and Windows metrics, another fixed block, x-height and cap height.
		/// firstChar, lastChar and ranges are the outputs of BuildCMapStream.
		/// </summary>
		public static System.IO.Stream WriteOs2Data(Font2 font, int firstChar, int lastChar, UnicodeRangeSet ranges)
		{
			System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
			StreamWriter.WriteInt16(memoryStream, 2);
			byte[] panose = new byte[10];
			for (int i = 0; i < 10; i++)
			{
				panose[i] = 0;
			}
			int weightedSum = 0;
			uint weightTotal = 0u;
			string[] glyphNames = new string[]
			{
				"a",
				"b",
				"c",
				"d",
				"e",
				"f",
				"g",
				"h",
				"i",
				"j",
				"k",
				"l",
				"m",
				"n",
				"o",
				"p",
				"q",
				"r",
				"s",
				"t",
				"u",
				"v",
				"w",
				"x",
				"y",
				"z",
				"space"
			};
			int[] weights = new int[27]
			{
				64,
				14,
				27,
				35,
				100,
				20,
				14,
				42,
				63,
				3,
				6,
				35,
				20,
				56,
				56,
				17,
				4,
				49,
				56,
				71,
				31,
				10,
				18,
				3,
				18,
				2,
				166
			};
			// The 27 weights sum to 1000, so the weighted mean is used only when every glyph from
			// a to z and space is found. Any missing glyph falls through to the plain mean of all
			// nonzero widths, which is 0 when there are none.
			for (int i = 0; i < 27; i++)
			{
				int glyph = font.GetGlyphIndex(glyphNames[i]);
				if (glyph != 0)
				{
					weightedSum += font.GetAdvanceWidth(glyphNames[i]) * weights[i];
					weightTotal += (uint)weights[i];
				}
			}
			int avgWidth;
			if (weightTotal == 1000u)
			{
				avgWidth = weightedSum / 1000;
			}
			else
			{
				int glyphCount = font.GlyphCount;
				int width = 0;
				weightedSum = 0;
				weightTotal = 0u;
				for (int j = 0; j < glyphCount; j++)
				{
					width = font.GetWidth(j);
					if (width != 0)
					{
						weightTotal += 1u;
						weightedSum += width;
					}
				}
				avgWidth = weightTotal == 0u ? 0 : (int)(weightedSum / weightTotal);
			}
			StreamWriter.WriteUInt16(memoryStream, (uint)avgWidth);
			string weightName = font.Weight;
			string[] weightNames = new string[]
			{
				"Thin",
				"Extra-light",
				"Ultra-light",
				"Light",
				"Normal",
				"Regular",
				"Medium",
				"Semi-bold",
				"Demi-bold",
				"Bold",
				"Extra-Bold",
				"Ultra-bold",
				"Black",
				"Heavy"
			};
			int[] weightClasses = new int[]
			{
				100,
				200,
				200,
				300,
				400,
				400,
				500,
				600,
				600,
				700,
				800,
				800,
				900,
				900
			};
			int[] panoseWeights = new int[]
			{
				4,
				2,
				2,
				3,
				5,
				5,
				6,
				7,
				7,
				8,
				8,
				8,
				10,
				10
			};
			int weightClass = 0;
			// Names must match exactly, including case; the PANOSE weight byte is set only on a
			// match, and an unknown weight gets class 400 with that byte left 0.
			for (int k = 0; k < 14; k++)
			{
				if (weightName == weightNames[k])
				{
					weightClass = weightClasses[k];
					panose[2] = (byte)panoseWeights[k];
				}
			}
			if (weightClass == 0)
			{
				weightClass = 400;
			}
			StreamWriter.WriteUInt16(memoryStream, (uint)weightClass);
			byte[] header = new byte[]
			{
				0,
				5,
				0,
				0,
				2,
				188,
				2,
				138,
				0,
				0,
				0,
				140,
				2,
				188,
				2,
				138,
				0,
				0,
				1,
				221,
				0,
				50,
				0,
				250,
				0,
				0
			};
			memoryStream.Write(header, 0, 26);
			memoryStream.Write(panose, 0, 10);
			StreamWriter.WriteUInt32(memoryStream, ranges.Range1);
			StreamWriter.WriteUInt32(memoryStream, ranges.Range2);
			StreamWriter.WriteUInt32(memoryStream, ranges.Range3);
			StreamWriter.WriteUInt32(memoryStream, ranges.Range4);
			// Only the first four bytes of the converted string are written.
			memoryStream.Write(App.Core.LicenseKeyParser.GetAsciiBytes("LANVAVAN"), 0, 4);
			// Bit 5 marks weight 600 or more and bit 0 a nonzero italic angle; with neither, the
			// value is just 64, so an upright Bold font (700) gives 32.
			uint selection = 0u;
			if (weightClass >= 600)
			{
				selection |= 32u;
			}
			TopDict fontInfo = font[DictKeys.FontInfo] as TopDict;
			if (fontInfo[DictKeys.ItalicAngle] != null && (fontInfo[DictKeys.ItalicAngle] as RealDictEntry).Number != 0.0)
			{
				selection |= 1u;
			}
			if ((selection & 1u) == 0u && (selection & 32u) == 0u)
			{
				selection = 64u;
			}
			StreamWriter.WriteUInt16(memoryStream, selection);
			StreamWriter.WriteUInt16(memoryStream, (uint)firstChar);
			StreamWriter.WriteUInt16(memoryStream, (uint)lastChar);
			int[] bounds = new int[4];
			bounds = font.FontBBox;
			// Scales the bounding box so its height becomes 1000: a yMin of -250 and a yMax of 750
			// give ascender 750, descender -250 and line gap (750 + 250) * 0.075 = 75.
			uint ascender = (uint)(bounds[3] * (1000.0 / (bounds[3] - bounds[1])));
			int descender = (int)ascender - 1000;
			StreamWriter.WriteUInt16(memoryStream, ascender);
			StreamWriter.WriteInt16(memoryStream, descender);
			StreamWriter.WriteUInt16(memoryStream, (uint)((ascender - descender) * 0.075));
			int minY = 0;
			int maxY = 0;
			// Takes the extremes of the glyph boxes for codes 32 to 127, seeding from code 32 so
			// the starting zeros do not count; WinDescent is then written as the positive -minY.
			for (int c = 32; c < 128; c++)
			{
				font.GetGlyphBounds(c, bounds);
				if (c > 32)
				{
					minY = ((minY >= bounds[1]) ? bounds[1] : minY);
					maxY = ((maxY <= bounds[3]) ? bounds[3] : maxY);
				}
				else
				{
					minY = bounds[1];
					maxY = bounds[3];
				}
			}
			StreamWriter.WriteInt16(memoryStream, maxY);
			minY = -minY;
			StreamWriter.WriteInt16(memoryStream, minY);
			header = new byte[]
			{
				96,
				63,
				1,
				255,
				255,
				255,
				0,
				0
			};
			memoryStream.Write(header, 0, 8);
			// A nonzero space entry in CharStrings decides which value is written after the cap
			// height.
			bool hasSpace = ((font[DictKeys.CharStrings] as TopDict)["space"] as IntDictEntry).IntValue != 0;
			// The x-height and cap height are the tops of the x and H glyph boxes.
			font.GetGlyphBounds("x", bounds);
			int xHeight = bounds[3];
			font.GetGlyphBounds("H", bounds);
			int capHeight = bounds[3];
			StreamWriter.WriteInt16(memoryStream, xHeight);
			StreamWriter.WriteInt16(memoryStream, capHeight);
			if (hasSpace)
			{
				StreamWriter.WriteInt32(memoryStream, 2097184);
			}
			else
			{
				StreamWriter.WriteInt32(memoryStream, 0);
			}
			StreamWriter.WriteInt16(memoryStream, 0);
			return memoryStream;
		}
		
		/// <summary>
		/// Recomputes fields of the file's existing OS/2 table from the first platform 3 cmap, then
		/// saves the table back into the file as "OS/2" and returns it. It follows the rules of
		/// WriteOs2Data, but finds glyphs through the cmap by code point instead of by name.
		/// </summary>
		public static Os2Table CreateOs2Table(FontFile file)
		{
			FontTable cmap = null;
			foreach (FontTable candidate in file.CMaps)
			{
				if (candidate.PlatformId == 3)
				{
					cmap = candidate;
					break;
				}
			}
			Os2Table os2 = new Os2Table(file.GetTable("OS/2"));
			int weightedSum = 0;
			uint weightTotal = 0u;
			int[] weights = new int[]
			{
				64,
				14,
				27,
				35,
				100,
				20,
				14,
				42,
				63,
				3,
				6,
				35,
				20,
				56,
				56,
				17,
				4,
				49,
				56,
				71,
				31,
				10,
				18,
				3,
				18,
				2,
				166
			};
			for (int i = 0; i < 27; i++)
			{
				// Codes 97 to 122 are a to z and 32 is space, which matches the order of the
				// weights.
				int glyphIndex = cmap.GetGlyphIndex(i < 26 ? 97 + i : 32);
				if (glyphIndex != 0)
				{
					weightedSum += file.GetAdvanceWidth(glyphIndex) * weights[i];
					weightTotal += (uint)weights[i];
				}
			}
			int avgWidth;
			if (weightTotal == 1000u)
			{
				avgWidth = weightedSum / 1000;
			}
			else
			{
				int glyphCount = file.GlyphCount;
				int width = 0;
				weightedSum = 0;
				weightTotal = 0u;
				for (int i = 0; i < glyphCount; i++)
				{
					width = file.GetAdvanceWidth(i);
					if (width != 0)
					{
						weightTotal += 1u;
						weightedSum += width;
					}
				}
				avgWidth = weightTotal == 0u ? 0 : (int)(weightedSum / weightTotal);
			}
			os2.AvgCharWidth = avgWidth;
			UnicodeRangeSet ranges = new UnicodeRangeSet();
			int mappedGlyph = 0;
			int lastCode = cmap.GetLastCode(ref mappedGlyph);
			int firstCode = cmap.GetFirstCode(ref mappedGlyph);
			int code = firstCode;
			ranges.Add(firstCode);
			// Each code walked from first to last is added to ranges, the first one included.
			do
			{
				code = cmap.GetNextCode(code, ref mappedGlyph);
				ranges.Add(code);
			}
			while (code < lastCode);
			os2.UnicodeRanges[0] = ranges.Range1;
			os2.UnicodeRanges[1] = ranges.Range2;
			os2.UnicodeRanges[2] = ranges.Range3;
			os2.UnicodeRanges[3] = ranges.Range4;
			int selection = 0;
			if (os2.WeightClass >= 600)
			{
				selection |= 32;
			}
			// The italic bit is kept from the table as read.
			if ((os2.Selection & 1) != 0)
			{
				selection |= 1;
			}
			if ((selection & 1) == 0 && (selection & 32) == 0)
			{
				selection = 64;
			}
			os2.Selection = selection;
			os2.FirstCharIndex = firstCode;
			os2.LastCharIndex = lastCode;
			int[] bounds = new int[4];
			int[] glyphBounds = null;
			bool first = true;
			// Only glyphs with a nonzero UsageCount count toward the box; the first one seeds it,
			// and later ones widen it on each side.
			for (int i = 0; i < file.Glyphs.Count; i++)
			{
				if (file.Glyphs.Get(i).UsageCount != 0)
				{
					glyphBounds = file.Glyphs.Get(i).Bounds;
					if (first)
					{
						for (int k = 0; k < 4; k++)
						{
							bounds[k] = glyphBounds[k];
						}
						first = false;
					}
					else
					{
						if (bounds[0] > glyphBounds[0])
						{
							bounds[0] = glyphBounds[0];
						}
						if (bounds[1] > glyphBounds[1])
						{
							bounds[1] = glyphBounds[1];
						}
						if (bounds[2] < glyphBounds[2])
						{
							bounds[2] = glyphBounds[2];
						}
						if (bounds[3] < glyphBounds[3])
						{
							bounds[3] = glyphBounds[3];
						}
					}
				}
			}
			// Uses the same height-to-1000 scaling as WriteOs2Data, taken here from the used-glyph
			// box instead of FontBBox.
			os2.TypoAscender = (int)(bounds[3] * (1000.0 / (bounds[3] - bounds[1])));
			os2.TypoDescender = os2.TypoAscender - 1000;
			os2.TypoLineGap = (int)((os2.TypoAscender - os2.TypoDescender) * 0.075);
			int minY = 0;
			int maxY = 0;
			for (int i = 32; i < 128; i++)
			{
				file.GetGlyphBounds(cmap.GetGlyphIndex(i), bounds);
				if (i > 32)
				{
					minY = ((minY >= bounds[1]) ? bounds[1] : minY);
					maxY = ((maxY <= bounds[3]) ? bounds[3] : maxY);
				}
				else
				{
					minY = bounds[1];
					maxY = bounds[3];
				}
			}
			os2.WinAscent = maxY;
			os2.WinDescent = -minY;
			// Codes 120 and 72 are x and H.
			file.GetGlyphBounds(cmap.GetGlyphIndex(120), bounds);
			os2.XHeight = bounds[3];
			file.GetGlyphBounds(cmap.GetGlyphIndex(72), bounds);
			os2.CapHeight = bounds[3];
			// The rebuilt table replaces the file's OS/2 entry only after all of its fields are
			// set.
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			os2.Save(stream);
			file.SetTable(stream, "OS/2");
			return os2;
		}
	
	 	}
}
