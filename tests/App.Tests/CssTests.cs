/*
 * Tests that HTML read by HtmlDocumentLoader gets its CSS cascaded into each element's
 * ComputedStyle, that bad CSS is warned about while the rest of the sheet still applies, and that
 * unclosed HTML elements are closed when written back as XML. Read parses a UTF-8 string against a
 * base URI, which is where a linked style sheet is looked up. Find and Collect pick elements by
 * local name for the assertions.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using App.Core;
using Core.Model;
using Core.Model.Conditions;
using Xml.HtmlReading;
using Xunit;

namespace App.Tests
{
	public class CssTests
	{
		private static AttributeParser Read(string html, string baseUri, Recorder recorder)
		{
			HtmlDocumentLoader loader = new HtmlDocumentLoader();
			loader.Load();
			// Load is called before Parse on the same loader. A null baseUri or a null recorder is
			// passed by some tests.
			return loader.Parse(new MemoryStream(Encoding.UTF8.GetBytes(html)), baseUri, recorder);
		}

		private static ModelElement Find(ModelElement node, string name, int index)
		{
			// Collect visits a node before its children, so index counts matches in document
			// order. An index past the last match throws from the ArrayList indexer.
			ArrayList found = new ArrayList();
			Collect(node, name, found);
			return (ModelElement)found[index];
		}

		private static void Collect(ModelElement node, string name, ArrayList found)
		{
			if (node.LocalName == name)
			{
				found.Add(node);
			}
			foreach (ModelElement child in node.Children)
			{
				Collect(child, name, found);
			}
		}

		[Fact]
		public void StyleSheetsCascadeOntoTheHtmlReadByTheReader()
		{
			string folder = Path.Combine(Path.GetTempPath(), "css-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// The sheet is written to a fresh temporary folder, and that folder is passed as the
			// base URI, so the link's relative href "site.css" finds it.
			File.WriteAllText(Path.Combine(folder, "site.css"), "div p { color: #00f; margin: 1pt 2pt 3pt 4pt }\n.note { border: 2px solid red }");
			string html = "<html><head><link rel=\"stylesheet\" href=\"site.css\">"
				+ "<style>p { font: bold italic 14pt/18pt Arial, sans-serif; color: green } #lead { font-size: 150% }</style></head>"
				+ "<body><p id=\"lead\">One</p><div><p class=\"note\" style=\"margin-left: 1in + 36pt; margin-bottom: -(1pt + 2pt)\">Two <b>bold</b></p></div></body></html>";
			Recorder recorder = new Recorder();
			AttributeParser document = Read(html, folder, recorder);
			ModelElement root = (ModelElement)document.Root;

			ComputedStyle lead = ((StyleTarget)Find(root, "p", 0)).ComputedStyle;
			// The #lead rule is more specific than p, so its 150% replaces the 14pt from the font
			// shorthand. It resolves against the inherited 12pt: 12 × 1.5 = 18.
			Assert.Equal(18, lead.GetLength(MessageIds.FontSize, LengthUnit.Point), 6);
			Assert.Equal("bold", lead.GetValue(MessageIds.FontWeight).ToString());
			Assert.Equal("italic", lead.GetValue(MessageIds.FontStyle).ToString());
			Assert.Equal(18, lead.GetLength(MessageIds.LineHeight, LengthUnit.Point), 6);
			// CSS green is 0,128,0, not Color.Green's full-intensity value.
			Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), lead.GetColor(MessageIds.Color).ToArgb());

			ComputedStyle note = ((StyleTarget)Find(root, "p", 1)).ComputedStyle;
			// div p is more specific than p; the style attribute wins over both.
			Assert.Equal(Color.Blue.ToArgb(), note.GetColor(MessageIds.Color).ToArgb());
			// The margin shorthand gives 1pt 2pt 3pt 4pt for top, right, bottom and left. The
			// style attribute then replaces left with 1in + 36pt = 72 + 36 = 108 and bottom with
			// -(1pt + 2pt) = -3.
			Assert.Equal(1, note.GetLength(MessageIds.MarginTop, LengthUnit.Point), 6);
			Assert.Equal(2, note.GetLength(MessageIds.MarginRight, LengthUnit.Point), 6);
			Assert.Equal(-3, note.GetLength(MessageIds.MarginBottom, LengthUnit.Point), 6);
			Assert.Equal(108, note.GetLength(MessageIds.MarginLeft, LengthUnit.Point), 6);
			// The .note border is 2px. At 0.75pt per pixel that is 1.5pt.
			Assert.Equal(1.5, note.GetLength(MessageIds.BorderLeftWidth, LengthUnit.Point), 6);
			Assert.Equal("solid", note.GetValue(MessageIds.BorderTopStyle).ToString());
			Assert.Equal(Color.Red.ToArgb(), note.GetColor(MessageIds.BorderBottomColor).ToArgb());

			// b inherits colour and size from its p, and is not matched by div p.
			ComputedStyle bold = ((StyleTarget)Find(root, "b", 0)).ComputedStyle;
			Assert.Equal(Color.Blue.ToArgb(), bold.GetColor(MessageIds.Color).ToArgb());
			// b takes 14pt from its own p's font shorthand. It does not take the 18pt of #lead,
			// which is a different paragraph.
			Assert.Equal(14, bold.GetLength(MessageIds.FontSize, LengthUnit.Point), 6);
			// Margins are not inherited, so b's margin is 0 although its p has margins.
			Assert.Equal(0, bold.GetLength(MessageIds.MarginTop, LengthUnit.Point), 6);
			Assert.Equal(0, recorder.Warnings.Count);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void SyntaxErrorWarnsAndTheRestOfTheSheetApplies()
		{
			// Five declarations in the first h1 rule are bad. The missing colon drops font-size,
			// the bad colour drops the whole border, and margin and padding are dropped for bad
			// values. The valid color and margin-top still apply. The two bad selectors drop their
			// rules, so blue never applies, and the later h1 rule still adds padding-left.
			string html = "<style>h1 { color: red; font-size 20pt; border: 1px solid nocolor; margin: bar; padding: 3pt foo; margin-top: 5pt }"
				+ " h1..x { color: blue } h1 > { color: blue }"
				+ " h1 { padding-left: 4pt }</style><h1>Title</h1>";
			Recorder recorder = new Recorder();
			AttributeParser document = Read(html, null, recorder);

			ComputedStyle title = ((StyleTarget)Find((ModelElement)document.Root, "h1", 0)).ComputedStyle;
			Assert.Equal(Color.Red.ToArgb(), title.GetColor(MessageIds.Color).ToArgb());
			Assert.Equal(5, title.GetLength(MessageIds.MarginTop, LengthUnit.Point), 6);
			Assert.Equal(4, title.GetLength(MessageIds.PaddingLeft, LengthUnit.Point), 6);
			Assert.Equal(0, title.GetLength(MessageIds.PaddingTop, LengthUnit.Point), 6);
			// The dropped font-size leaves the 12pt default.
			Assert.Equal(12, title.GetLength(MessageIds.FontSize, LengthUnit.Point), 6);
			Assert.Equal("none", title.GetValue(MessageIds.BorderTopStyle).ToString());
			// The declaration without a colon, the bad border colour, margin and padding, and the
			// two bad selectors.
			Assert.Equal(6, recorder.Warnings.Count);
		}

		[Fact]
		public void UnclosedParagraphsAndItemsAreClosedByTheReadersRules()
		{
			// This input relies on implied end tags. A p is closed by the next p, ul or div; li by
			// the next li or the list's end; i by the end of ul; td and tr by the next td, tr or
			// the table's end. It also has entities and a void br.
			string html = "<!DOCTYPE html><title>T</title><p>one<p>two<ul><li>a<li>b <i>c</ul><p>x<div>y</div>"
				+ "<table><tr><td>1<td>2<tr><td>3</table>z &amp; &lt;w&gt;&nbsp;&#169;<br>";
			AttributeParser document = Read(html, null, null);
			StringWriter text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				document.Root.WriteTo(writer);
			}

			// The doctype does not appear in the output. &nbsp; and &#169; come back as U+00A0 and
			// U+00A9, &amp;, &lt; and &gt; are escaped again by the XmlWriter, and br is written
			// as an empty element.
			Assert.Equal("<html><title>T</title><p>one</p><p>two</p><ul><li>a</li><li>b <i>c</i></li></ul><p>x</p><div>y</div>"
				+ "<table><tr><td>1</td><td>2</td></tr><tr><td>3</td></tr></table>z &amp; &lt;w&gt;\u00A0\u00A9<br /></html>", text.ToString());
		}
	}
}
