namespace Drawing.Document.Pdf{
  using System.Collections;
  using System.IO;
  using App.Core;
  using App.Markers;
  using App.Drawing.Document;

  /// <summary>
  /// A drawing that is placed by reference: a template, pattern tile or mask. Each of its layers
  /// becomes a form XObject, so a page draws it with Do into the matching layer.
  /// </summary>
  internal class PdfFormCanvas:DocumentObject{
    private PdfRenderer renderer;
    private PdfResourceManager resourceManager;
    private Hashtable used=new Hashtable();
    public PdfFormCanvas(PdfRenderer renderer,BoundingBox bounds):base(renderer,bounds){
      this.renderer=renderer;
      resourceManager=new PdfResourceManager(renderer);
      SetActiveStyle(this[new PageOptions()]);
      }
    protected override DrawingContext CreateStyle(PageOptions key){
      return new PdfLayerWriter(this,key,resourceManager);
      }
    /// <summary>
    /// The form XObject of each layer, by layer key.
    /// </summary>
    public IDictionary Used{
      get{return used;}
      }
    /// <summary>
    /// Makes a form XObject for every layer that has none yet.
    /// </summary>
    public void Sync(){
      foreach(DictionaryEntry entry in layers){
        if(used.ContainsKey(entry.Key))continue;
        PdfStream form=FormStream(((PdfLayerWriter)entry.Value).GetStream());
        used[entry.Key]=renderer.Document.Objects.Add(form);
        }
      }
    private PdfReference reference;
    /// <summary>
    /// The form XObject of all layers, made the first time it is asked for; what is drawn on
    /// the form after that is not in it.
    /// </summary>
    public PdfReference Reference{
      get{
        if(reference==null)reference=renderer.Document.Objects.Add(CreateStream());
        return reference;
        }
      }
    /// <summary>
    /// All layers in key order as one form stream, for patterns and masks.
    /// </summary>
    public PdfStream CreateStream(){
      MemoryStream data=new MemoryStream();
      foreach(PdfLayerWriter layer in layers.Values)
        layer.GetStream().CopyTo(data);
      data.Position=0;
      return FormStream(data);
      }
    private PdfStream FormStream(Stream data){
      PdfStream form=PdfFactory.CreateStream(data);
      form.Dictionary["Type"]=PdfFactory.CreateName("XObject");
      form.Dictionary["Subtype"]=PdfFactory.CreateName("Form");
      form.Dictionary["BBox"]=PdfFactory.CreateArray(false,new double[]{bounds.Left,bounds.Bottom,bounds.Right,bounds.Top});
      form.Dictionary["Resources"]=resourceManager.Resources.Reference;
      return form;
      }
    }
}
