using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using XmlElement = System.Xml.XmlElement;
using App.Contracts;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Core.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Reader.Xml.Parsing;
using Xunit;

namespace App.Tests
{
	public class WordMlTests
	{
		private const string W2003 = "http://schemas.microsoft.com/office/word/2003/wordml";
		private const string W2007 = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

		private const string Styles = "<w:style w:type=\"paragraph\" w:default=\"on\" w:styleId=\"Normal\"><w:name w:val=\"Normal\"/><w:rPr><w:sz w:val=\"22\"/></w:rPr></w:style>"
			+ "<w:style w:type=\"paragraph\" w:styleId=\"Heading1\"><w:name w:val=\"heading 1\"/><w:basedOn w:val=\"Normal\"/><w:pPr><w:keepNext/><w:spacing w:before=\"240\" w:after=\"60\"/><w:outlineLvl w:val=\"0\"/></w:pPr><w:rPr><w:b/><w:sz w:val=\"32\"/></w:rPr></w:style>"
			+ "<w:style w:type=\"table\" w:styleId=\"Grid\"><w:name w:val=\"Table Grid\"/><w:tblPr><w:tblBorders><w:top w:val=\"single\" w:sz=\"4\"/><w:left w:val=\"single\" w:sz=\"4\"/><w:bottom w:val=\"single\" w:sz=\"4\"/><w:right w:val=\"single\" w:sz=\"4\"/><w:insideH w:val=\"single\" w:sz=\"4\"/><w:insideV w:val=\"single\" w:sz=\"4\"/></w:tblBorders></w:tblPr></w:style>";

		private const string Header = "<w:p><w:r><w:t xml:space=\"preserve\">Page </w:t></w:r><w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText> PAGE </w:instrText></w:r>"
			+ "<w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r><w:t>1</w:t></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r></w:p>";

		private static string Item(string text, string list, string id, string number)
		{
			return "<w:p><w:pPr><w:" + list + "><w:ilvl w:val=\"0\"/><w:" + id + " w:val=\"" + number + "\"/></w:" + list + "></w:pPr><w:r><w:t>" + text + "</w:t></w:r></w:p>";
		}

		/// <summary>
		/// The document's body in either form: the list, merge, picture and section markup differ.
		/// </summary>
		private static string Body(string list, string id, string merge, string picture, string section)
		{
			return "<w:body><w:p><w:pPr><w:pStyle w:val=\"Heading1\"/></w:pPr><w:r><w:t>Report Title</w:t></w:r></w:p>"
				+ "<w:p><w:r><w:t xml:space=\"preserve\">Plain </w:t></w:r><w:r><w:rPr><w:b/></w:rPr><w:t>bold</w:t></w:r><w:r><w:t xml:space=\"preserve\"> and </w:t></w:r>"
				+ "<w:r><w:rPr><w:i/><w:color w:val=\"FF0000\"/></w:rPr><w:t>red italic</w:t></w:r></w:p>"
				+ Item("Apple", list, id, "1") + Item("Pear", list, id, "1") + "<w:p><w:r><w:t>Between</w:t></w:r></w:p>" + Item("First", list, id, "2") + Item("Second", list, id, "2")
				+ "<w:tbl><w:tblPr><w:tblStyle w:val=\"Grid\"/></w:tblPr><w:tblGrid><w:gridCol w:w=\"2880\"/><w:gridCol w:w=\"2880\"/></w:tblGrid>"
				+ "<w:tr><w:tc><w:tcPr><w:" + merge + " w:val=\"restart\"/></w:tcPr><w:p><w:r><w:t>Merged</w:t></w:r></w:p></w:tc><w:tc><w:p><w:r><w:t>Right one</w:t></w:r></w:p></w:tc></w:tr>"
				+ "<w:tr><w:tc><w:tcPr><w:" + merge + "/></w:tcPr><w:p/></w:tc><w:tc><w:tcPr><w:shd w:fill=\"DDDDDD\"/></w:tcPr><w:p><w:r><w:t>Right two</w:t></w:r></w:p></w:tc></w:tr></w:tbl>"
				+ "<w:p><w:r>" + picture + "</w:r></w:p>"
				+ "<w:p><w:r><w:br w:type=\"page\"/></w:r><w:r><w:t>After the break</w:t></w:r></w:p>"
				+ "<w:sectPr>" + section + "<w:pgSz w:w=\"11906\" w:h=\"16838\"/><w:pgMar w:top=\"1440\" w:right=\"1080\" w:bottom=\"1440\" w:left=\"1800\" w:header=\"720\" w:footer=\"720\" w:gutter=\"0\"/></w:sectPr></w:body>";
		}

		private static string Word2003()
		{
			string levels = "<w:listDef w:listDefId=\"0\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:nfc w:val=\"23\"/><w:lvlText w:val=\"&#xF0B7;\"/><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr><w:rPr><w:rFonts w:ascii=\"Symbol\" w:h-ansi=\"Symbol\"/></w:rPr></w:lvl></w:listDef>"
				+ "<w:listDef w:listDefId=\"1\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:nfc w:val=\"0\"/><w:lvlText w:val=\"%1.\"/><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr></w:lvl></w:listDef>"
				+ "<w:list w:ilfo=\"1\"><w:ilst w:val=\"0\"/></w:list><w:list w:ilfo=\"2\"><w:ilst w:val=\"1\"/></w:list>";
			string picture = "<w:pict><w:binData w:name=\"wordml://image1.png\">" + Png + "</w:binData><v:shape style=\"width:20pt;height:10pt\"><v:imagedata src=\"wordml://image1.png\"/></v:shape></w:pict>";
			return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><w:wordDocument xmlns:w=\"" + W2003 + "\" xmlns:v=\"urn:schemas-microsoft-com:vml\">"
				+ "<w:styles>" + Styles + "</w:styles><w:lists>" + levels + "</w:lists>"
				+ Body("listPr", "ilfo", "vmerge", picture, "<w:hdr w:type=\"odd\">" + Header + "</w:hdr>") + "</w:wordDocument>";
		}

		/// <summary>
		/// The same document's Word 2007 parts, by name.
		/// </summary>
		private static string[][] Word2007()
		{
			string ns = " xmlns:w=\"" + W2007 + "\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
			string picture = "<w:drawing><wp:inline xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\"><wp:extent cx=\"254000\" cy=\"127000\"/>"
				+ "<a:graphic xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:graphicData><pic:pic xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:blipFill><a:blip r:embed=\"rId2\"/></pic:blipFill></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>";
			string numbering = "<w:abstractNum w:abstractNumId=\"0\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"bullet\"/><w:lvlText w:val=\"&#xF0B7;\"/><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr><w:rPr><w:rFonts w:ascii=\"Symbol\" w:hAnsi=\"Symbol\"/></w:rPr></w:lvl></w:abstractNum>"
				+ "<w:abstractNum w:abstractNumId=\"1\"><w:lvl w:ilvl=\"0\"><w:start w:val=\"1\"/><w:numFmt w:val=\"decimal\"/><w:lvlText w:val=\"%1.\"/><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr></w:lvl></w:abstractNum>"
				+ "<w:num w:numId=\"1\"><w:abstractNumId w:val=\"0\"/></w:num><w:num w:numId=\"2\"><w:abstractNumId w:val=\"1\"/></w:num>";
			string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
			return new string[][] {
				new string[] { "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rel + "officeDocument\" Target=\"word/document.xml\"/></Relationships>" },
				new string[] { "word/_rels/document.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
					+ "<Relationship Id=\"rId1\" Type=\"" + rel + "header\" Target=\"header1.xml\"/><Relationship Id=\"rId2\" Type=\"" + rel + "image\" Target=\"media/image1.png\"/>"
					+ "<Relationship Id=\"rId3\" Type=\"" + rel + "styles\" Target=\"styles.xml\"/><Relationship Id=\"rId4\" Type=\"" + rel + "numbering\" Target=\"numbering.xml\"/></Relationships>" },
				new string[] { "word/document.xml", "<w:document" + ns + ">" + Body("numPr", "numId", "vMerge", picture, "<w:headerReference w:type=\"default\" r:id=\"rId1\"/>") + "</w:document>" },
				new string[] { "word/header1.xml", "<w:hdr" + ns + ">" + Header + "</w:hdr>" },
				new string[] { "word/styles.xml", "<w:styles" + ns + ">" + Styles + "</w:styles>" },
				new string[] { "word/numbering.xml", "<w:numbering" + ns + ">" + numbering + "</w:numbering>" },
				new string[] { "word/media/image1.png", null } };
		}

		private static Stream Docx()
		{
			MemoryStream data = new MemoryStream();
			ZipOutputStream zip = new ZipOutputStream(data);
			zip.IsStreamOwner = false;
			string types = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
				+ "<Default Extension=\"xml\" ContentType=\"application/xml\"/><Default Extension=\"png\" ContentType=\"image/png\"/></Types>";
			foreach (string[] part in new string[][] { new string[] { "[Content_Types].xml", types } })
				Add(zip, part[0], Encoding.UTF8.GetBytes(part[1]));
			foreach (string[] part in Word2007())
				Add(zip, part[0], part[1] == null ? System.Convert.FromBase64String(Png) : Encoding.UTF8.GetBytes(part[1]));
			zip.Finish();
			data.Position = 0;
			return data;
		}

		private static void Add(ZipOutputStream zip, string name, byte[] content)
		{
			zip.PutNextEntry(new ZipEntry(name));
			zip.Write(content, 0, content.Length);
			zip.CloseEntry();
		}

		private static Stream FlatXml()
		{
			StringBuilder flat = new StringBuilder("<?xml version=\"1.0\"?><pkg:package xmlns:pkg=\"http://schemas.microsoft.com/office/2006/xmlPackage\">");
			foreach (string[] part in Word2007())
			{
				if (part[1] == null)
					flat.Append("<pkg:part pkg:name=\"/" + part[0] + "\" pkg:contentType=\"image/png\" pkg:compression=\"store\"><pkg:binaryData>" + Png + "</pkg:binaryData></pkg:part>");
				else
					flat.Append("<pkg:part pkg:name=\"/" + part[0] + "\" pkg:contentType=\"application/xml\"><pkg:xmlData>" + part[1] + "</pkg:xmlData></pkg:part>");
			}
			return new MemoryStream(Encoding.UTF8.GetBytes(flat.Append("</pkg:package>").ToString()));
		}

		private static WordMlOptions Options()
		{
			return new global::Core.Legacy.ConversionOptions().GetChild("word") as WordMlOptions;
		}

		private static string Convert(Stream input, Recorder recorder)
		{
			Stream output = new WordMlConverter().ConvertToMemory(input, Options(), recorder);
			return new StreamReader(output).ReadToEnd();
		}

		[Fact]
		public void Word2003DocumentConvertsToFoAndTheWord2007FormsGiveTheSameFo()
		{
			Recorder recorder = new Recorder();
			string fo = Convert(new MemoryStream(Encoding.UTF8.GetBytes(Word2003())), recorder);
			foreach (LogEntry entry in recorder.Errors)
				Assert.Fail(entry.ToString() + ((Exception)entry).InnerException);

			XmlSource source = XmlSource.Create(new MemoryStream(Encoding.UTF8.GetBytes(fo)), Path.GetTempPath());
			ElementContext root = new FoParser(source.CreateReader(recorder), null).Parse(recorder) as ElementContext;
			Assert.NotNull(root);
			// Only the elements the FO model does not build yet (tables, lists) may be skipped.
			foreach (LogEntry entry in recorder.Warnings)
			{
				Match skipped = Regex.Match(entry.ToString(), @"(\S+) is not allowed in");
				Assert.True(skipped.Success, entry.ToString());
				Assert.False(FoNames.IsElement(FoNames.Elements[skipped.Groups[1].Value]), entry.ToString());
			}
			FoElement master = (FoElement)((FoElement)root.Contents[0]).Contents[0];
			Assert.Equal(595.3, master[FoNames.PageWidth].Apply(null, 0).Measure(), 3);
			Assert.Equal(841.9, master[FoNames.PageHeight].Apply(null, 0).Measure(), 3);
			Assert.Equal(90, master[FoNames.MarginLeft].Apply(null, 0).Measure(), 3);
			Assert.Equal(54, master[FoNames.MarginRight].Apply(null, 0).Measure(), 3);
			FoElement body = (FoElement)master.Contents[0];
			Assert.Equal(72, master[FoNames.MarginTop].Apply(null, 0).Measure() + body[FoNames.MarginTop].Apply(null, 0).Measure(), 3);

			XmlDocument document = new XmlDocument();
			document.LoadXml(fo);
			XmlNamespaceManager names = new XmlNamespaceManager(document.NameTable);
			names.AddNamespace("fo", "http://www.w3.org/1999/XSL/Format");
			Assert.Equal("Report Title", document.SelectSingleNode("//fo:flow/fo:block[@font-weight='bold' and @font-size='16pt' and @keep-with-next='always']", names).InnerText);
			Assert.Equal("bold", document.SelectSingleNode("//fo:inline[@font-weight='bold']", names).InnerText);
			Assert.Equal("red italic", document.SelectSingleNode("//fo:inline[@font-style='italic' and @color='#FF0000']", names).InnerText);
			XmlNodeList lists = document.SelectNodes("//fo:list-block", names);
			Assert.Equal(2, lists.Count);
			Assert.Equal("\u2022Apple\u2022Pear", lists[0].InnerText);
			Assert.Equal("1.First2.Second", lists[1].InnerText);
			Assert.Equal(2, document.SelectNodes("//fo:table-column[@column-width='144pt']", names).Count);
			XmlElement merged = (XmlElement)document.SelectSingleNode("//fo:table-cell[@number-rows-spanned='2']", names);
			Assert.Equal("Merged", merged.InnerText);
			Assert.Equal("solid", merged.GetAttribute("border-after-style"));
			Assert.Equal(1, document.SelectSingleNode("//fo:table-row[2]", names).ChildNodes.Count);
			Assert.NotNull(document.SelectSingleNode("//fo:static-content[@flow-name='header-odd']/fo:block/fo:page-number", names));
			Assert.Equal("Page ", document.SelectSingleNode("//fo:static-content", names).InnerText);
			Assert.StartsWith("url('data:image/png;base64,iVBOR", ((XmlElement)document.SelectSingleNode("//fo:external-graphic[@content-width='20pt']", names)).GetAttribute("src"));
			Assert.Equal("After the break", document.SelectSingleNode("//fo:block[@break-before='page']", names).InnerText);

			Assert.Equal(fo, Convert(Word2007Mapper.Read(Docx(), recorder), recorder));
			Assert.Equal(fo, Convert(Word2007Mapper.Read(FlatXml(), recorder), recorder));
		}

		private static string Write(string name, Stream content)
		{
			string path = Path.Combine(Path.GetTempPath(), name);
			using (FileStream file = File.Create(path))
				content.CopyTo(file);
			return path;
		}

		private static string Place(string path, Recorder recorder)
		{
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.GetTempFileName();
			using (DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
			{
				document.Place(XmlSource.Create(path), new PageFactory(document, null));
				document.Save(pdf);
			}
			return pdf;
		}

		[Fact]
		public void LoadersClaimTheThreeFormsOnlyAndPlaceThemOnTheSectionsPages()
		{
			App.Contracts.Bootstrap.Initialize();
			string word2003 = Write("wordml-2003.xml", new MemoryStream(Encoding.UTF8.GetBytes(Word2003())));
			string docx = Write("wordml-2007.docx", Docx());
			string flat = Write("wordml-2007.xml", FlatXml());
			string other = Write("wordml-other.xml", new MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><document><body/></document>")));
			Assert.Equal("Word2003Xml", ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(word2003)));
			Assert.Equal("Word2007DocX", ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(docx)));
			Assert.Equal("Word2007Xml", ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(flat)));
			Assert.Null(ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(other)));

			string first = null;
			foreach (string path in new string[] { word2003, docx, flat })
			{
				string pdf = Place(path, new Recorder());
				string info = PdfOutputTests.Run("pdfinfo", "-f 1 -l 2 " + pdf);
				Assert.Contains("Pages:           2", info);
				Assert.Matches("Page +2 size: +595.3 x 841.9 pts", info);
				string text = PdfOutputTests.Run("pdftotext", "-layout " + pdf + " -");
				Assert.Matches(@"Page 1\s+Report Title\s+Plain bold and red italic\s+•\s+Apple\s+•\s+Pear\s+Between\s+1\.\s+First\s+2\.\s+Second\s+Merged +Right one\s+Right two\s+\fPage 2\s+After the break", text);
				Assert.Equal(first ?? text, text);
				first = text;
			}
		}

		[Fact]
		public void DamagedPackageAndOtherXmlGiveTheParseErrorAndNoFo()
		{
			App.Contracts.Bootstrap.Initialize();
			Recorder recorder = new Recorder();
			Place(Write("wordml-damaged.docx", new MemoryStream(Encoding.ASCII.GetBytes("PK\u0003\u0004 not a zip archive"))), recorder);
			string log = "";
			foreach (LogEntry entry in recorder.Errors)
				log += entry + "\n";
			// The package loader's message; the registry then lets the other loaders try the file.
			Assert.Contains("Error while parsing WordML tree ICSharpCode.SharpZipLib.Zip.ZipException", log);

			recorder = new Recorder();
			Assert.Equal("", Convert(new MemoryStream(Encoding.UTF8.GetBytes("<html><body/></html>")), recorder));
			Assert.Equal(1, recorder.Errors.Count);
			foreach (LogEntry entry in recorder.Errors)
				Assert.Contains("Error while parsing WordML tree", entry.ToString());
		}
	}
}
