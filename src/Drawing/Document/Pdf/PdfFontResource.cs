namespace Drawing.Document.Pdf{
  using System;
  using System.Collections;
  using System.IO;
  using System.Text;
  using App.Markers;
  using App.Model;
  using App.Drawing.Charting;
  using App.Drawing.Surfaces;

  /// <summary>
  /// Fills the font dictionaries of a PDF file once all text is written. A standard font is named
  /// only, with WinAnsiEncoding for the Latin ones. A TrueType font becomes a Type0 font over a
  /// CIDFontType2 whose CIDs are the UTF-16 codes the text is written in; it embeds the font file,
  /// cut down to the glyphs used when it is a subset. A font with CFF outlines becomes a Type0 font
  /// over a CIDFontType0 whose embedded CID-keyed CFF font takes the same CIDs.
  /// </summary>
  internal class PdfFontResource{
    private PdfRenderer renderer;
    public PdfFontResource(PdfRenderer renderer){
      this.renderer=renderer;
      }
    public void Write(IFontFace face,PdfDictionary font){
      if(face is DecoratedFont)face=((DecoratedFont)face).Parent;
      font["Type"]=PdfFactory.CreateName("Font");
      if(face is PdfFont){
        font["Subtype"]=PdfFactory.CreateName("Type1");
        font["BaseFont"]=PdfFactory.CreateName(face.PostScriptName);
        if((int)((PdfFont)face).Name<12)font["Encoding"]=PdfFactory.CreateName("WinAnsiEncoding");
        return;
        }
      FontDefinition definition=face as FontDefinition;
      if(definition==null)return;
      FontInfo info=definition.Info;
      // Every code that maps to a used glyph, in code order.
      ArrayList codes=new ArrayList();
      foreach(int code in info.CharacterMap.Codes)
        if(code<0x10000&&definition.Glyphs.ContainsKey(info.GetGlyphIndex(code)))codes.Add(code);
      string name=face.PostScriptName;
      if(definition.IsSubset)name=SubsetTag(codes)+"+"+name;
      font["Subtype"]=PdfFactory.CreateName("Type0");
      font["BaseFont"]=PdfFactory.CreateName(name);
      font["Encoding"]=PdfFactory.CreateName("Identity-H");
      PdfDictionary cidFont=PdfFactory.CreateDictionary();
      cidFont["Type"]=PdfFactory.CreateName("Font");
      bool cff=info.TablePrefix=="OpenType";
      cidFont["Subtype"]=PdfFactory.CreateName(cff?"CIDFontType0":"CIDFontType2");
      cidFont["BaseFont"]=PdfFactory.CreateName(name);
      PdfDictionary system=PdfFactory.CreateDictionary();
      system["Registry"]=PdfFactory.CreateString("Adobe");
      system["Ordering"]=PdfFactory.CreateString("Identity");
      system["Supplement"]=PdfFactory.CreateInteger(0);
      cidFont["CIDSystemInfo"]=system;
      PdfArray widths=PdfFactory.CreateArray();
      MemoryStream map=new MemoryStream();
      StringBuilder unicode=new StringBuilder();
      int written=0;
      foreach(int code in codes){
        int glyph=info.GetGlyphIndex(code);
        widths.Add(PdfFactory.CreateInteger(code));
        widths.Add(PdfFactory.CreateArray(false,new double[]{Math.Round(info.GetAdvanceWidth(glyph)*1000.0/info.UnitsPerEm)}));
        while(map.Length<code*2)map.WriteByte(0);
        map.WriteByte((byte)(glyph>>8));
        map.WriteByte((byte)glyph);
        // A bfchar block holds at most 100 entries.
        if(written%100==0)unicode.Append(written==0?"":"endbfchar\n").Append(Math.Min(100,codes.Count-written)).Append(" beginbfchar\n");
        unicode.AppendFormat("<{0:X4}> <{0:X4}>\n",code);
        written++;
        }
      cidFont["W"]=widths;
      map.Position=0;
      // A CFF font is written CID-keyed, its CIDs being the codes, so it needs no map.
      if(!cff)cidFont["CIDToGIDMap"]=renderer.Document.Objects.Add(PdfFactory.CreateStream(map));
      IFontMetrics metrics=info;
      App.Core.BoundingBox box=metrics.Bounds;
      PdfDictionary descriptor=PdfFactory.CreateDictionary();
      descriptor["Type"]=PdfFactory.CreateName("FontDescriptor");
      descriptor["FontName"]=PdfFactory.CreateName(name);
      descriptor["Flags"]=PdfFactory.CreateInteger((info.IsFixedPitch?1:0)|32|(info.IsItalic?64:0));
      descriptor["FontBBox"]=PdfFactory.CreateArray(false,new double[]{Math.Round(box.Left*1000),Math.Round(box.Bottom*1000),Math.Round(box.Right*1000),Math.Round(box.Top*1000)});
      descriptor["ItalicAngle"]=PdfFactory.CreateNumber(info.ItalicAngle);
      descriptor["Ascent"]=PdfFactory.CreateNumber(Math.Round(metrics.LeftBearing()*1000));
      descriptor["Descent"]=PdfFactory.CreateNumber(Math.Round(metrics.RightBearing()*1000));
      descriptor["CapHeight"]=PdfFactory.CreateNumber(Math.Round(metrics.TotalHeight()*1000));
      descriptor["StemV"]=PdfFactory.CreateInteger(info.WeightClass>=600?120:80);
      MemoryStream program=new MemoryStream();
      face.WriteTo(program,face.IsEmbedded);
      if(program.Length>0){
        program.Position=0;
        PdfStream file=PdfFactory.CreateStream(program);
        if(cff){
          file.Dictionary["Subtype"]=PdfFactory.CreateName("CIDFontType0C");
          descriptor["FontFile3"]=renderer.Document.Objects.Add(file);
          }
        else{
          file.Dictionary["Length1"]=PdfFactory.CreateInteger(program.Length);
          descriptor["FontFile2"]=renderer.Document.Objects.Add(file);
          }
        }
      cidFont["FontDescriptor"]=renderer.Document.Objects.Add(descriptor);
      PdfArray descendants=PdfFactory.CreateArray();
      descendants.Add(renderer.Document.Objects.Add(cidFont));
      font["DescendantFonts"]=descendants;
      string cmap="/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n"
        +"/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n1 begincodespacerange\n<0000> <FFFF>\nendcodespacerange\n"
        +unicode+(written>0?"endbfchar\n":"")+"endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n";
      font["ToUnicode"]=renderer.Document.Objects.Add(PdfFactory.CreateStream(new MemoryStream(Encoding.ASCII.GetBytes(cmap))));
      }
    /// <summary>
    /// Six capital letters that follow from the characters of the subset.
    /// </summary>
    internal static string SubsetTag(ArrayList codes){
      uint hash=2166136261;
      foreach(int code in codes)hash=(hash^(uint)code)*16777619;
      StringBuilder tag=new StringBuilder();
      for(int i=0;i<6;i++){
        tag.Append((char)('A'+hash%26));
        hash/=26;
        }
      return tag.ToString();
      }
    }
}
