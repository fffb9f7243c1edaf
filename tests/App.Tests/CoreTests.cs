/*
 * Unit tests for the core services, each building its objects directly and checking them with
 * xUnit asserts. The recorder test logs a warning and an error during one progress step, then
 * reads them back as entries, as text and through a conversion result. Further tests cover the
 * relevance limit that turns an added error into a thrown one, default key loading, page settings
 * loaded from and saved to XML and shown through a property grid, and a source that applies an
 * XSLT stylesheet while it is read.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using App.Core;
using Xunit;

namespace App.Tests
{
	public class CoreTests
	{
		[Fact]
		public void RecorderLogsWarningAndErrorUnderTheCallersNames()
		{
			Recorder recorder = new Recorder("Run");
			string added = null;
			// The handler overwrites the captured text each time an entry is reported, so after a
			// warning and then an error it holds the error's message.
			recorder.Messages.ReportAdded += delegate(string message, string source, string data, double level) { added = message; };
			recorder.BeginProgress("Parsing FO", 0.5);
			recorder.Warnings.Add(new Warning("File a.xml not found.", "Common"));
			recorder.Errors.Add(new Error("Invalid fo file", "FO", "line 3"));
			recorder.EndProgress();

			Assert.Equal("Invalid fo file", added);
			Assert.Equal(2, recorder.Entries.Count);
			// One BeginProgress of 0.5 closed by its EndProgress leaves the total at that half
			// step.
			Assert.Equal(0.5, recorder.TotalProgress, 6);
			StringWriter text = new StringWriter();
			recorder.Messages.WriteTo(text);
			Assert.Contains("Parsing FO", text.ToString());
			Assert.Contains("line 3", text.ToString());
			// A conversion result built on the recorder exposes the same two entries, the warning
			// and the error, as its messages.
			Assert.Equal(2, new Conversion.ConversionResult(TimeSpan.Zero, recorder, 0, null).Messages.Count);
		}

		[Fact]
		public void EntryAboveMaxRelevanceStopsTheRun()
		{
			Recorder recorder = new Recorder();
			recorder.MaxRelevance = 10;
			// With MaxRelevance lowered to 10, adding the error throws it out of Add instead of
			// only keeping it in the list.
			Assert.Throws<Error>(() => recorder.Errors.Add(new Error("Internal error", "XHTML")));
		}

		[Fact]
		public void RunLoadsDefaultKeyAndIsEvaluation()
		{
			// No key loaded yet, as at the start of a run (the main window's operations load one)
			Security.Load(null);
			// The key is cleared first, so VerifyLicense has to fall back to the default key, as
			// the next assert shows.
			App.Model.LicenseManager.VerifyLicense();

			Assert.Equal(Security.DefaultKey, Security.CurrentKey);
			Assert.Equal("Evaluation license", Security.Invoke("c", new object[] { LicenseKeyParser.Parse(Security.CurrentKey) }));
			Assert.True(LicenseState.IsEvaluation());
			// An operation name the invoker does not offer is refused with NotSupportedException.
			Assert.Throws<NotSupportedException>(() => Security.Invoke("CheckConformance", new object[0]));
		}

		[Fact]
		public void PageSettingsRoundTripKeepsUnits()
		{
			App.Drawing.Document.PageSettings page = new App.Drawing.Document.PageSettings();
			page.Load(XmlReader.Create(new StringReader("<config><property-group name='page'><property name='width' value='210mm'/><property name='crop-top' value='1in'/></property-group></config>")));

			// Widths are held in points: 210mm is 210 / 25.4 * 72 = 595.2756, yet saving writes
			// back the units as written.
			Assert.Equal(595.2756, page.Width, 3);
			StringBuilder saved = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(saved))
				page.Save(writer);
			Assert.Contains("value=\"210mm\"", saved.ToString());
			Assert.Contains("value=\"1in\"", saved.ToString());
		}

		[Fact]
		public void PropertyGridShowsSettingsWithNamesUnitsAndGroups()
		{
			App.Drawing.Document.PageSettings page = new App.Drawing.Document.PageSettings();
			page.Load(XmlReader.Create(new StringReader("<config><property-group name='page'><property name='width' value='210mm'/></property-group></config>")));
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(page);

			PropertyDescriptor width = properties.Find("Width", false);
			Assert.Equal("Page Width", width.DisplayName);
			Assert.Equal("210mm", width.Converter.ConvertToString(width.GetValue(page)));
			// The converter also parses units on the way in, so 1in sets the width to 72 points.
			width.SetValue(page, width.Converter.ConvertFromString("1in"));
			Assert.Equal(72.0, page.Width, 6);

			PropertyDescriptor crops = properties.Find("Crops", false);
			// Crops cannot be typed as one string but expands into four sub-properties, and a
			// single crop side such as CropTop is not listed at the top level.
			Assert.False(crops.Converter.CanConvertFrom(typeof(string)));
			Assert.True(crops.Converter.GetPropertiesSupported());
			Assert.Null(properties.Find("CropTop", false));
			Assert.Equal(4, crops.Converter.GetProperties(page).Count);
		}

		[Fact]
		public void SourceAppliesItsStylesheet()
		{
			MemoryStream document = new MemoryStream(Encoding.UTF8.GetBytes("<a>text</a>"));
			MemoryStream stylesheet = new MemoryStream(Encoding.UTF8.GetBytes(
				"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/a'><b><xsl:value-of select='.'/></b></xsl:template></xsl:stylesheet>"));
			XmlSource source = XmlSource.Create(document, stylesheet, Directory.GetCurrentDirectory() + "/");

			// The stylesheet is applied while the source is read, so the root seen is the
			// transform's b element, not the document's a.
			source.ReadRootElement();

			Assert.Equal("b", source.LocalName);
		}
	}
}
