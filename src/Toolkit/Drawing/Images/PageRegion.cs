/*
 * Pairs a document object with a bounding box given at construction; both are kept as passed and
 * exposed read-only through Region and Document.
 */
using App.Drawing.Document;

namespace Toolkit.Drawing.Images
{
   internal class PageRegion
   {
      App.Core.BoundingBox _clipbox;
      DocumentObject             _page;

      public PageRegion(DocumentObject page, App.Core.BoundingBox clipbox) {
         _page = page;
         _clipbox = clipbox;
      }

      public App.Core.BoundingBox Region {
         get {
            return _clipbox;
         }
      }

      public DocumentObject Document {
         get {
            return _page;
         }
      }
   }
}
