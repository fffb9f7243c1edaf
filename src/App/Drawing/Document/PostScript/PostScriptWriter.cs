/*
 * Gathers the resources of a PostScript document under generated names and writes them out after
 * the header. Each Add method stores a finished PostScript fragment as a MemoryStream (gradients,
 * patterns, images, forms) or the font object itself. It stores it under a name whose prefix marks
 * its kind and returns that name for the page code, and the Find methods map a source object back
 * to its name. Save writes the header and procedure set, then every resource added by then in the
 * table's enumeration order, turning each stored font into PostScript font code as it goes.
 * AppendGradientShadings and AppendPatternResources produce header lines that bind the defined
 * patterns to further names.
 */
using System;
using System.Reflection;
using System.Collections;
using System.IO;
using System.Text;
using Reader.Drawing;
using Drawing.Document.Pdf;
using App.Drawing.Charting;
using Reader.Drawing.Colors;
using App.Core;
using App.Model;
using StreamWriter = System.IO.StreamWriter;

namespace App.Drawing.Document.PostScript
{
	internal class PostScriptWriter
	{
		#region структура для заполнения hashtable gradientNames

		/// <summary>
		/// Key of gradientNames; as a struct it compares by its two fields, so a lookup hits only
		/// when both the color and the bounds equal those passed to AddGradient.
		/// </summary>
		private struct GradientKey
		{
			public Reader.Drawing.Colors.IColor Color;
			public App.Core.BoundingBox Bounds;
			public GradientKey(Reader.Drawing.Colors.IColor color, App.Core.BoundingBox bounds)
			{
				this.Color = color;
				this.Bounds = bounds;
			}
		}

		#endregion

		#region члены

		/// <summary>
		/// ключ - имя ресурса, значение - ресурс (поток или шрифт)
		/// </summary>
		private Hashtable resources;

		/// <summary>
		/// счетчик форм
		/// </summary>
		private int formCount;

		/// <summary>
		/// счетчик картинок
		/// </summary>
		private int imageCount;

		/// <summary>
		/// ссылка на создавший документ
		/// </summary>
		private App.Core.ConfigNode config;

		/// <summary>
		/// счетчик шрифтов
		/// </summary>
		private int fontCount;

		private PdfOutputSettings settings;

		private int gradientCount;

		private int patternCount;

		private ConversionDocument document;

		/// <summary>
		/// Ключ - Gradient, Значение - имя в результирующем файле
		/// </summary>
		private Hashtable gradientNames;

		/// <summary>
		/// Ключ - TilingPattern, Значение - имя в результирующем файле
		/// </summary>
		private Hashtable patternNames;

		#endregion

		public double NoValue=-1d;

		public App.Core.Recorder Log;

		public PostScriptWriter(App.Core.ConfigNode configNode, ConversionDocument conversionDocument, PdfOutputSettings outputSettings)
		{
			config = configNode;
			this.document = conversionDocument;
			resources = new Hashtable();
			formCount = 0;
			imageCount = 0;
			fontCount = 0;
			settings=outputSettings;
			gradientCount=0;
			patternCount=0;
			gradientNames=new Hashtable();
			patternNames=new Hashtable();
		}

		#region методы

		/// <summary>
		/// конвертировать  структуру xml в PS-код
		/// записать шрифт в поток PS
		/// </summary>
		/// <param name="font">xml-структура шрифта (IFontFace) или глифф (DecoratedFont) </param>
		private void WriteFont( App.Drawing.Charting.IFontFace font,Stream output)
		{
			// Seeking to the end first makes the font append after whatever Save has already
			// written.
			output.Seek(0, SeekOrigin.End);
			if (font is DecoratedFont)
			{
				font = ( (DecoratedFont)font ).Parent;
			}
			App.Model.FontInfo fontInfo = (App.Model.FontInfo ) font.Metrics;
            string fontType = fontInfo.TablePrefix;
            if (fontType == "OpenType")
            {
                this.document.Log.Messages.Add(new App.Core.Error("OpenType fonts are not supported in conversion to PS", font.PostScriptName ) );
            }
            // In this method IsBold selects vertical writing: it logs this warning and later gives
            // WMode 1 and the Identity-V CMap.
            if (font.IsBold)
            {
                this.document.Log.Messages.Add(new App.Core.Warning("Vertical fonts are not supported in conversion to PS", font.PostScriptName));
            }

			
			App.Model.FontFile fontFile=new App.Model.FontFile();
			StreamWriter writer=new StreamWriter(output);
			App.Model.FontDefinition definition = (App.Model.FontDefinition) font;
			fontFile = ( (App.Model.FontInfo)definition.Metrics ).TableFontTrueType();
			bool isSubset = definition.IsSubset;
			string fontName = font.PostScriptName.Replace(" ", "");
			writer.Write( "%%BeginResource: Font ");
			writer.WriteLine( fontName);
			// The key from FindFontName (the PS_F name AddFont stored this font under) is pushed
			// here and stays on the operand stack until the closing definefont, which defines the
			// composed font under it.
			writer.Write("/");
			writer.WriteLine(FindFontName(font));
			// Without embedding, only an Identity-H CMap is defined and a composite font is built
			// over a CIDFont named fontName, which the interpreter must already have.
			if (!definition.IsEmbedded) 
			{ 
				writer.WriteLine("/CIDInit /ProcSet findresource begin");
				writer.WriteLine("16 dict begin");
				writer.WriteLine("begincmap\n/CIDSystemInfo 3 dict dup begin\n/Registry (Adobe) def\n/Ordering (Identity) def\n/Supplement 0 def\nend def");
				writer.WriteLine(@"/CMapType 1 def");
				writer.WriteLine(@"/CMapName /Identity-H def");
				writer.WriteLine("1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n1 begincidrange\n<0000> <ffff> 0");
				writer.WriteLine("endcidrange\nendcmap\nCMapName currentdict /CMap defineresource pop\nend\nend");
				writer.Write(@"/TemporaryFont /Identity-H [ (");
				writer.Write( fontName);
				writer.WriteLine(@") cvn ] composefont");
				writer.WriteLine("definefont pop");
				writer.Write( "%%EndResource: Font ");
				writer.WriteLine( fontName);
				writer.WriteLine();
				writer.Flush();
				output.Seek(0, SeekOrigin.End);
				return; 
			}
			// Embedded case: a CIDFontType 2 dictionary carrying the TrueType data as FontType 42,
			// with the bounding box from the metrics and the culture's decimal comma turned into a
			// point.
			writer.Write(16);
			writer.WriteLine(" dict begin");
			writer.WriteLine("/CIDFontType 2 def");
			writer.Write("/CIDFontName /");
			writer.Write( fontName);
			writer.WriteLine(" def");

			writer.WriteLine("/CIDSystemInfo <</Supplement 0 /Registry (Adobe) /Ordering (Identity) >>  def");
			

			App.Core.BoundingBox bound = font.Metrics.Bounds;
			writer.Write("/FontBBox [");
			writer.Write(bound.Left.ToString().Replace(",", "."));
			writer.Write(' ');
			writer.Write(bound.Bottom.ToString().Replace(",", "."));
			writer.Write(' ');
			writer.Write(bound.Right.ToString().Replace(",", "."));

			writer.Write(' ');
			writer.Write(bound.Top.ToString().Replace(",", "."));
			writer.WriteLine("] def");
		
			writer.WriteLine("/FontMatrix [1 0 0 1 0 0] def");
			writer.WriteLine("/FontType 42 def");
			writer.WriteLine("/PaintType 0 def");
			if (font.IsBold)
			{
				writer.WriteLine("/WMode 1 def");
			}
			writer.Write("/CIDCount ");
			// A subset keeps every glyph index (the unused glyphs are left empty), so the CIDs run
			// over the whole font in both cases.
			int glyphCount=fontFile.GlyphCount;
			writer.Write(glyphCount );
			writer.WriteLine(" def");
			// The CIDMap below, with GDBytes 2, maps each CID to the glyph index of the same number.
			writer.WriteLine("/GDBytes 2 def");
			writer.WriteLine("/Encoding 0 array def");
			if (font.IsBold)
			{
				writer.WriteLine("/WMode 1 def");
			}
			writer.WriteLine("/CharStrings 1 dict dup begin");
			writer.WriteLine("/.notdef 0 def");
			writer.WriteLine("end def");
			// The map is written out in full: an integer CIDMap is not taken as an offset by every
			// interpreter (Ghostscript shows wrong glyphs). Each string holds 16384 CIDs.
			writer.Write("/CIDMap [");
			// Example: 20000 glyphs give two strings, the first with CIDs 0 to 16383 (32768 bytes)
			// and the second with 16384 to 19999; 3 glyphs give <000000010002>. The line breaks
			// every 16 CIDs fall inside the hex strings, where PostScript skips them.
			for (int cid=0;cid<glyphCount;cid++)
			{
				if (cid%16384==0) writer.Write("\n<");
				writer.Write(cid.ToString("x4"));
				if ((cid+1)%16==0) writer.WriteLine();
				if (cid%16384==16383 || cid==glyphCount-1) writer.Write(">");
			}
			writer.WriteLine("] def");
			writer.WriteLine("/sfnts [");
			Stream fontStream = new MemoryStream();
			// For a subset the font file is cut to definition.Glyphs before saving; the saved data
			// is parsed again so glyphCount matches what goes into sfnts.
			if (isSubset)
			{
				fontFile.LimitGlyphsToGlyphs(definition.Glyphs);
			}
  
			fontFile.Save(fontStream);
			App.Model.FontFile reader=new App.Model.FontFile(fontStream);
			
			glyphCount = reader.GlyphCount;
			byte[] buffer=new Byte[65536];
			int bytesRead;
			int maxChunk=32768;
			bool fitsInOneString=false;
			// A font of at most 32768 bytes goes into one hex string; a larger one is split at
			// table and glyph boundaries, which the else branch reads from the font's own tables.
			if (fontStream.Length<=maxChunk) fitsInOneString=true;
			fontStream.Seek(0,SeekOrigin.Begin);
			if (fitsInOneString)
			{
				bytesRead=fontStream.Read(buffer,0,maxChunk);
				writer.Write("<");
				
				for (int i=0;i<bytesRead;i++)
				{
					Byte j=buffer[i];
					if (j<16) writer.Write("0");
					writer.Write( Convert.ToString(j,16));
					if ((i+1)%32==0)
					{
						writer.WriteLine();
					}
				}
				writer.WriteLine("00>");
			}
			else
			{
				byte[] buf=new Byte[20];
				char[] arCh=new char[4];
				// Table directory: numTables is the big-endian 16-bit value at offset 4, and the
				// six bytes after it are skipped to reach the 16-byte table records at offset 12.
				fontStream.Position=4;
				fontStream.Read(buf,0,2);
				uint count=(uint)(((int)buf[0]<<8)|(int)buf[1]);
				ArrayList offsets;
				uint LocaOffset=0;
				uint GlyfOffset=0;
				uint LocaLength=0;
				uint offset;
				bool shortLoca=false;
				offsets=new ArrayList();
				fontStream.Position+=6;
				for (int i=0;i<count;i++)
				{
					fontStream.Read(buf,0,4);
					for (int j=0;j<4;j++)
					{
						arCh[j]=(char)buf[j];
					}
					fontStream.Position+=4;
					fontStream.Read(buf,0,4);
					offset=(((uint)buf[0]<<24)|((uint)buf[1]<<16)|((uint)buf[2]<<8)|(uint)buf[3]);
					offsets.Add(offset);
					if (arCh[0] == 'l' && arCh[1] == 'o' &&  arCh[2] == 'c'   &&   arCh[3] == 'a')
					{
						fontStream.Read(buf,0,4);
						LocaLength=(((uint)buf[0]<<24)|((uint)buf[1]<<16)|((uint)buf[2]<<8)|(uint)buf[3]);
						LocaOffset=offset;
					}
					else
					{
						if (arCh[0] == 'g' && arCh[1] == 'l' &&  arCh[2] == 'y'   &&   arCh[3] == 'f')
						{
							GlyfOffset=offset;
						}
						fontStream.Position+=4;
					}
				}
				// shortLoca is true when loca holds 4-byte entries (length 4 × (glyphCount+1)),
				// which are read as 32-bit offsets; otherwise entries are 16-bit and doubled.
				// Example: 100 glyphs with a 404-byte loca use 4-byte entries; with 202 bytes an
				// entry of 0x0010 means offset 32.
				if ((uint)LocaLength==(uint)(4*(glyphCount+1))) shortLoca=true;
				uint lastOffset=0;

				uint diff;
				fontStream.Seek(LocaOffset,SeekOrigin.Begin);
				for (int i=0;i<glyphCount;i++)
				{
					if (shortLoca)
					{
						fontStream.Read(buf,0,4);
						diff=((uint)buf[0]<<24)|((uint)buf[1]<<16)|((uint)buf[2]<<8)|(uint)buf[3];
					}
					else
					{
						fontStream.Read(buf,0,2);
						diff=((uint)buf[0]<<8)|(uint)buf[1];
						diff*=2;
					}
					// A glyph starting where the previous entry did adds no split point, so empty
					// glyphs add none; each start is made absolute by adding the glyf table
					// offset.
					if (lastOffset!=diff)
					{
						offsets.Add(diff+GlyfOffset);
					}
					lastOffset=diff;
				}
				offsets.Sort();

				uint startOffset=0;
				int index=0;
				// Reads run in order from position 0, so startOffset always equals the stream
				// position before each piece.
				fontStream.Position=0;
				
				// The sentinel one byte past the end gives the last piece a boundary, so the final
				// read takes the rest of the stream and the loop ends.
				offsets.Add((uint)(fontStream.Length+1));
				while (index<offsets.Count)
				{
					// Stops at the first boundary more than maxChunk past startOffset, leaving
					// offsets[index-1] as the furthest boundary that still fits.
					for (;index<offsets.Count;index++)
					{
						if ( (uint)offsets[index]-startOffset>maxChunk) break;
					}
					// If no boundary after startOffset fits, the next one is taken and the
					// oversized piece is split below. Example: boundaries 12 and 50000 from
					// startOffset 0: the first pass writes 12 bytes; the next finds
					// offsets[index-1]==12, moves on to 50000 and writes 32768 then 17220 bytes.
					if ( (uint)offsets[index-1]==startOffset) index++;
				
					// A single table or glyph longer than maxChunk is written in strings of maxChunk
					// bytes.
					if ( (uint)offsets[index-1]-startOffset>maxChunk)
					{
						uint length=(uint)offsets[index-1]-startOffset;
						while (length>0)
						{
							bytesRead=fontStream.Read(buffer,0,(int)Math.Min(length,(uint)maxChunk));
							if (bytesRead==0) break;
							WriteHexString(writer,buffer,bytesRead);
							length-=(uint)bytesRead;
						}
						startOffset=(uint)offsets[index-1];
					}
					else
					{
						bytesRead=fontStream.Read(buffer,0,(int)((uint)offsets[index-1]-startOffset));
						startOffset=(uint)offsets[index-1];
						writer.Write("<");
				
						for (int j=0;j<bytesRead;j++)
						{
							Byte b=buffer[j];
							if (b<16) writer.Write("0");
							writer.Write( Convert.ToString(b,16));
							if ((j+1)%32==0)
							{
								writer.WriteLine();
							}
						}
						if (bytesRead%2==0)
						{
							writer.WriteLine("00>");
						}
						else
						{
							writer.WriteLine(">");
						}
					}
				}
			}
			writer.WriteLine("] def");
			// currentdict end leaves the CIDFont dictionary on the stack, and it is registered as
			// a CIDFont resource named fontName. composefont then builds a Type 0 font from it and
			// the Identity CMap, and definefont stores that under the key pushed at the top.
			writer.WriteLine("currentdict end");
			writer.Write("(");
			writer.Write( fontName);
			writer.WriteLine( @") cvn exch /CIDFont defineresource pop");
			if (font.IsBold)
			{
				writer.Write(@"/TemporaryFont /Identity-V [ (");
			}
			else
				writer.Write(@"/TemporaryFont /Identity-H [ (");
			writer.Write( fontName);
			writer.WriteLine(@") cvn ] composefont");
			writer.WriteLine("definefont pop");
			writer.Write( "%%EndResource: Font ");
			writer.WriteLine( fontName);
			writer.WriteLine();
			writer.Flush();
			output.Seek(0, SeekOrigin.End);
		}

		/// <summary>
		/// One sfnts string: the bytes in hex, 32 to a line, with the 00 pad after an even count.
		/// </summary>
		private static void WriteHexString(System.IO.StreamWriter writer, byte[] buffer, int count)
		{
			writer.Write("<");
			for (int j=0;j<count;j++)
			{
				if (buffer[j]<16) writer.Write("0");
				writer.Write(Convert.ToString(buffer[j],16));
				if ((j+1)%32==0)
				{
					writer.WriteLine();
				}
			}
			writer.WriteLine(count%2==0 ? "00>" : ">");
		}

		/// <summary>
		/// записать заголовок файла и процедуры PS в поток output
		/// </summary>
		private void WriteHeader(Stream output,int pageCount)
		{		
			output.Seek(0, SeekOrigin.End);
			// The header lines are flushed before the procedure set is copied as raw bytes, so
			// they land ahead of it; disposing this StreamWriter would close output.
			StreamWriter headerWriter = new StreamWriter(output);
			headerWriter.WriteLine( "%!PS-Adobe-3.0");
	
			headerWriter.Write( "%%Pages: ");
			headerWriter.WriteLine(pageCount.ToString());
			headerWriter.Flush();
			Stream procSet=null;
			// The procedure set is the first embedded manifest resource whose name ends in
			// ProcSet.txt.
			foreach( string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames()) 
			{
				if ( resourceName.EndsWith("ProcSet.txt") )
				{
					procSet = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
					break;
				}
			}
			byte[] buffer=new Byte[3000];
			int Count=procSet.Read(buffer,0,buffer.Length);
			output.Write(buffer,0,Count);
		}
		#endregion

		#region свойства
		public object this[string name]
		{
			get
			{
				return this.resources[name];
			}
		}

		#endregion
    
    
		/// <summary>
		/// возвращает таблицу ресурсов
		/// </summary>
		public Hashtable GetResources()
		{
			return this.resources;
		}

		/// <summary>
		/// запись цвета Pattern в перечень ресурсов, возвращает имя ресурса для записи на страницу
		/// </summary>
		public string AddPattern(Reader.Drawing.Colors.PatternColorSpace.PatternKind pattern) 
		{
			// Names are PS_Patt plus the count, zero-padded below 10: the first pattern is
			// PS_Patt01, the tenth PS_Patt10, the hundredth PS_Patt100.
			patternCount++;
		
			string name=patternCount.ToString();
			if (patternCount<10) name='0'+name;
			name="PS_Patt"+name;

			patternNames[pattern]=name;

			

			// The pattern's drawing comes from its PatternResource, whose joined layers become the
			// PaintProc body.
			PatternResource patternResource= pattern.Document as PatternResource;
			MemoryStream content=patternResource.GetStream() as MemoryStream;
	
			MemoryStream result = new MemoryStream();
			StreamWriter writer = new StreamWriter(result);

			App.Core.BoundingBox bounds = pattern.Document.Bounds;
			writer.Write("/"); writer.WriteLine(name);
			writer.Write("<<");
			// A coloured tiling pattern whose cell is the document's bounds; XStep and YStep equal
			// its width and height, so tiles meet edge to edge.
			writer.WriteLine("/PatternType 1");
			writer.WriteLine("/PaintType 1");
			writer.WriteLine("/TilingType 1");
			writer.Write("/BBox [");
			writer.Write(bounds.Left.ToString().Replace(',','.'));
			writer.Write(" ");    
			writer.Write(bounds.Bottom.ToString().Replace(',','.'));
			writer.Write(" ");    
			writer.Write(bounds.Right.ToString().Replace(',','.'));
			writer.Write(" ");    
			writer.Write(bounds.Top.ToString().Replace(',','.'));
			writer.WriteLine("]");
                
			writer.Write("/XStep ");
			writer.WriteLine(bounds.Width.ToString().Replace(',','.'));
			writer.Write("/YStep ");
			writer.WriteLine(bounds.Height.ToString().Replace(',','.'));
			// PaintProc gets the pattern dictionary as operand; begin makes it current for the
			// content, and the matching end follows the content.
			writer.WriteLine("/PaintProc\n{\nbegin");
			// Text is flushed before the content bytes are appended, and a fresh writer continues
			// after them, keeping the pieces in order; StreamWriter(Stream) writes UTF-8 without a
			// byte order mark, so extra writers add no stray bytes.
			writer.Flush();
			//write data
			content.WriteTo(result);
			result.Seek(0, SeekOrigin.End);
			writer = new StreamWriter(result);
			// defineresource takes the name and dictionary written above and registers them in the
			// Pattern category; pop drops the returned instance.
			writer.WriteLine("end\n}bind\n>>\n/Pattern defineresource pop");
			writer.Flush();
			resources.Add(name,result);

			return name;
		}

		/// <summary>
		/// запись градиентного цвета в перечень ресурсов, возвращает имя ресурса для записи на страницу
		/// </summary>
		public string AddGradient(Reader.Drawing.Colors.GradientBrush brush, App.Core.BoundingBox bounds)
		{
			gradientCount++;
		
			string name=gradientCount.ToString();
			if (gradientCount<10) name='0'+name;
			name="PS_Grad"+name;

			// The key holds the brush and bounds as given; FindGradientName later looks up the
			// brush resolved for those bounds.
			gradientNames[new GradientKey(brush, bounds)]=name;
		


			Reader.Drawing.Colors.GradientBrush.GradientPaint paint = brush.Profile as Reader.Drawing.Colors.GradientBrush.GradientPaint;
		
			MemoryStream result = new MemoryStream();
			StreamWriter writer = new StreamWriter(result);
			writer.Write("/");
			writer.WriteLine(name);
			writer.Write("<<");
			// A radial paint becomes ShadingType 3 with Coords [x0 y0 0 x1 y1 r], a start circle
			// of radius 0 at A; any other paint becomes axial ShadingType 2 from A to B.
			if  (  paint.B  is  App.Core.RadialBounds  )
			{
				writer.WriteLine("/ShadingType 3");
				writer.Write("/Coords [");
				writer.Write(paint.A.PosX.ToString().Replace(',','.')); 
				writer.Write(' ');  
				writer.Write(paint.A.PosY.ToString().Replace(',','.'));
				writer.Write(" 0 ");
				writer.Write(paint.B.PosX.ToString().Replace(',','.')); 
				writer.Write(" "); 
				writer.Write(paint.B.PosY.ToString().Replace(',','.')); 
				writer.Write(" ");  
				writer.Write(((App.Core.RadialBounds)(paint.B)).Radius.ToString().Replace(',','.')); 
				writer.WriteLine("] ");
			}
			else
			{
				writer.WriteLine("/ShadingType 2");
				writer.Write("/Coords [");
				writer.Write(paint.A.PosX.ToString().Replace(',','.')); 
				writer.Write(" "); 
				writer.Write(paint.A.PosY.ToString().Replace(',','.')); 
				writer.Write(" "); 
				writer.Write(paint.B.PosX.ToString().Replace(',','.')); 
				writer.Write(" "); 
				writer.Write(paint.B.PosY.ToString().Replace(',','.'));
				writer.WriteLine("] ");
			}

			// A type 3 stitching function with one linear (N 1) type 2 piece per pair of adjacent
			// stops, from stop i's Out color to stop i+1's In color; Bounds lists the inner stop
			// offsets. Example: offsets 0, 0.4, 1 give two pieces, Bounds [0.4] and Encode [0 1 0
			// 1].
			System.Collections.IList stops = paint.GetStops();
			writer.WriteLine("/ColorSpace /DeviceRGB");
			writer.WriteLine("/Function <</FunctionType 3");
			writer.WriteLine("/Domain [0 1]");
			writer.Write("/Functions [");
			for (int i=0;i<stops.Count-1;i++)
			{
				writer.WriteLine("<</FunctionType 2");
				writer.WriteLine("/Domain [0 1]");
				writer.Write("/C0 [");
				for (int j=0;j< ((Reader.Drawing.Colors.GradientBrush.GradientStop)stops[i]).Out.Components.Length;j++)
				{
					writer.Write( ((Reader.Drawing.Colors.GradientBrush.GradientStop)stops[i]).Out.Components[j].ToString().Replace(',','.'));
					writer.Write(" ");
				}
				writer.WriteLine("]");
				writer.Write("/C1 [");
				for (int j=0;j< ((Reader.Drawing.Colors.GradientBrush.GradientStop)stops[i+1]).In.Components.Length;j++)
				{
					writer.Write( ((Reader.Drawing.Colors.GradientBrush.GradientStop)stops[i+1]).In.Components[j].ToString().Replace(',','.'));
					writer.Write(" ");
				}
				writer.WriteLine("]");
				writer.WriteLine("/N 1");
				writer.Write(">>");
			}
			writer.WriteLine(" ]");
			writer.Write("/Bounds [");
			for (int i=1;i<stops.Count-1;i++)
			{
				writer.Write( ((Reader.Drawing.Colors.GradientBrush.GradientStop)stops[i]).Offset.ToString().Replace(',','.'));
				writer.Write(" ");
			}
			writer.WriteLine("]");
			writer.Write("/Encode [");
			for (int i=0;i<stops.Count-1;i++)writer.Write( "0 1 ");
			writer.WriteLine("]");
			writer.WriteLine(">> >>");
			// Trace: with /name and the shading on the stack, a 2-entry dictionary is begun and
			// PatternType 2 defined; exch brings the shading up so /Shading exch def stores it,
			// and defineresource registers the shading pattern under /name.
			writer.WriteLine("2 dict dup begin /PatternType 2 def exch/Shading exch def end /Pattern defineresource pop");
			writer.Flush();
			resources.Add(name,result);
			return name;
		}
    
		/// <summary>
		/// запись картинки в поток и добавление имени в hashtable на вывод; возвращает имя ресурса для записи на страницу
		/// </summary>
		public string AddImage(MemoryStream ImageStream)
		{
			// NextImageName leaves the count unchanged; the increment below advances it, so the
			// returned name is the one just used.
			string name=NextImageName();
  
			imageCount++;
			MemoryStream result = new MemoryStream();
			StreamWriter writer = new StreamWriter(result);		
			// The image bytes are read from the file itself up to %%EndData through SubFileDecode
			// (EODCount 0 stops at its first occurrence), and ReusableStreamDecode makes them
			// readable again; after the data, exch def binds that stream to the name.
			writer.WriteLine("\ncurrentfile <</EODCount 0 /EODString (%%EndData) >> /SubFileDecode filter\n/ReusableStreamDecode\n%%BeginData\nfilter");
			writer.Flush();			
			result.Seek(0, SeekOrigin.End);
			ImageStream.WriteTo(result);
			result.Seek(0, SeekOrigin.End);
			writer= new StreamWriter(result);
			writer.Write("\n%%EndData\n/");
			writer.Write(name);	
			writer.WriteLine(" exch def");
			writer.Flush();
			resources.Add(name,result);

			return name;
		}
	
		/// <summary>
		/// запись формы в поток и добавление имени в hashtable на вывод; возвращает имя ресурса для записи на страницу
		/// </summary>
		public string AddForm(MemoryStream formStream, App.Core.BoundingBox bounds)
		{
			// Only the form dictionary's entries are stored; Save writes the name with fixed bytes
			// before them and after them.
			string name=NextFormName();
			formCount++;
			MemoryStream result = new MemoryStream();
			StreamWriter writer = new StreamWriter(result);		
			writer.WriteLine("/FormType 1");
			writer.WriteLine("/Matrix [1 0 0 1 0 0]");
			writer.Write("/BBox [");
			writer.Write(bounds.Left.ToString().Replace(',','.'));
			writer.Write(' ');    
			writer.Write(bounds.Bottom.ToString().Replace(',','.'));
			writer.Write(' ');    
			writer.Write(bounds.Right.ToString().Replace(',','.'));
			writer.Write(' ');    
			writer.Write(bounds.Top.ToString().Replace(',','.'));
			writer.WriteLine(']');
			writer.WriteLine("/PaintProc");
			// execform calls the procedure with the form dictionary, which it takes off.
			writer.Write("{pop ");
			writer.Flush();
		
			result.Seek(0, SeekOrigin.End);
			formStream.WriteTo(result);
			// A leading zero is not octal in C#, so 010 is the byte value ten.
			result.WriteByte(010);
			result.WriteByte(125); //125 = "}"
			resources.Add(name,result);
			return name;
		}
	

		/// <summary>
		/// метод возвращает имя для формы изображения
		/// </summary>
		public string NextImageName()
		{
			//  PS_FormImage+n(2 цифры)
		
			imageCount++;
			// Builds the name the next AddImage will use, raising the count only for this and then
			// restoring it; after two images it returns PS_FormImage03.
			string number;
			if (imageCount<10) number="0"+imageCount ;else number=imageCount.ToString();
			string name="PS_FormImage"+number;
			imageCount--;
			return name;
		}

		/// <summary>
		/// метод возвращает имя для формы
		/// </summary>
		public string NextFormName()
		{
			//  PS_Form+n(2 цифры)
		
			formCount++;
			// Same scheme as NextImageName: PS_Form plus the next count, with formCount left
			// unchanged.
			string number;
			if (formCount<10) number="0"+formCount ;else number=formCount.ToString();
			string name="PS_Form"+number;
			formCount--;
			return name;
		}

		/// <summary>
		/// запись шрифта и добавление имени в hashtable на вывод; возвращает имя ресурса для записи на страницу
		/// </summary>
		public string AddFont(App.Drawing.Charting.IFontFace font)
		{
			// A DecoratedFont is replaced by its Parent, the object FindFontName later compares by
			// reference.
			if (font is DecoratedFont)
			{
				font = ((DecoratedFont)font).Parent;
			}
			string name=NextFontName();
			fontCount++;
			// Each call adds a new name, even for a font already stored; the counter keeps names
			// distinct, as Hashtable.Add throws on a repeated key.
			resources.Add(name,font);
			return name;
		}

		/// <summary>
		/// метод возвращает имя для шрифта
		/// </summary>
		public string NextFontName()
		{
			fontCount++;
			string number;
			if (fontCount<10) number="0"+fontCount ;else number=fontCount.ToString();
			string name="PS_F"+number;
			fontCount--;
			return name;
		}

		/// <summary>
		/// метод возвращает имя шрифта, по имени xml-структуру шрифта 
		/// </summary>
		public string FindFontByPath(App.Drawing.Charting.IFontFace font)
		{
			// Returns the first font entry with the same Path in the table's enumeration order, or
			// null.
			foreach (DictionaryEntry entry in this.resources)
			{
				if (entry.Value is App.Drawing.Charting.IFontFace)
				{
					if ( ((IFontFace)entry.Value).Path==font.Path)
					return entry.Key as string;
				}
			}
			return null;
		}
	    
    

		/// <summary>
		/// метод возвращает имя шрифта, по xml-структуре шрифта
		/// </summary>
		public string FindFontName(App.Drawing.Charting.IFontFace font)
		{
			if (font is DecoratedFont)
			{
				font = ( (DecoratedFont)font ).Parent;
			}
			foreach (string key in this.resources.Keys)
			{
				// The values are typed object here, so this compares references.
				if (this.resources[key]==font)
				{
					return key;
				}
				
			}
			return null;
		}

		/// <summary>
		/// метод возвращает имя градиентного цвета
		/// </summary>
		public string FindGradientName(ref Reader.Drawing.Colors.IColor color, App.Core.BoundingBox bounds)
		{
			// The caller's color is replaced through ref by the brush resolved for these bounds,
			// and that brush with the bounds forms the key; null when no such gradient was added.
			color = ((Reader.Drawing.Colors.GradientBrush)color).Resolve(bounds, Reader.Drawing.Colors.GradientBrush.DefaultMode);
			if (gradientNames[new GradientKey(color,bounds)]==null) return null;
			return (string)gradientNames[new GradientKey(color,bounds)];
		}

		/// <summary>
		/// метод возвращает имя цвета Pattern
		/// </summary>
		public string FindPatternName(Reader.Drawing.Colors.PatternColorSpace.PatternKind pattern)
		{
			// The pattern object itself is the key, compared by its own Equals and GetHashCode.
			if (patternNames[pattern]==null) return null;
			return (string)patternNames[pattern];
		}

		/// <summary>
		/// определяет, является ли идентификатор ссылкой на форму изображения (images)
		/// </summary>
		public  bool IsImageName(string name)
		{	
			if (name.IndexOf("PS_FormImage")==-1) return false; else return true;
		}

		/// <summary>
		/// определяет, является ли идентификатор ссылкой на форму (forms)
		/// </summary>
		public bool IsFormName(string name)
		{	
			// The prefix is matched anywhere in the name, so PS_FormImage names match too.
			if (name.IndexOf("PS_Form")==-1) return false; else return true;
		}

		/// <summary>
		/// определяет, является ли идентификатор ссылкой на шрифт (fonts)
		/// </summary>
		public bool IsFontName(string name)
		{
			// Decided by the stored value's type, not by prefix; false for names not in the table.
			if (this.resources[name] is App.Drawing.Charting.IFontFace) return true; else return false;
		}

		/// <summary>
		/// определяет, является ли идентификатор ссылкой на Pattern
		/// </summary>
		public bool IsPatternName(string name)
		{	
			if (name.IndexOf("PS_Patt")==-1) return false; else return true;
		}

		/// <summary>
		/// определяет, является ли идентификатор ссылкой на Градиентный цвет
		/// </summary>
		public bool IsGradientName(string name)
		{	
			if (name.IndexOf("PS_Grad")==-1) return false; else return true;
		}

		/// <summary>
		/// добавить в строку ("Document pages" _header), код, определяющий цвета Градиента
		/// </summary>
		public void AppendGradientShadings(ref string header)
		{
			foreach (string name in this.GetResources().Keys)
			{
				if (this.IsGradientName(name))
				{
					// Each line looks up the Pattern resource Save defines under the gradient name
					// and binds it to Shd_ plus that name, so the lines must run after those
					// definitions.
					header+="/"+name+" /Pattern findresource  /Shd_"+name+" exch def\n";
				}
			}
		}

		/// <summary>
		/// добавить в строку ("Document pages" _header), код, определяющий цвета Pattern
		/// </summary>
		public void AppendPatternResources(ref string header)
		{
			foreach (string name in this.GetResources().Keys)
			{
				if (this.IsPatternName(name))
				{
					header+="/"+name+" /Pattern findresource  /Ptrn_"+name+" exch def\n";
				}
			}
		}

		/// <summary>
		/// методом осуществляется запись ресурсов из hashtable на вывод, а также записывается на вывод заголовок
		/// </summary>
		public void Save(Stream output, int pageCount)
		{
			// Header and procedure set come first; resources follow in the Hashtable's enumeration
			// order, not the order they were added.
			this.WriteHeader(output,pageCount);
	
			foreach (string name in this.GetResources().Keys)
			{
				// Fonts are tested first, by stored type; the other kinds are told apart by name
				// prefix.
				if (this.IsFontName(name))
				{
					this.WriteFont((IFontFace)this.resources[name], output);
				}
				else 
				{
					if (this.IsGradientName(name))
					{
						((MemoryStream)this.resources[name]).WriteTo(output);
					}
					else
					{
						if (this.IsPatternName(name))
						{
							((MemoryStream)this.resources[name]).WriteTo(output);
						}
						else
						{
							// Images are tested before forms because IsFormName also matches
							// PS_FormImage names.
							if (this.IsImageName(name))
							{
								((MemoryStream)this.resources[name]).WriteTo(output);
							}
							else
							{
								if (this.IsFormName(name))
								{
									MemoryStream form=new MemoryStream();
									form=((MemoryStream)this.resources[name]);
									// Names go out one byte per char, which holds for the ASCII
									// names generated here.
									byte[] nameBytes=new Byte[name.Length];
									for (int i=0;i<name.Length;i++) nameBytes[i]=(byte)name[i];
									output.WriteByte(010);output.WriteByte((byte)0X2F);output.Write(nameBytes,0,nameBytes.Length);output.WriteByte(010);
									output.WriteByte(0x3C);output.WriteByte(0x3C);output.WriteByte(0x0A);
									form.WriteTo(output);
									output.Seek(0,SeekOrigin.End);
									byte[] formEnd=new Byte[]{0x0A, 0x3E, 0x3E, 0x0A, 0x64, 0x65, 0x66, 0x0A, 0x0A};
									output.Write(formEnd,0,formEnd.Length);
								}
							}
						}
					}
        
      
				}
			}
			output.Seek(0,SeekOrigin.End);

		}
	}
}
