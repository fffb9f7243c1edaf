namespace Drawing.Document.Pdf{
  using System;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Globalization;
  using System.IO;
  using System.Text;
  using App.Core;
  using App.Markers;
  using App.Drawing.Document;
  using Reader.Drawing;
  using Reader.Drawing.Colors;

  /// <summary>
  /// Writes one layer of a page or form as a PDF content stream. Colours with one, three or four
  /// components go out as gray, RGB or CMYK; images become image XObjects of the page.
  /// </summary>
  internal class PdfLayerWriter:DrawingContext{
    private StringBuilder content=new StringBuilder();
    private PdfResourceManager resources;
    private int moveStart=-1,moveEnd=-1;
    public PdfLayerWriter(DocumentObject page,PageOptions layer,PdfResourceManager resources):base(page,layer){
      this.resources=resources;
      }
    public PageOptions Layer{
      get{return key;}
      }
    private PdfLayerWriter Op(string op,params double[] values){
      resources.ProcSets.Pdf=true;
      foreach(double value in values){
        content.Append(Format(value));
        content.Append(' ');
        }
      content.Append(op);
      content.Append('\n');
      return this;
      }
    /// <summary>
    /// Numbers are written with at most the document's precision in decimals and no exponent.
    /// </summary>
    private string Format(double value){
      string text=Math.Round(value,owner.Document.Precision).ToString("0.########",CultureInfo.InvariantCulture);
      return text=="-0"?"0":text;
      }
    public override DrawingContext MoveTo(double x,double y){
      base.MoveTo(x,y);
      moveStart=content.Length;
      Op("m",x,y);
      moveEnd=content.Length;
      return this;
      }
    public override DrawingContext LineTo(double x,double y){
      base.LineTo(x,y);
      return Op("l",x,y);
      }
    public override DrawingContext AppendCubicCurve(double x1,double y1,double x2,double y2,double x3,double y3){
      base.AppendCubicCurve(x1,y1,x2,y2,x3,y3);
      return Op("c",x1,y1,x2,y2,x3,y3);
      }
    public override DrawingContext ClosePath(){
      base.ClosePath();
      return Op("h");
      }
    public override DrawingContext AddRectangle(double x,double y,double width,double height){
      base.MoveTo(x,y);
      return Op("re",x,y,width,height);
      }
    public override DrawingContext PaintPath(PageOptions2 mode){
      if((mode&PageOptions2.Readonly)!=0)Op("h");
      if((mode&PageOptions2.Locked)!=0)Op("W*");
      else if((mode&PageOptions2.Hidden)!=0)Op("W");
      bool fill=(mode&PageOptions2.Selectable)!=0,stroke=(mode&PageOptions2.Printable)!=0,evenOdd=(mode&PageOptions2.Archived)!=0;
      if(fill&&stroke)return Op(evenOdd?"B*":"B");
      if(fill)return Op(evenOdd?"f*":"f");
      if(stroke)return Op("S");
      return Op("n");
      }
    public override DrawingContext SaveState(){
      base.SaveState();
      return Op("q");
      }
    public override DrawingContext RestoreState(){
      base.RestoreState();
      return Op("Q");
      }
    public override DrawingContext SetTransform(AffineTransform matrix){
      base.SetTransform(matrix);
      return Op("cm",matrix.Elements);
      }
    /// <summary>
    /// A colour whose alpha differs from the one before also sets the opacity.
    /// </summary>
    public override DrawingContext SetStrokeColor(IColor color){
      double alpha=State.StrokeColor==null?1:State.StrokeColor.Alpha;
      base.SetStrokeColor(color);
      WriteAlpha(color,alpha,true);
      return WriteColor(color,true);
      }
    public override DrawingContext SetFillColor(IColor color){
      double alpha=State.FillColor==null?1:State.FillColor.Alpha;
      base.SetFillColor(color);
      WriteAlpha(color,alpha,false);
      return WriteColor(color,false);
      }
    private void WriteAlpha(IColor color,double before,bool stroke){
      if(color.Alpha!=before)
        content.Append('/').Append(resources.GetAlphaStateName(color.Alpha,!stroke)).Append(" gs\n");
      }
    /// <summary>
    /// A gradient is a shading pattern; PDF places patterns in the default space of the page or
    /// form, so its transform is followed by the current one.
    /// </summary>
    private DrawingContext WriteColor(IColor color,bool stroke){
      Reader.Drawing.Colors.PatternColorSpace pattern=color as Reader.Drawing.Colors.PatternColorSpace;
      if(pattern!=null){
        string tile=resources.GetPatternName((Reader.Drawing.Colors.PatternColorSpace.PatternKind)pattern.Profile);
        content.Append(stroke?"/Pattern CS /":"/Pattern cs /").Append(tile).Append(stroke?" SCN\n":" scn\n");
        return this;
        }
      GradientBrush gradient=color as GradientBrush;
      if(gradient!=null){
        GradientBrush.GradientPaint paint=(GradientBrush.GradientPaint)gradient.Profile;
        GradientBrush placed=new GradientBrush(paint.A,paint.B,paint.GetStops(),false);
        GradientBrush.GradientPaint placedPaint=(GradientBrush.GradientPaint)placed.Profile;
        placedPaint.Spread=paint.Spread;
        placedPaint.Transform=AffineTransform.Multiply(paint.Transform,State.Transform);
        IColor shading=placed;
        string name=resources.GetShadingName(ref shading,null);
        content.Append(stroke?"/Pattern CS /":"/Pattern cs /").Append(name).Append(stroke?" SCN\n":" scn\n");
        return this;
        }
      double[] c=color.Components;
      switch(c.Length){
        case 1:return Op(stroke?"G":"g",c);
        case 4:return Op(stroke?"K":"k",c);
        default:
          RgbColor rgb=color.ToRgb();
          return Op(stroke?"RG":"rg",rgb.Components);
        }
      }
    public override DrawingContext SetLineWidth(double width){
      base.SetLineWidth(width);
      return Op("w",width);
      }
    public override DrawingContext SetLineCap(System.Drawing.Drawing2D.LineCap cap){
      base.SetLineCap(cap);
      return Op("J",cap==System.Drawing.Drawing2D.LineCap.Round?1:cap==System.Drawing.Drawing2D.LineCap.Square?2:0);
      }
    public override DrawingContext SetLineJoin(System.Drawing.Drawing2D.LineJoin join){
      base.SetLineJoin(join);
      return Op("j",join==System.Drawing.Drawing2D.LineJoin.Round?1:join==System.Drawing.Drawing2D.LineJoin.Bevel?2:0);
      }
    /// <summary>
    /// A soft mask: the luminance of the region's form, a transparency group.
    /// </summary>
    public override DrawingContext DrawRegion(Toolkit.Drawing.Images.PageRegion region){
      PdfFormCanvas canvas=region.Document as PdfFormCanvas;
      if(canvas==null)return this;
      content.Append('/').Append(resources.GetMaskStateName(canvas.Reference)).Append(" gs\n");
      return this;
      }
    public override DrawingContext SetWordSpacing(double spacing){
      return Op("Tw",spacing);
      }
    public override DrawingContext SetCharacterSpacing(double spacing){
      return Op("Tc",spacing);
      }
    public override DrawingContext SetDash(params double[] dashes){
      content.Append('[');
      for(int i=0;i<dashes.Length-1;i++)
        content.Append(Format(dashes[i])).Append(i<dashes.Length-2?" ":"");
      content.Append("] ");
      return Op("d",dashes.Length>0?dashes[dashes.Length-1]:0);
      }
    /// <summary>
    /// The form goes out once as a form XObject of all its layers, named in this layer's
    /// resources.
    /// </summary>
    public override DrawingContext DrawForm(DocumentObject form){
      PdfFormCanvas canvas=form as PdfFormCanvas;
      if(canvas==null)return this;
      DrawForm(resources.GetXObjectName(canvas.Reference));
      return this;
      }
    public override DrawingContext SetMiterLimit(double limit){
      base.SetMiterLimit(limit);
      return Op("M",limit);
      }
    /// <summary>
    /// The image is stored as 8-bit RGB; its alpha, when not fully opaque, becomes a soft mask.
    /// </summary>
    public override DrawingContext DrawImage(System.Drawing.Image image,BoundingBox bounds){
      Bitmap bitmap=new Bitmap(image);
      int w=bitmap.Width,h=bitmap.Height;
      byte[] rgb=new byte[w*h*3],alpha=new byte[w*h];
      bool opaque=true;
      for(int y=0;y<h;y++)
        for(int x=0;x<w;x++){
          Color pixel=bitmap.GetPixel(x,y);
          int i=y*w+x;
          rgb[3*i]=pixel.R;rgb[3*i+1]=pixel.G;rgb[3*i+2]=pixel.B;
          alpha[i]=pixel.A;
          if(pixel.A!=255)opaque=false;
          }
      bitmap.Dispose();
      IObjectTable objects=((PdfRenderer)owner.Document).Document.Objects;
      PdfStream stream=ImageStream(rgb,w,h,"DeviceRGB");
      if(!opaque)
        stream.Dictionary["SMask"]=objects.Add(ImageStream(alpha,w,h,"DeviceGray"));
      PdfReference reference=objects.Add(stream);
      string name=resources.GetXObjectName(reference);
      resources.ProcSets.ImageColor=true;
      Op("q");
      Op("cm",bounds.Width,0,0,bounds.Height,bounds.Left,bounds.Bottom);
      content.Append('/').Append(name).Append(" Do\n");
      return Op("Q");
      }
    private static PdfStream ImageStream(byte[] samples,int width,int height,string space){
      PdfStream stream=PdfFactory.CreateStream(new MemoryStream(samples));
      stream.Dictionary["Type"]=PdfFactory.CreateName("XObject");
      stream.Dictionary["Subtype"]=PdfFactory.CreateName("Image");
      stream.Dictionary["Width"]=PdfFactory.CreateInteger(width);
      stream.Dictionary["Height"]=PdfFactory.CreateInteger(height);
      stream.Dictionary["ColorSpace"]=PdfFactory.CreateName(space);
      stream.Dictionary["BitsPerComponent"]=PdfFactory.CreateInteger(8);
      return stream;
      }
    /// <summary>
    /// Writes a text object at the current point. A MoveTo right before it only places the text,
    /// so it is taken back out of the path. The characters become glyphs the font keeps for its
    /// subset.
    /// </summary>
    public override DrawingContext ShowText(string text){
      App.Drawing.Charting.IFontFace font=State.Text.Font;
      if(font==null||text.Length==0)return this;
      if(content.Length==moveEnd)content.Length=moveStart;
      foreach(char c in text)font.TrySubset(font.GetGlyphIndex(c),false);
      string name=resources.GetFontName(font);
      resources.ProcSets.Text=true;
      content.Append("BT\n/").Append(name).Append(' ').Append(Format(State.Text.Size)).Append(" Tf\n");
      if(State.Text.Scale!=1)Op("Tz",State.Text.Scale*100);
      if(State.Text.IsRenderModeSet){
        bool fill=(State.Text.Mode&PageOptions2.Selectable)!=0,stroke=(State.Text.Mode&PageOptions2.Printable)!=0;
        Op("Tr",fill&&stroke?2:stroke?1:fill?0:3);
        }
      Op("Td",currentPoint.X,currentPoint.Y);
      MemoryStream bytes=new MemoryStream();
      PdfStringWriter.WriteTextObject(font,text,owner.Document.Recorder,bytes,owner);
      foreach(byte b in bytes.ToArray())content.Append((char)b);
      content.Append(" Tj\nET\n");
      return this;
      }
    public override DrawingContext ShowText(System.Collections.ArrayList glyphs,System.Collections.ArrayList characters){
      StringBuilder text=new StringBuilder();
      foreach(object c in characters)text.Append(Convert.ToChar(c));
      return ShowText(text.ToString());
      }
    public void DrawForm(string name){
      content.Append('/').Append(name).Append(" Do\n");
      }
    /// <summary>
    /// The layer's content, with the states still open closed at the end.
    /// </summary>
    public Stream GetStream(){
      StringBuilder text=new StringBuilder(content.ToString());
      for(int i=0;i<Level;i++)
        text.Append("Q\n");
      // Latin-1 keeps the bytes of text strings as they are.
      return new MemoryStream(Encoding.GetEncoding(28591).GetBytes(text.ToString()));
      }
    }
}
