namespace Drawing.Document.Pdf{
  using System;
  using System.Collections;
  using System.IO;
  using App.Core;
  using App.Markers;
  using App.Drawing.Document;
  using App.Drawing.FontSettings;
  using Reader.Drawing;

  /// <summary>
  /// The PDF output document. Pages and forms are drawn into PdfPageRenderer and PdfFormCanvas
  /// layers; Save builds the PDF pages from them, adds the links and named destinations, and
  /// writes the file, encrypted when the document info has passwords.
  /// </summary>
  internal class PdfRenderer:DocumentModel{
    private App.Markers.Document document;
    private PdfReference defaultColorSpace;
    private Hashtable mappings=new Hashtable();
    public PdfRenderer(Recorder recorder,ConfigNode config,RenderContext context)
      :base(new XpsDrawingContext((DrawingHost)null,recorder,config),context){
      document=PdfFactory.CreateDocument();
      // DefaultRGB is a calibrated space close to sRGB: its D65 white point, gamma 2.2 and
      // primaries.
      CalRgbColorSpace srgb=CalRgbColorSpace.Create(false,new double[]{0.9505,1,1.089},new double[3],new double[]{2.2,2.2,2.2});
      srgb.Dictionary["Matrix"]=PdfConvert.ToArray(new double[]{0.4124,0.2126,0.0193,0.3576,0.7152,0.1192,0.1805,0.0722,0.9505});
      defaultColorSpace=document.Objects.Add(srgb.Source);
      }
    public App.Markers.Document Document{
      get{return document;}
      }
    public PdfReference DefaultColorSpace{
      get{return defaultColorSpace;}
      }
    /// <summary>
    /// The object already made for key in the resource category name, or null.
    /// </summary>
    public PdfReference Mapper(string name,object key){
      return Mapper(name,key,false);
      }
    public PdfReference Mapper(string name,object key,bool create){
      Hashtable table=mappings[name] as Hashtable;
      return table==null?null:table[key] as PdfReference;
      }
    public void Mapping(string name,object key,PdfReference value){
      Hashtable table=mappings[name] as Hashtable;
      if(table==null)mappings[name]=table=new Hashtable();
      table[key]=value;
      }
    public override LayeredPage AddPath(BoundingBox bounds){
      if(disposed)
        throw new ObjectDisposedException("ArtDoc");
      PdfPageRenderer page=new PdfPageRenderer(this,paths.Count,bounds);
      paths.Add(page);
      return page;
      }
    public override DocumentObject CreatePage(BoundingBox bounds){
      if(disposed)
        throw new ObjectDisposedException("ArtDoc");
      PdfFormCanvas form=new PdfFormCanvas(this,bounds);
      pages.Add(form);
      return form;
      }
    /// <summary>
    /// Links to an "ID" go to the named destination of that name; named destinations show their
    /// first position's top left corner. A null stream only finishes the document.
    /// </summary>
    public override void Save(Stream stream,string fileName,DocumentInfo info,bool allFonts){
      base.Save(stream,fileName,info,allFonts);
      if(stream==null)return;
      PdfOutputSettings settings=Config.GetChild("pdf-output") as PdfOutputSettings;
      // The name of the first placed document that has one (an FO document's title) is the
      // title, unless the settings give one.
      foreach(IDocumentItem placed in placedDocuments)
        if(placed.Name!=null&&placed.Name.Length>0){
          document.Info["Title"]=PdfFactory.CreateUnicodeString(placed.Name);
          break;
          }
      if(settings!=null&&settings.Title!=null&&settings.Title.Length>0)
        document.Info["Title"]=PdfFactory.CreateUnicodeString(settings.Title);
      if(settings!=null&&settings.Author!=null&&settings.Author.Length>0)
        document.Info["Author"]=PdfFactory.CreateUnicodeString(settings.Author);
      Hashtable pageRefs=new Hashtable();
      foreach(PdfPageRenderer layered in paths){
        Page page=document.AddPage(layered.MediaBox);
        layered.WritePageContents(page,false);
        foreach(PageObject link in layered.CollectPageObjects())
          page.Annotations.Add(document.Objects.Add(CreateLink(link)));
        pageRefs[layered]=page.Dictionary.Reference;
        }
      NamedDestinations destinations=new NamedDestinations(document);
      foreach(DictionaryEntry entry in options.GetNamedItems(this)){
        PagePosition[] positions=(PagePosition[])entry.Value;
        if(positions.Length==0)continue;
        PdfArray dest=PdfFactory.CreateArray();
        dest.Add((PdfItem)pageRefs[positions[0].Page]);
        dest.Add(PdfFactory.CreateName("XYZ"));
        dest.Add(PdfFactory.CreateNumber(positions[0].Position.Left));
        dest.Add(PdfFactory.CreateNumber(positions[0].Position.Top));
        dest.Add(PdfFactory.CreateNull());
        destinations[(string)entry.Key]=new Destination(dest);
        }
      OutlineTree outline=options.GetOutline(this);
      if(outline.Items.Count>0){
        PdfDictionary outlines=PdfFactory.CreateDictionary();
        outlines["Type"]=PdfFactory.CreateName("Outlines");
        PdfReference root=document.Objects.Add(outlines);
        outlines["Count"]=PdfFactory.CreateInteger(WriteOutline(outline.Items,outlines,root));
        document.Catalog["Outlines"]=(PdfItem)root;
        document.Catalog["PageMode"]=PdfFactory.CreateName("UseOutlines");
        }
      Hashtable fonts=mappings["Font"] as Hashtable;
      if(fonts!=null){
        PdfFontResource writer=new PdfFontResource(this);
        foreach(DictionaryEntry entry in fonts)
          writer.Write((App.Drawing.Charting.IFontFace)entry.Key,(PdfDictionary)((PdfReference)entry.Value).Resolve());
        }
      DocumentSecurity security=new DocumentSecurity();
      if(info!=null){
        security.UserPassword=info.UserPassword;
        security.OwnerPassword=info.OwnerPassword;
        security.Permissions=(uint)info.Permissions;
        }
      if(settings!=null){
        // The rights the settings withhold go as the Permissions dialog's do, through the
        // encryption.
        PermissionFlags withheld=0;
        if(!settings.PrintEnabled)withheld|=PermissionFlags.Print|PermissionFlags.PrintHQ;
        if(!settings.CopyEnabled)withheld|=PermissionFlags.CopyPaste;
        if(!settings.EditEnabled)withheld|=PermissionFlags.AllExceptPageExtraction;
        security.Permissions&=~(uint)withheld;
        // Streams stored as they are are written plain instead of Flate-compressed.
        if(!settings.CompressStreams)
          foreach(PdfReference reference in document.Objects){
            PdfStream data=reference.Resolve() as PdfStream;
            if(data!=null)data.SetData(data.GetDecodedData(),false);
            }
        }
      // Rights withheld without a password of the caller's are withheld under a made-up owner
      // password, the others granted.
      if(!security.IsEncrypted&&(security.Permissions&(uint)PermissionFlags.AllowAll)!=(uint)PermissionFlags.AllowAll)
        security.OwnerPassword=Guid.NewGuid().ToString("N");
      document.Save(stream,security);
      }
    private PdfDictionary CreateLink(PageObject link){
      PdfDictionary annot=PdfFactory.CreateDictionary();
      annot["Type"]=PdfFactory.CreateName("Annot");
      annot["Subtype"]=PdfFactory.CreateName("Link");
      BoundingBox area=link.Position.Bounds;
      annot["Rect"]=PdfConvert.ToArray(new double[]{area.Left,area.Bottom,area.Right,area.Top});
      annot["Border"]=PdfConvert.ToArray(new int[]{0,0,0});
      string id=link.Properties["ID"] as string;
      if(id!=null)
        annot["Dest"]=PdfFactory.CreateString(id);
      else if(link.Properties["URI"]!=null)
        annot["A"]=UriAction((string)link.Properties["URI"]);
      return annot;
      }
    private static PdfDictionary UriAction(string uri){
      PdfDictionary action=PdfFactory.CreateDictionary();
      action["S"]=PdfFactory.CreateName("URI");
      action["URI"]=PdfFactory.CreateString(uri);
      return action;
      }
    /// <summary>
    /// Writes the items as the children of parent, each going to its named destination or
    /// URI; gives the count of items shown (an item's children show when it is open).
    /// </summary>
    private int WriteOutline(IList items,PdfDictionary parent,PdfReference parentReference){
      PdfDictionary previous=null;
      PdfReference previousReference=null;
      int count=0;
      foreach(OutlineItem item in items){
        PdfDictionary entry=PdfFactory.CreateDictionary();
        PdfReference reference=document.Objects.Add(entry);
        entry["Title"]=PdfFactory.CreateUnicodeString(item.Title);
        entry["Parent"]=(PdfItem)parentReference;
        if(item.Destination!=null)
          entry["Dest"]=PdfFactory.CreateString(item.Destination);
        else if(item.Uri!=null)
          entry["A"]=UriAction(item.Uri);
        if(previous==null)
          parent["First"]=(PdfItem)reference;
        else{
          previous["Next"]=(PdfItem)reference;
          entry["Prev"]=(PdfItem)previousReference;
          }
        parent["Last"]=(PdfItem)reference;
        int shown=WriteOutline(item.Items,entry,reference);
        if(item.Items.Count>0)
          entry["Count"]=PdfFactory.CreateInteger(item.IsOpen?shown:-item.Items.Count);
        count+=1+(item.IsOpen?shown:0);
        previous=entry;
        previousReference=reference;
        }
      return count;
      }
    }
}
