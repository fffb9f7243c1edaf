/*
 * Turns drawn pages into PDF objects. The handler creates the renderer. Each page renderer keeps
 * one drawing context per layer and writes their streams as the page contents. A resource manager,
 * one per page, names fonts, patterns, shadings, colour spaces, graphics states, properties and
 * forms in that page's Resources dictionary. Drawing code asks the manager for a name; the manager
 * builds the PDF object only when the renderer has no mapping for it, then returns the key the
 * content-stream operators use.
 */
namespace Drawing.Document.Pdf{
	using System;
  using System.Text;
	using System.IO;
	using App.Core;
  using App.Markers;
	using Reader.Drawing.Colors;
	using PatternColorSpace = Reader.Drawing.Colors.PatternColorSpace;
  using Toolkit.Drawing.Images;
	using App.Drawing.Document;
	using App.Drawing.Document.Loaders;
	using App.Drawing.Document.Layout;
	using App.Drawing.Charting;

	/// <summary>
	/// Defines a manager type of PDF document instances.
	/// </summary>
	internal class PdfDocumentHandler:ISourceFactory{
    /// <summary>
    /// Each call builds a new renderer with its own fresh RenderContext.
    /// </summary>
    public DocumentModel Create(Recorder output,ConfigNode info){
      return new PdfRenderer(output,info,new RenderContext());
      }
    /// <summary>
    /// All settings are accepted and ignored.
    /// </summary>
    public void Configure(ConfigNode info,bool required,string filter){
      }
    public string Name{
      get{return "PDF - Portable Document Format";}
      }
    public string[] Extensions{
      get{return new string[]{".pdf"};}
      }
    }
/// <summary>
/// Draws one page into separate layer streams that share one resource manager. WritePageContents
/// then attaches those streams and the resources to a Page.
/// </summary>
internal class PdfPageRenderer:LayeredPage{
  protected PdfResourceManager resourceManager;
  public PdfPageRenderer(PdfRenderer pdfDocument,int index,BoundingBox writer):base(pdfDocument,index,writer){
    // Each page gets its own manager, so resource names are unique only within this page's
    // Resources dictionary.
    resourceManager=new PdfResourceManager(pdfDocument);
    PdfDictionary colorSpaces=PdfFactory.CreateDictionary();
    // DefaultRGB makes DeviceRGB colours used in this page's content resolve to the document's
    // default colour space.
    colorSpaces["DefaultRGB"]=(PdfItem)pdfDocument.DefaultColorSpace;
    resourceManager.Resources["ColorSpace"]=(PdfItem)colorSpaces;
    // Skin is the context for a default PageOptions; RenderOverlays saves and restores around it.
    Skin=this[new PageOptions()];
    }
  /// <summary>
  /// The array gets one number for each entry of the layer's options, in index order.
  /// </summary>
  private PdfArray LayersArray(PageOptions layer){
    PdfArray RV=PdfFactory.CreateArray();
    for(int index=0;index<layer.Count;index++)
      RV.Add(PdfFactory.CreateNumber(layer.GetName(index)));
    return RV;
  }
  /// <summary>
  /// Call after drawing is finished, since the layer streams are read here to become the page
  /// contents.
  /// </summary>
  public void WritePageContents(Page page,bool flatLayers){
    page.MediaBox=MediaBox;
    // The page points at the resources object by reference, so names added to it later still show
    // up in the output.
    page.Dictionary["Resources"]=(PdfItem)resourceManager.Resources.Reference;
    if(PageComments!=null && PageComments.Length>0)
      page.Document.Catalog.Comments.Add(page.Annotations,LogLevel.None,PageComments,0);
    // With one layer or none, flatLayers makes no difference and the per-layer loop below runs.
    if(Layers.Count>1){
      if(flatLayers){
        // Flattening copies each layer stream to its end in 2048-byte chunks, in the order
        // Layers.Values yields them, into one stream. The page then has a single content stream
        // painted in that layer order.
        Stream stream=new MemoryStream();
        byte[] buffer=new byte[2048];
        int r;
        foreach(PdfLayerWriter scope in Layers.Values){
          Stream reader=scope.GetStream();
          while((r=reader.Read(buffer,0,buffer.Length))!=0)
            stream.Write(buffer,0,r);
          }
        page.Contents.Add(stream);
        return;
        }
      }
    // Without flattening, each layer becomes its own content stream, tagged with a ZIndex array
    // built by LayersArray.
    foreach(PdfLayerWriter scope in Layers.Values){
      page.Contents.Add(scope.GetStream()).Dictionary["ZIndex"]=(PdfItem)LayersArray(scope.Layer);
      }
    }
    protected override DrawingContext CreateStreamWriter(PageOptions layer){
      // Every layer writer shares the page's resource manager, so names it obtains land in the
      // same Resources dictionary.
      return new PdfLayerWriter(this,layer,resourceManager).Save();
      }
    /// <summary>
    /// Saving the skin first and restoring it last keeps the placement set during the base call
    /// from leaking into later drawing on the skin.
    /// </summary>
    public override void RenderOverlays(DocumentObject scope,BoundingBox mode,PageOptions layer){
      Skin.Save();
      base.RenderOverlays(scope,mode,layer);
      // The placement went into the skin's transform; a form drawn into another layer takes it too.
      DrawingContext skin=Skin;
      Reader.Drawing.AffineTransform placement=new Reader.Drawing.AffineTransform(skin.CurrentTransform.Elements);
      PdfFormCanvas cmap=scope as PdfFormCanvas;
      if(cmap!=null){
        // Sync runs before Used is read, so the form list is complete when it is drawn.
        cmap.Sync();
        // Each entry pairs the PageOptions a form was drawn for with the reference to that form.
        foreach(System.Collections.DictionaryEntry entry in cmap.Used){
          PdfReference form=entry.Value as PdfReference;
          string name=resourceManager.GetXObjectName(form);
          // The form's options and the requested layer pick the layer writer that receives the
          // form.
          PdfLayerWriter value=(PdfLayerWriter)this[DocumentObject.GetIndex(this[(PageOptions)entry.Key],layer)];
          value.Begin();
          value.Save();
          // The skin already holds the placement in its transform, so only the other layers
          // concatenate it; concatenating on the skin would apply it twice.
          if(value!=skin)value.Concat(placement);
          // Save/Restore keep the placement local to this form, and Begin/End bracket the drawing
          // on that writer.
          value.DrawForm(name);
          value.Restore();
          value.End();
          }
        }
      Skin.Restore();
      }
    }

  /// <summary>
  /// Keeps a ProcSet array in step with five flags; the array is rewritten whenever a flag changes.
  /// </summary>
  internal sealed class ProcSetFlags{
    private bool pdf,text,imageBitonal,imageColor,imageIndexed;
    private PdfArray procSet;
    public ProcSetFlags(PdfArray resources){
      procSet=resources;
      }
    /// <summary>
    /// Rebuilds from scratch in the fixed order PDF, Text, ImageB, ImageC, ImageI. For example,
    /// setting Text then Pdf still yields [/PDF /Text]. A null array makes the flags track state
    /// only.
    /// </summary>
    private void Update(){
      if(procSet!=null){
        procSet.Clear();
        if(pdf)procSet.Add(PdfFactory.CreateName("PDF"));
        if(text)procSet.Add(PdfFactory.CreateName("Text"));
        if(imageBitonal)procSet.Add(PdfFactory.CreateName("ImageB"));
        if(imageColor)procSet.Add(PdfFactory.CreateName("ImageC"));
        if(imageIndexed)procSet.Add(PdfFactory.CreateName("ImageI"));
        }
      }
    public bool Pdf{
      get{return pdf;}
      // Setting a flag to its current value skips the rebuild.
      set{if(pdf!=value){pdf=value;Update();}}
      }
    public bool Text{
      get{return text;}
      set{if(text!=value){text=value;Update();}}
      }
    public bool ImageBitonal{
      get{return imageBitonal;}
      set{if(imageBitonal!=value){imageBitonal=value;Update();}}
      }
    public bool ImageColor{
      get{return imageColor;}
      set{if(imageColor!=value){imageColor=value;Update();}}
      }
    public bool ImageIndexed{
      get{return imageIndexed;}
      set{if(imageIndexed!=value){imageIndexed=value;Update();}}
      }
    }
  /// <summary>
  /// Builds and names a page's resources. Objects are looked up and registered through the
  /// renderer's mappings; names are handed out per page from the dictionary held here.
  /// </summary>
  internal class PdfResourceManager{
    private PdfDictionary resources;
    private ProcSetFlags procSets;
    private PdfRenderer renderer;
    /// <summary>
    /// Maps a resource reference to the name already given to it, so repeated requests return the
    /// same key.
    /// </summary>
    private System.Collections.Hashtable names;
    public PdfResourceManager(PdfRenderer context){
      resources=PdfFactory.CreateDictionary();
      renderer=context;
      // The dictionary is registered as a document object so the page can point to it by
      // reference.
      renderer.Document.Objects.Add((PdfObject)resources);
      names=new System.Collections.Hashtable();
      PdfArray procset=PdfFactory.CreateArray();
      resources["ProcSet"]=(PdfItem)procset;
      procSets=new ProcSetFlags(procset);
      }
    /// <summary>
    /// Reuses a cached name, or finds the first free name of the form prefix plus a counter in the
    /// resources subdictionary called name, creating that subdictionary if needed. For example,
    /// with prefix "shd" and "shd0" taken, the result is "shd1".
    /// </summary>
    private string GetName(object resource,string prefix,string name){
      PdfReference mapped=renderer.Mapper(name,resource);
      string RV=names[mapped] as string;
      if(RV==null){
        PdfDictionary temp=null;
        PdfItem index=resources[name];
        if(index!=null){
          temp=index.Value as PdfDictionary;
          }
        if(temp==null){
          resources[name]=(PdfItem)(temp=PdfFactory.CreateDictionary());
          }
        StringBuilder builder=new StringBuilder(prefix);
        int waypoint=0;
        do{
          // Cuts the builder back to the bare prefix before appending the next counter value.
          builder.Remove(prefix.Length,builder.Length-prefix.Length);
          builder.Append(waypoint++);
          }
        while(temp.ContainsKey(RV=builder.ToString()));
        // The subdictionary entry and the cache are updated together, so later calls for the same
        // reference skip the search.
        temp[RV]=(PdfItem)mapped;
        names[mapped]=RV;
        }
      return RV;
      }
    /// <summary>
    /// Embeds the profile file as an ICCBased colour space. Returns null if the file is missing or
    /// anything throws, so callers must handle null.
    /// </summary>
    private PdfReference CreateIccColorSpace(IccBasedColorSpace colorspace){
      IccBasedColorSpace.IccBasedKind icc=colorspace.Profile as IccBasedColorSpace.IccBasedKind;
      try{
        if(File.Exists(icc.Path)){
          FileStream stream=new FileStream(icc.Path,FileMode.Open,FileAccess.Read);
          PdfStream cmap=PdfFactory.CreateStream(stream);
          // N is the number of colour components, taken from the length of Components2.
          cmap.Dictionary["N"]=(PdfItem)PdfFactory.CreateInteger(colorspace.Components2.Length);
          stream.Close();
          PdfArray array=PdfFactory.CreateArray();
          array.Add(PdfFactory.CreateName("ICCBased"));
          array.Add(renderer.Document.Objects.Add((PdfObject)cmap));
          return renderer.Document.Objects.Add((PdfObject)array);
          }
        return null;
        }
      catch{return null;}
      }
    /// <summary>
    /// Builds a coloured tiling pattern from the pattern's form canvas. PatternType 1, PaintType 1
    /// and TilingType 1 mean tiling, coloured and constant spacing.
    /// </summary>
    private PdfReference CreatePattern(PatternColorSpace.PatternKind pattern){
      PdfFormCanvas context=pattern.Document as PdfFormCanvas;
      double[] transform=pattern.Transform.Elements;
      PdfStream pStream=context.CreateStream();
      pStream.Dictionary["Type"]=(PdfItem)PdfFactory.CreateName("Pattern");
      pStream.Dictionary["Matrix"]=(PdfItem)PdfFactory.CreateArray(false,transform);
      pStream.Dictionary["PatternType"]=(PdfItem)PdfFactory.CreateInteger(1L);
      pStream.Dictionary["PaintType"]=(PdfItem)PdfFactory.CreateInteger(1L);
      pStream.Dictionary["TilingType"]=(PdfItem)PdfFactory.CreateInteger(1L);
      // One tile is repeated every region width horizontally and every region height vertically.
      pStream.Dictionary["XStep"]=(PdfItem)PdfFactory.CreateNumber(pattern.Document.Region.Width);
      pStream.Dictionary["YStep"]=(PdfItem)PdfFactory.CreateNumber(pattern.Document.Region.Height);
      return renderer.Document.Objects.Add((PdfObject)pStream);
      }
    /// <summary>
    /// Builds a shading pattern that maps the gradient's stops onto a stitching function across the
    /// shading's 0-to-1 domain.
    /// </summary>
    private PdfReference CreateShading(GradientBrush shader,BoundingBox driver){
      GradientBrush.GradientPaint source=shader.Profile as GradientBrush.GradientPaint;
      PdfDictionary ShaderPattern=PdfFactory.CreateDictionary();
      ShaderPattern["Type"]=(PdfItem)PdfFactory.CreateName("Pattern");
      ShaderPattern["PatternType"]=(PdfItem)PdfFactory.CreateInteger((long)2);
      ShaderPattern["Matrix"]=PdfConvert.ToArray(source.Transform.Elements);
      PdfDictionary shd=PdfFactory.CreateDictionary();
      if(source.B is RadialBounds)
        {
        // Radial shading starts from a circle of radius 0 at A and ends at B with B's radius.
        shd["ShadingType"]=(PdfItem)PdfFactory.CreateInteger((long)3);
        shd["Coords"]=PdfConvert.ToArray(new double[]{
          source.A.PosX,source.A.PosY,0,
          source.B.PosX,source.B.PosY,
          ((RadialBounds)source.B).Radius
          });
        }
      else
        {
        // Any end point that is not RadialBounds gives an axial shading from A to B.
        shd["ShadingType"]=(PdfItem)PdfFactory.CreateInteger((long)2);
        shd["Coords"]=PdfConvert.ToArray(new double[]{
          source.A.PosX,source.A.PosY,
          source.B.PosX,source.B.PosY
          });
        }
      System.Collections.IList stops=source.GetStops();
      // The colour space name comes from the first stop's out colour, so the stop list must not be
      // empty.
      shd["ColorSpace"]=(PdfItem)PdfFactory.CreateName(((GradientBrush.GradientStop)stops[0]).Out.Profile.Name);
      // A padded gradient goes on with its end colours before its start and after its end.
      if(source.Spread==GradientBrush.SpreadMode.Pad){
        PdfArray extend=PdfFactory.CreateArray();
        extend.Add(PdfFactory.CreateBoolean(true));
        extend.Add(PdfFactory.CreateBoolean(true));
        shd["Extend"]=(PdfItem)extend;
        }

      // The type 3 function joins one linear piece for each pair of neighbouring stops.
      PdfDictionary f0=PdfFactory.CreateDictionary();
      f0["FunctionType"]=(PdfItem)PdfFactory.CreateInteger((long)3);
      f0["Domain"]=PdfConvert.ToArray(new double[]{0,1});
      PdfArray funcs=PdfFactory.CreateArray();
      int wp;
      PdfDictionary fn;
      // Each piece runs from stop i's out colour to stop i+1's in colour. For example, stops at 0,
      // 0.4 and 1 give two pieces.
      for(wp=0;wp<stops.Count-1;wp++)
        {
        fn=PdfFactory.CreateDictionary();
        fn["FunctionType"]=(PdfItem)PdfFactory.CreateInteger((long)2);
        fn["Domain"]=PdfConvert.ToArray(new double[]{0,1});
        fn["C0"]=PdfConvert.ToArray(((GradientBrush.GradientStop)stops[wp]).Out.Components);
        fn["C1"]=PdfConvert.ToArray(((GradientBrush.GradientStop)stops[wp+1]).In.Components);
        fn["N"]=(PdfItem)PdfFactory.CreateInteger((long)1);
        funcs.Add(fn);
        }
      f0["Functions"]=(PdfItem)funcs;
      PdfArray bounds=PdfFactory.CreateArray();
      // Only the inner stops become bounds; for the stops 0, 0.4 and 1 the bounds are [0.4].
      for(wp=1;wp<stops.Count-1;wp++)
        bounds.Add(PdfFactory.CreateNumber(((GradientBrush.GradientStop)stops[wp]).Offset));
      f0["Bounds"]=(PdfItem)bounds;
      PdfArray encode=PdfFactory.CreateArray();
      // Each piece maps its subrange onto its full 0-to-1 domain; for two pieces this gives [0 1 0
      // 1].
      for(wp=0;wp<stops.Count-1;wp++)
        {
        encode.Add(PdfFactory.CreateInteger((long)0));
        encode.Add(PdfFactory.CreateInteger((long)1));
        }
      f0["Encode"]=(PdfItem)encode;
      shd["Function"]=(PdfItem)f0;
      ShaderPattern["Shading"]=(PdfItem)shd;
      return renderer.Document.Objects.Add((PdfObject)ShaderPattern);
      }
    public ProcSetFlags ProcSets{
      get{return procSets;}
      }
    /// <summary>
    /// A font gets an empty dictionary on first use; PdfRenderer.Save fills it once the glyphs
    /// used are known.
    /// </summary>
    public string GetFontName(IFontFace fm){
      if(renderer.Mapper("Font",fm)==null)renderer.Mapping("Font",fm,renderer.Document.Objects.Add((PdfObject)PdfFactory.CreateDictionary()));
      // Bold faces get names starting with VF and others HF, both in the Font subdictionary.
      return GetName(fm,fm.IsBold?"VF":"HF","Font");
      }
    public string GetPatternName(PatternColorSpace.PatternKind pattern){
      PdfReference mapped=renderer.Mapper("Pattern",pattern,false);
      // A tiling pattern is built only when the renderer has no reference mapped for this pattern.
      if(mapped==null)renderer.Mapping("Pattern",pattern,CreatePattern(pattern));
      return GetName(pattern,"ptrn","Pattern");
      }
    public string GetColorSpaceName(IccBasedColorSpace space){
      // Colour spaces are mapped by their profile. A profile that cannot be embedded gives null
      // and no mapping is made.
      PdfReference mapped=renderer.Mapper("ColorSpace",space.Profile,false);
      if(mapped==null){
        if((mapped=CreateIccColorSpace(space))==null)
          return null;
        renderer.Mapping("ColorSpace",space.Profile,mapped);
        }
      return GetName(space.Profile,"icc","ColorSpace");
      }
    /// <summary>
    /// The caller's colour is replaced by the resolved gradient for this bounding box, and the
    /// resolved gradient is the one mapped and named.
    /// </summary>
    public string GetShadingName(ref IColor gradient,BoundingBox mode){
      gradient=((GradientBrush)gradient).Resolve(mode,GradientBrush.DefaultMode);
      PdfReference mapped=renderer.Mapper("Pattern",gradient,false);
      if(mapped==null)renderer.Mapping("Pattern",gradient,CreateShading((GradientBrush)gradient,mode));
      return GetName(gradient,"shd","Pattern");
      }
    public string GetSpotColorName(ref IColor space){
      SpotColorSpace converted=(SpotColorSpace)space;
      // The lookup key joins the spot name, the alternate name and each component formatted by
      // BoolConverter, separated by spaces.
      StringBuilder cache=new StringBuilder();
      cache.Append(converted.SpotName);
      cache.Append(' ');
      cache.Append(converted.Name3);
      foreach(double value in converted.Components3)
        {
        double dbvalue=value;
        cache.AppendFormat(" {0}",BoolConverter.ToString(dbvalue,2));
        }
      PdfReference mapped=renderer.Mapper("ColorSpace",cache,false);
      if(mapped==null)
        {
        // The colorant name is trimmed, loses one leading and one trailing quote, and has spaces
        // written as #20. For example, "'Deep Blue'" becomes "Deep#20Blue".
        string prefix=converted.SpotName;
        prefix=prefix.Trim();
        if(prefix.StartsWith("'"))prefix=prefix.Remove(0,1);
        if(prefix.EndsWith("'"))prefix=prefix.Remove(prefix.Length-1,1);
        prefix=prefix.Replace(" ","#20");
        // For CMYK a Separation space uses DeviceCMYK as the alternate. A linear function takes
        // tint 0 to no ink and tint 1 to the four stored components.
        if(converted.Name3=="#CMYK")
          {
          int N=1;
          double[] c0=new double[]{0,0,0,0},c1=new double[]{converted.Components3[0],converted.Components3[1],converted.Components3[2],converted.Components3[3]};
          int fncType=2;
          int[] domain=new int[]{0,1};
          int[] range=new int[]{0,1,0,1,0,1,0,1};
          PdfDictionary fn=PdfFactory.CreateDictionary();
          fn["C1"]=PdfConvert.ToArray(c1);
          fn["C0"]=PdfConvert.ToArray(c0);
          fn["Range"]=PdfConvert.ToArray(range);
          fn["Domain"]=PdfConvert.ToArray(domain);
          fn["N"]=(PdfItem)PdfFactory.CreateInteger(N);
          fn["FunctionType"]=(PdfItem)PdfFactory.CreateInteger(fncType);
          PdfArray array=PdfFactory.CreateArray(4);
          array[0]=(PdfItem)PdfFactory.CreateName("Separation");
          array[1]=(PdfItem)PdfFactory.CreateName(prefix);
          array[2]=(PdfItem)PdfFactory.CreateName("DeviceCMYK");
          array[3]=(PdfItem)fn;
          mapped=renderer.Document.Objects.Add((PdfObject)array);
          }
        else
          {
          // Any other alternate is treated as DeviceGray, with tint 1 mapped to the first stored
          // component.
          int N=1;
          double[] c0=new double[]{0},c1=new double[]{(double)converted.Components3[0]};
          int fncType=2;
          int[] domain=new int[]{0,1};
          int[] range=new int[]{0,1};
          PdfDictionary fn=PdfFactory.CreateDictionary();
          fn["C1"]=PdfConvert.ToArray(c1);
          fn["C0"]=PdfConvert.ToArray(c0);
          fn["Range"]=PdfConvert.ToArray(range);
          fn["Domain"]=PdfConvert.ToArray(domain);
          fn["N"]=(PdfItem)PdfFactory.CreateInteger(N);
          fn["FunctionType"]=(PdfItem)PdfFactory.CreateInteger(fncType);
          PdfArray array=PdfFactory.CreateArray(4);
          array[0]=(PdfItem)PdfFactory.CreateName("Separation");
          array[1]=(PdfItem)PdfFactory.CreateName(prefix);
          array[2]=(PdfItem)PdfFactory.CreateName("DeviceGray");
          array[3]=(PdfItem)fn;
          mapped=renderer.Document.Objects.Add((PdfObject)array);
          }
        renderer.Mapping("ColorSpace",cache,mapped);
        }
      return GetName(cache,"spot","ColorSpace");
      }
    /// <summary>
    /// Opacity is truncated to whole percent, and fill uses ca while stroke uses CA. For example,
    /// fill 0.456 gives "GS_ca45" with ca 0.45. Requests that truncate to the same percent share
    /// one entry.
    /// </summary>
    public string GetAlphaStateName(double opacity,bool fill){
      PdfDictionary dict=null;
      PdfItem temp=resources["ExtGState"];
      if(temp!=null)dict=temp.Value as PdfDictionary;
      if(dict==null){
        resources["ExtGState"]=(PdfItem)(dict=PdfFactory.CreateDictionary());
        }
      string name="GS_"+(fill?"ca":"CA")+((int)(opacity*100));
      if(!dict.ContainsKey(name)){
        PdfDictionary temp1=PdfFactory.CreateDictionary();
        temp1["Type"]=(PdfItem)PdfFactory.CreateName("ExtGState");
        temp1[fill?"ca":"CA"]=(PdfItem)PdfFactory.CreateNumber(((int)(opacity*100))/100.0);
        dict[name]=(PdfItem)temp1;
        }
      return name;
      }
    /// <summary>
    /// A graphics state whose soft mask is the luminance of the form, which becomes a
    /// transparency group.
    /// </summary>
    public string GetMaskStateName(PdfReference form){
      PdfDictionary dict=null;
      PdfItem temp=resources["ExtGState"];
      if(temp!=null)dict=temp.Value as PdfDictionary;
      if(dict==null){
        resources["ExtGState"]=(PdfItem)(dict=PdfFactory.CreateDictionary());
        }
      PdfDictionary group=PdfFactory.CreateDictionary();
      group["S"]=(PdfItem)PdfFactory.CreateName("Transparency");
      group["CS"]=(PdfItem)PdfFactory.CreateName("DeviceRGB");
      ((PdfStream)form.Resolve()).Dictionary["Group"]=(PdfItem)group;
      PdfDictionary mask=PdfFactory.CreateDictionary();
      mask["Type"]=(PdfItem)PdfFactory.CreateName("Mask");
      mask["S"]=(PdfItem)PdfFactory.CreateName("Luminosity");
      mask["G"]=(PdfItem)form;
      PdfDictionary state=PdfFactory.CreateDictionary();
      state["Type"]=(PdfItem)PdfFactory.CreateName("ExtGState");
      state["SMask"]=(PdfItem)mask;
      // A new entry is added on every call, even for the same form, under the first free GS_mask
      // number.
      int index=0;
      while(dict.ContainsKey("GS_mask"+index))index++;
      dict["GS_mask"+index]=(PdfItem)state;
      return "GS_mask"+index;
      }
    /// <summary>
    /// Optional-content properties are named with the prefix "oc" in the Properties subdictionary.
    /// </summary>
    public string GetPropertiesName(IVisibilityRule value){
      return GetName(value,"oc","Properties");
      }
    /// <summary>
    /// Works like GetName, but is keyed directly by the form reference, with no renderer mapping,
    /// and uses the XObject subdictionary.
    /// </summary>
    public string GetXObjectName(PdfReference obj){
      string RV=names[obj] as string;
      if(RV==null){
        PdfDictionary temp=null;
        PdfItem index=resources["XObject"];
        if(index!=null){
          temp=index.Value as PdfDictionary;
          }
        if(temp==null){
          resources["XObject"]=(PdfItem)(temp=PdfFactory.CreateDictionary());
          }
        StringBuilder builder=new StringBuilder("form");
        int waypoint=0;
        do{
          // The 4 is the length of "form", so only the counter is removed.
          builder.Remove(4,builder.Length-4);
          builder.Append(waypoint++);
          }
        while(temp.ContainsKey(RV=builder.ToString()));
        temp[RV]=(PdfItem)obj;
        names[obj]=RV;
        }
      return RV;
      }
    /// <summary>
    /// A null region gives a shared state that switches off any soft mask. It is mapped once under
    /// the string key "SMask:none".
    /// </summary>
    public string GetSoftMaskName(PageRegion value){
      if(value==null){
        PdfReference temp=renderer.Mapper("ExtGState","SMask:none",false);
        if(temp==null){
          PdfDictionary null_mask=PdfFactory.CreateDictionary();
          null_mask["Type"]=(PdfItem)PdfFactory.CreateName("ExtGState");
          null_mask["SMask"]=(PdfItem)PdfFactory.CreateName("None");
          renderer.Mapping("ExtGState","SMask:none",renderer.Document.Objects.Add((PdfObject)null_mask));
          }
        return GetName("SMask:none","mask","ExtGState");
        }
      PdfReference RV=renderer.Mapper("ExtGState",value,false);
      if(RV==null){
        PdfFormCanvas draw=value.Document as PdfFormCanvas;
        // A region not drawn on a PDF form canvas gives null and nothing is registered.
        if(draw==null)return null;
        PdfStream mask=draw.CreateStream();
        PdfDictionary temp=PdfFactory.CreateDictionary();
        temp["S"]=(PdfItem)PdfFactory.CreateName("Transparency");
        temp["CS"]=(PdfItem)PdfFactory.CreateName("DeviceRGB");
        mask.Dictionary["Group"]=(PdfItem)temp;
        PdfDictionary mask2=PdfFactory.CreateDictionary();
        mask2["Type"]=(PdfItem)PdfFactory.CreateName("Mask");
        mask2["S"]=(PdfItem)PdfFactory.CreateName("Luminosity");
        // The mask's form stream becomes a transparency group, and its luminosity gives the mask.
        mask2["G"]=(PdfItem)renderer.Document.Objects.Add((PdfObject)mask);
        PdfDictionary temp2=PdfFactory.CreateDictionary();
        temp2["Type"]=(PdfItem)PdfFactory.CreateName("ExtGState");
        temp2["SMask"]=(PdfItem)mask2;
        renderer.Mapping("ExtGState",value,renderer.Document.Objects.Add((PdfObject)temp2));
        }
      return GetName(value,"mask","ExtGState");
      }
    /// <summary>
    /// Replacing the dictionary keeps the names cache and the ProcSet array built for the earlier
    /// one.
    /// </summary>
    public PdfDictionary Resources{
      get{return resources;}
      set{resources=value;}
      }
    }
}
