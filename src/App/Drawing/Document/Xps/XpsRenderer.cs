using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using App.Compression.Options;
using App.Core;
using App.Drawing.FontSettings;
using Reader.Drawing;

namespace App.Drawing.Document.Xps
{
	/// <summary>
	/// The XPS output document: one fixed document whose pages are XpsPage parts and whose forms
	/// are GroupElement canvases. Fonts and images are package parts of the ResourceStore. The
	/// package must embed its fonts, so the standard fonts, which have no font file, are left out
	/// of font lookups.
	/// </summary>
	internal class XpsRenderer : DocumentModel
	{
		private const string Namespace = "http://schemas.microsoft.com/xps/2005/06";
		private const string RelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
		private string documentPath = "Documents/1";
		private ResourceTable resourceStore;
		private Hashtable names = new Hashtable();
		private IDictionary namedItems = new Hashtable();

		public XpsRenderer(XpsDrawingContext resources, RenderContext context) : base(resources, context)
		{
			resourceStore = new ResourceTable("/" + documentPath + "/");
			resources.LayerFilter += new FilterPredicate(HasFontFile);
		}

		private static bool HasFontFile(FilterArgs font)
		{
			return !(font is App.Drawing.Surfaces.Type1FontInfo);
		}

		public ResourceTable ResourceStore
		{
			get { return resourceStore; }
		}

		/// <summary>
		/// The folder of the fixed document in the package, without a leading slash.
		/// </summary>
		public string DocumentPath
		{
			get { return documentPath; }
		}

		/// <summary>
		/// The fraction digits of the numbers in the markup.
		/// </summary>
		public int Format
		{
			get { return precision; }
		}

		public override LayeredPage AddPath(BoundingBox bounds)
		{
			if (disposed)
				throw new ObjectDisposedException("ArtDoc");
			XpsPage page = new XpsPage(this, paths.Count, bounds);
			paths.Add(page);
			return page;
		}

		public override DocumentObject CreatePage(BoundingBox bounds)
		{
			if (disposed)
				throw new ObjectDisposedException("ArtDoc");
			GroupElement form = new GroupElement(this, bounds);
			pages.Add(form);
			return form;
		}

		/// <summary>
		/// The XPS name of a named position: characters a name may not hold become '_', a name
		/// starting with a digit gets a '_' in front, and a clash gets a number at the end.
		/// </summary>
		public string GetName(string id)
		{
			string name = names[id] as string;
			if (name != null)
				return name;
			StringBuilder builder = new StringBuilder();
			foreach (char c in id)
				builder.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
			if (builder.Length == 0 || !(char.IsLetter(builder[0]) || builder[0] == '_'))
				builder.Insert(0, '_');
			name = builder.ToString();
			string unique = name;
			for (int i = 1; names.ContainsValue(unique); i++)
				unique = name + "_" + i;
			names[id] = unique;
			return unique;
		}

		/// <summary>
		/// A link to a position that no page holds keeps only its URI, if any.
		/// </summary>
		public void Resolve(PageObject link)
		{
			string id = link.Properties["ID"] as string;
			if (id != null && !namedItems.Contains(id))
				link.Properties.Remove("ID");
		}

		/// <summary>
		/// Writes the package: content types, the package relationship, the fixed document
		/// sequence and document, the pages with their relationships, the document's resources and
		/// its structure part. A null stream only finishes the document.
		/// </summary>
		public override void Save(Stream stream, string fileName, DocumentInfo info, bool allFonts)
		{
			base.Save(stream, fileName, info, allFonts);
			if (stream == null)
				return;
			namedItems = options.GetNamedItems(this);
			ZipOutputStream zip = new ZipOutputStream(stream);
			WritePart(zip, "[Content_Types].xml", ContentTypes());
			WritePart(zip, "_rels/.rels", "<Relationships xmlns=\"" + RelationshipsNamespace + "\"><Relationship Type=\"" + Namespace + "/fixedrepresentation\" Target=\"/FixedDocumentSequence.fdseq\" Id=\"R0\"/></Relationships>");
			WritePart(zip, "FixedDocumentSequence.fdseq", "<FixedDocumentSequence xmlns=\"" + Namespace + "\"><DocumentReference Source=\"/" + documentPath + "/FixedDocument.fdoc\"/></FixedDocumentSequence>");
			StringBuilder document = new StringBuilder("<FixedDocument xmlns=\"" + Namespace + "\">");
			ArrayList[] positions = new ArrayList[paths.Count];
			foreach (DictionaryEntry entry in namedItems)
			{
				PagePosition[] found = (PagePosition[])entry.Value;
				if (found.Length == 0)
					continue;
				PagePosition position = found[0];
				position.Name = (string)entry.Key;
				int index = paths.IndexOf(position.Page);
				if (index < 0)
					continue;
				if (positions[index] == null)
					positions[index] = new ArrayList();
				positions[index].Add(position);
			}
			foreach (XpsPage page in paths)
			{
				document.Append("<PageContent Source=\"Pages/").Append(page.Index + 1).Append(".fpage\"");
				document.Append(" Width=\"").Append(NumberFormatter.ToString(page.MediaBox.Width * 96 / 72, precision));
				document.Append("\" Height=\"").Append(NumberFormatter.ToString(page.MediaBox.Height * 96 / 72, precision)).Append('"');
				if (positions[page.Index] == null)
				{
					document.Append("/>");
					continue;
				}
				document.Append("><PageContent.LinkTargets>");
				foreach (PagePosition position in positions[page.Index])
					document.Append("<LinkTarget Name=\"").Append(GetName(position.Name)).Append("\"/>");
				document.Append("</PageContent.LinkTargets></PageContent>");
			}
			document.Append("</FixedDocument>");
			WritePart(zip, documentPath + "/FixedDocument.fdoc", document.ToString());
			foreach (XpsPage page in paths)
				page.Save(zip, positions[page.Index]);
			resourceStore.WriteDocumentRelationships(zip);
			resourceStore.WriteResourceParts(zip);
			WritePart(zip, documentPath + "/Struct/DocStruct.struct", "<DocumentStructure xmlns=\"" + Namespace + "/documentstructure\"/>");
			zip.Finish();
			stream.Flush();
		}

		private static string ContentTypes()
		{
			StringBuilder types = new StringBuilder("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">");
			string[] defaults = {
				"rels", "application/vnd.openxmlformats-package.relationships+xml",
				"fdseq", "application/vnd.ms-package.xps-fixeddocumentsequence+xml",
				"fdoc", "application/vnd.ms-package.xps-fixeddocument+xml",
				"fpage", "application/vnd.ms-package.xps-fixedpage+xml",
				"struct", "application/vnd.ms-package.xps-documentstructure+xml",
				"odttf", "application/vnd.ms-package.obfuscated-opentype",
				"png", "image/png",
				"jpg", "image/jpeg",
				"tiff", "image/tiff"
			};
			for (int i = 0; i < defaults.Length; i += 2)
				types.Append("<Default Extension=\"").Append(defaults[i]).Append("\" ContentType=\"").Append(defaults[i + 1]).Append("\"/>");
			return types.Append("</Types>").ToString();
		}

		private static void WritePart(ZipOutputStream zip, string name, string xml)
		{
			ZipEntry entry = new ZipEntry(name);
			entry.Method = Level.Deflate;
			zip.PutNextEntry(entry);
			byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + xml);
			zip.Write(bytes, 0, bytes.Length);
			zip.CloseEntry();
		}
	}
}
