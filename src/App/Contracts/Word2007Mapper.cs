/*
 * Turns an OOXML word-processing package into one WordprocessingML 2003 document held in memory
 * and returns it as a stream. Read opens the package and calls Map. Map indexes the note parts,
 * copies the settings, styles and numbering parts, and last copies each body. Copy rewrites nodes
 * recursively and calls Picture and DrawingPicture for images. Two fields carry context through
 * the recursion: part resolves r:id values, and pict receives binData. Both are saved and restored
 * around every nested part or picture.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using App.Core;
using Publishing.Packaging;

namespace App.Contracts
{
	/// <summary>
	/// Maps a Word 2007 document (a .docx package or its flat XML form) onto the WordprocessingML
	/// 2003 document the converter reads: the main part with its styles, numbering (as lists) and
	/// settings (as docPr) in one document; headers, footers and footnotes put in where they are
	/// referenced; DrawingML and linked VML pictures as w:pict with their binData; hyperlinks and
	/// bookmarks in their 2003 forms.
	/// </summary>
	internal class Word2007Mapper
	{
		public const string W7 = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		public const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		public const string Drawing = "http://schemas.openxmlformats.org/drawingml/2006/main";
		public const string WordDrawing = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
		public const string Compatibility = "http://schemas.openxmlformats.org/markup-compatibility/2006";
		public const string W = LicenseChecker.W;

		/// <summary>
		/// The output document. Every node that Copy returns is created by it, so it must be set
		/// before any copying starts.
		/// </summary>
		private XmlDocument result;
		/// <summary>
		/// The package whose relationships resolve r:id values in the content being copied. It is
		/// switched to the definitions, header, footer or note part while that part is copied, and
		/// put back afterwards.
		/// </summary>
		private Package part;
		/// <summary>
		/// Note elements keyed by element name plus w:id, each stored with the package it came
		/// from. For example, a footnote with id 2 is stored as "footnote2".
		/// </summary>
		private Hashtable notes = new Hashtable();
		/// <summary>
		/// The w:pict being built, into which Picture puts binData. It is null outside any picture.
		/// </summary>
		private XmlElement pict;

		private Word2007Mapper()
		{
		}

		/// <summary>
		/// The package read and mapped, ready for the converter; a stream that is no readable
		/// package gives the converter's message for input it cannot read, and null.
		/// </summary>
		public static Stream Read(Stream input, Recorder recorder)
		{
			// Any failure, including the XmlExceptions that Map throws for a package it cannot
			// use, is recorded on the recorder instead of being thrown.
			try
			{
				MemoryStream output = new MemoryStream();
				new Word2007Mapper().Map(Package.Open(input)).Save(output);
				// Rewound so that the converter reads the saved document from its start.
				output.Position = 0;
				return output;
			}
			catch (Exception exception)
			{
				recorder.Errors.Add(new Error("Error while parsing WordML tree", "WordML", exception));
				return null;
			}
		}

		private XmlDocument Map(Package package)
		{
			// The main part is reached through the package's officeDocument relationship. Without
			// it, mapping stops with an XmlException, which Read turns into a recorded error.
			PackagePart officeDocument = package.FindPart("/officeDocument");
			Package main = officeDocument == null ? null : package.Children[officeDocument.Target];
			if (main == null)
				throw new XmlException("The package holds no document part.");
			ItemIdLocator document = new ItemIdLocator();
			document.PreserveWhitespace = true;
			document.Load(main);
			// A root in any other namespace is refused, because every name matched below is in W7.
			if (document.DocumentElement.NamespaceURI != W7)
				throw new XmlException("The package holds no WordprocessingML document.");

			result = new XmlDocument();
			// The v and aml prefixes are declared on the root, so the VML shapes and bookmark
			// annotations created later serialize under them.
			XmlElement word = result.CreateElement("w", "wordDocument", W);
			word.SetAttribute("xmlns:v", LicenseChecker.Vml);
			word.SetAttribute("xmlns:aml", LicenseChecker.Aml);
			result.AppendChild(word);

			// Notes are indexed before anything is copied, because note references in the body
			// look them up in notes.
			foreach (string kind in new string[] { "/footnotes", "/endnotes" })
			{
				PackagePart found = main.FindPart(kind);
				XmlDocument noteDocument = Load(found == null ? null : package.Children[found.Target]);
				if (noteDocument != null)
					foreach (XmlNode note in noteDocument.DocumentElement.ChildNodes)
						if (note is XmlElement)
							notes[note.LocalName + ((XmlElement)note).GetAttribute("id", W7)] = new object[] { note, package.Children[found.Target] };
			}
			// Each pair names the relationship to follow and the 2003 element its part becomes. A
			// missing part is skipped, so a package with no numbering part gets no lists element.
			foreach (string[] mapping in new string[][] { new string[] { "/settings", "docPr" }, new string[] { "/styles", "styles" }, new string[] { "/numbering", "lists" } })
			{
				PackagePart found = main.FindPart(mapping[0]);
				Package definitions = found == null ? null : package.Children[found.Target];
				XmlDocument definitionDocument = Load(definitions);
				if (definitionDocument == null)
					continue;
				// Set to the definitions part so that any r:id inside it resolves against that
				// part's relationships.
				part = definitions;
				XmlElement mapped = result.CreateElement("w", mapping[1], W);
				CopyChildren(definitionDocument.DocumentElement, mapped);
				word.AppendChild(mapped);
			}
			// Switched back to the main part, whose relationships serve the body.
			part = main;
			// Only body elements of the root are copied; every other child of the root is dropped.
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
				if (node is XmlElement && node.LocalName == "body")
				{
					XmlElement body = result.CreateElement("w", "body", W);
					CopyChildren((XmlElement)node, body);
					word.AppendChild(body);
				}
			return result;
		}

		private static XmlDocument Load(Package package)
		{
			// A null package, or a part with no stream, gives null; callers treat that as the part
			// being absent.
			Stream stream = package == null ? null : package.GetStream();
			if (stream == null)
				return null;
			XmlDocument document = new XmlDocument();
			// With no resolver, loading fetches no external DTD or entity. Whitespace is kept so
			// that spaces in text runs survive.
			document.XmlResolver = null;
			document.PreserveWhitespace = true;
			document.Load(stream);
			return document;
		}

		private void CopyChildren(XmlElement from, XmlElement to)
		{
			foreach (XmlNode node in from.ChildNodes)
			{
				XmlNode copy = Copy(node);
				if (copy != null)
					to.AppendChild(copy);
			}
		}

		/// <summary>
		/// Returns the mapped node, a fragment whose children take the node's place, or null to
		/// drop it. Comments, processing instructions and other unlisted node kinds are dropped.
		/// </summary>
		private XmlNode Copy(XmlNode node)
		{
			switch (node.NodeType)
			{
				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
					return result.CreateTextNode(node.Value);
				case XmlNodeType.SignificantWhitespace:
				case XmlNodeType.Whitespace:
					return result.CreateWhitespace(node.Value);
				case XmlNodeType.Element:
					break;
				default:
					return null;
			}
			XmlElement element = (XmlElement)node;
			if (element.NamespaceURI == Compatibility && element.LocalName == "AlternateContent")
			{
				// The fallback (VML where the choice is DrawingML) stands for the content; without
				// one, the first choice.
				XmlElement chosen = null;
				foreach (XmlNode alternative in element.ChildNodes)
					if (alternative.LocalName == "Fallback" || alternative.LocalName == "Choice" && chosen == null)
						chosen = (XmlElement)alternative;
				// A fragment is returned so that appending it puts the chosen content in place of
				// the wrapper. A wrapper with no usable alternative adds nothing.
				XmlDocumentFragment content = result.CreateDocumentFragment();
				if (chosen != null)
					foreach (XmlNode child in chosen.ChildNodes)
					{
						XmlNode mappedChild = Copy(child);
						if (mappedChild != null)
							content.AppendChild(mappedChild);
					}
				return content;
			}
			// Elements outside W7 (VML, DrawingML and others) keep their own name and namespace.
			// Relationship attributes are dropped, except on imagedata, where the r:id becomes a
			// src naming the embedded picture. Namespace declarations are left to the output
			// document.
			if (element.NamespaceURI != W7)
			{
				XmlElement other = result.CreateElement(element.Prefix, element.LocalName, element.NamespaceURI);
				foreach (XmlAttribute attribute in element.Attributes)
				{
					if (attribute.NamespaceURI == R && element.LocalName == "imagedata")
						other.SetAttribute("src", Picture(attribute.Value));
					else if (attribute.NamespaceURI != R && attribute.NamespaceURI != "http://www.w3.org/2000/xmlns/")
						other.Attributes.Append((XmlAttribute)result.ImportNode(attribute, false));
				}
				CopyChildren(element, other);
				return other;
			}
			string name = element.LocalName;
			switch (name)
			{
				case "bookmarkStart":
					// A bookmark becomes an annotation carrying its name. Its end marker is
					// dropped below, so the bookmark marks a point, not a range.
					XmlElement annotation = result.CreateElement("aml", "annotation", LicenseChecker.Aml);
					annotation.SetAttribute("type", W, "Word.Bookmark.Start");
					annotation.SetAttribute("name", W, element.GetAttribute("name", W7));
					return annotation;
				case "bookmarkEnd":
				case "lastRenderedPageBreak":
					return null;
				case "hyperlink":
					XmlElement link = Element("hlink");
					string id = element.GetAttribute("id", R);
					// An r:id that resolves to a relationship gives a destination. Failing that,
					// an anchor gives a bookmark link. With neither, the link keeps only its
					// content.
					PackagePart relationship = id.Length == 0 ? null : part.GetPart(id);
					if (relationship != null)
						link.SetAttribute("dest", W, relationship.Target);
					else if (element.GetAttribute("anchor", W7).Length > 0)
						link.SetAttribute("bookmark", W, element.GetAttribute("anchor", W7));
					CopyChildren(element, link);
					return link;
				case "headerReference":
				case "footerReference":
					XmlElement header = Element(name == "headerReference" ? "hdr" : "ftr");
					string type = element.GetAttribute("type", W7);
					// A type of "default", or no type at all, becomes "odd". Any other value, such
					// as "even" or "first", passes through unchanged.
					header.SetAttribute("type", W, type == "default" || type.Length == 0 ? "odd" : type);
					PackagePart reference = part.GetPart(element.GetAttribute("id", R));
					// The content is copied with part switched to the header's own package, so its
					// pictures and links resolve there. Afterwards part is restored for the
					// caller's remaining content.
					Package headerPart = reference == null ? null : part.Children[reference.Target];
					XmlDocument headerDocument = Load(headerPart);
					if (headerDocument != null)
					{
						Package outer = part;
						part = headerPart;
						CopyChildren(headerDocument.DocumentElement, header);
						part = outer;
					}
					return header;
				case "footnoteReference":
				case "endnoteReference":
					string kind = name == "footnoteReference" ? "footnote" : "endnote";
					XmlElement note = Element(kind);
					// Looked up with the same key Map stored: footnoteReference with w:id 3 looks
					// up "footnote3". An unknown id gives an empty note.
					object[] found = notes[kind + element.GetAttribute("id", W7)] as object[];
					if (found != null)
					{
						Package outer = part;
						part = (Package)found[1];
						CopyChildren((XmlElement)found[0], note);
						part = outer;
					}
					return note;
				case "drawing":
					return DrawingPicture(element);
				case "pict":
					// Saving and restoring pict lets a nested picture take its own binData and
					// leaves the outer picture current afterwards.
					XmlElement outerPict = pict;
					pict = Element("pict");
					CopyChildren(element, pict);
					XmlElement mappedPict = pict;
					pict = outerPict;
					return mappedPict;
				case "numFmt":
					// The format name becomes a numeric code from NumberFormat: upperRoman gives
					// 1, and any unlisted name, decimal included, gives 0.
					XmlElement format = Element("nfc");
					format.SetAttribute("val", W, NumberFormat(element.GetAttribute("val", W7)));
					return format;
				case "abstractNum":
					XmlElement listDef = Element("listDef");
					// abstractNum and num ids carry over as listDefId and ilfo, so the numbers
					// that refer to them still match.
					listDef.SetAttribute("listDefId", W, element.GetAttribute("abstractNumId", W7));
					CopyChildren(element, listDef);
					return listDef;
				case "num":
					XmlElement list = Element("list");
					list.SetAttribute("ilfo", W, element.GetAttribute("numId", W7));
					CopyChildren(element, list);
					return list;
			}
			// The name is mapped against the source parent's name. So start under pBdr or any
			// ...Borders element becomes left, while start elsewhere stays start.
			XmlElement copy = Element(MapName(element.ParentNode.LocalName, name));
			foreach (XmlAttribute attribute in element.Attributes)
			{
				// Only W7 attributes are kept, moved into the 2003 namespace with their names and
				// values mapped. xml: attributes such as xml:space are imported unchanged, and
				// attributes in any other namespace are dropped.
				if (attribute.NamespaceURI == W7)
					copy.SetAttribute(MapAttribute(name, attribute.LocalName), W, MapValue(name, attribute.Value));
				else if (attribute.NamespaceURI == "http://www.w3.org/XML/1998/namespace")
					copy.Attributes.Append((XmlAttribute)result.ImportNode(attribute, false));
			}
			CopyChildren(element, copy);
			return copy;
		}

		private XmlElement Element(string name)
		{
			return result.CreateElement("w", name, W);
		}

		private static string MapName(string parent, string name)
		{
			// Matches pBdr and every parent whose name ends in Borders, such as tblBorders or
			// tcBorders.
			if (parent.EndsWith("Borders") || parent == "pBdr")
				return name == "start" ? "left" : name == "end" ? "right" : name;
			switch (name)
			{
				case "numPr": return "listPr";
				case "numId": return "ilfo";
				case "abstractNumId": return "ilst";
				case "vMerge": return "vmerge";
			}
			return name;
		}

		private static string MapAttribute(string element, string name)
		{
			switch (name)
			{
				case "firstLine": return "first-line";
				case "lineRule": return "line-rule";
				case "hAnsi": return "h-ansi";
				case "hRule": return "h-rule";
			}
			// start and end become left and right only on ind; on other elements they pass
			// through.
			if (element == "ind" && (name == "start" || name == "end"))
				return name == "start" ? "left" : "right";
			return name;
		}

		private static string MapValue(string element, string value)
		{
			// Only jc values are rewritten, for example start to left and end to right.
			if (element == "jc")
				return value == "start" ? "left" : value == "end" ? "right" : value;
			return value;
		}

		private static string NumberFormat(string format)
		{
			switch (format)
			{
				case "upperRoman": return "1";
				case "lowerRoman": return "2";
				case "upperLetter": return "3";
				case "lowerLetter": return "4";
				case "ordinal": return "5";
				case "decimalZero": return "22";
				case "bullet": return "23";
				case "none": return "255";
			}
			return "0";
		}

		/// <summary>
		/// A picture part put in as binData of the w:pict being mapped; gives the name the
		/// picture's imagedata refers to it by.
		/// </summary>
		private string Picture(string id)
		{
			PackagePart relationship = part.GetPart(id);
			// External relationships and targets with no stream are not embedded.
			Stream image = relationship == null || relationship.IsExternal ? null : part.Children.GetStream(relationship.Target);
			if (image == null)
				return relationship == null ? "" : relationship.Target;
			string name = "wordml://" + relationship.Target.Substring(relationship.Target.LastIndexOf('/') + 1);
			MemoryStream data = new MemoryStream();
			image.CopyTo(data);
			XmlElement binData = Element("binData");
			binData.SetAttribute("name", W, name);
			binData.AppendChild(result.CreateTextNode(Convert.ToBase64String(data.ToArray())));
			// The binData goes ahead of whatever the current w:pict already holds.
			if (pict != null)
				pict.InsertBefore(binData, pict.FirstChild);
			return name;
		}

		/// <summary>
		/// A DrawingML picture as the w:pict of a VML shape of its extent filled with its image.
		/// </summary>
		private XmlElement DrawingPicture(XmlElement drawing)
		{
			XmlElement outerPict = pict;
			pict = Element("pict");
			XmlElement mapped = pict;
			// Only the first extent and the first blip found anywhere in the drawing are used.
			// Without a blip, the result is an empty w:pict.
			XmlElement extent = drawing.GetElementsByTagName("extent", WordDrawing)[0] as XmlElement;
			XmlElement blip = drawing.GetElementsByTagName("blip", Drawing)[0] as XmlElement;
			if (blip != null)
			{
				XmlElement shape = result.CreateElement("v", "shape", LicenseChecker.Vml);
				if (extent != null)
					shape.SetAttribute("style", "width:" + Points(extent.GetAttribute("cx")) + ";height:" + Points(extent.GetAttribute("cy")));
				XmlElement imagedata = result.CreateElement("v", "imagedata", LicenseChecker.Vml);
				// Picture runs while pict is the new element and before the shape is appended, so
				// binData ends up ahead of the shape.
				imagedata.SetAttribute("src", Picture(blip.GetAttribute("embed", R)));
				shape.AppendChild(imagedata);
				pict.AppendChild(shape);
			}
			pict = outerPict;
			return mapped;
		}

		/// <summary>
		/// EMUs (12700 a point) as points.
		/// </summary>
		private static string Points(string emu)
		{
			double value;
			// A value that does not parse leaves 0, which gives "0pt".
			double.TryParse(emu, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
			// At most three decimals are kept: 19050 EMUs gives 1.5pt.
			return (value / 12700).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + "pt";
		}
	}
}
