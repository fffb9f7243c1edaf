/*
 * Runs transform and format operations through a RecentFileList session and checks the result
 * code, the output file, the status column of the log row and the top message node. Session keeps
 * the operations and messages tree in fields, so it must be called before a test inspects them.
 * One test goes through MainForm.OpenDocument instead, and one saves the session and reads it back
 * in a new list.
 */
using System.IO;
using System.Windows.Forms;
using App.Controls.Operations;
using App.Core;
using App.Drawing.Document.Loaders;
using App.RecentFiles;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The main window's operations on the session it keeps: each run fills the messages pane and
	/// gives a log row.
	/// </summary>
	public class OperationsTests
	{
		internal const string Doc = "<?xml version=\"1.0\"?><doc><title>Hello</title></doc>";
		/// <summary>
		/// Maps /doc to an XSL-FO root with one 200pt by 300pt page whose block holds the title, so
		/// Doc transforms to &lt;fo:block&gt;Hello&lt;/fo:block&gt;.
		/// </summary>
		internal const string Style = "<?xml version=\"1.0\"?><xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">"
			+ "<xsl:template match=\"/doc\"><fo:root><fo:layout-master-set><fo:simple-page-master master-name=\"p\" page-width=\"200pt\" page-height=\"300pt\"><fo:region-body/></fo:simple-page-master></fo:layout-master-set>"
			+ "<fo:page-sequence master-reference=\"p\"><fo:flow flow-name=\"xsl-region-body\"><fo:block><xsl:value-of select=\"title\"/></fo:block></fo:flow></fo:page-sequence></fo:root></xsl:template></xsl:stylesheet>";
		/// <summary>
		/// The unbalanced parentheses in the select expression stop this stylesheet from compiling.
		/// </summary>
		internal const string Broken = "<?xml version=\"1.0\"?><xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:template match=\"/\"><xsl:value-of select=\"(((\"/></xsl:template></xsl:stylesheet>";

		/// <summary>
		/// Each call overwrites the file of that name in the temp folder, and tests reuse names
		/// such as ops-doc.xml; this holds only because the assembly turns off test
		/// parallelization.
		/// </summary>
		internal static string Write(string name, string text)
		{
			string path = Path.Combine(Path.GetTempPath(), name);
			File.WriteAllText(path, text);
			return path;
		}

		MessagesTreeViewer messages = new MessagesTreeViewer();
		DocumentOperations operations;

		RecentFileList Session(string document, string stylesheet)
		{
			Conversion.Html.Bootstrap.Initialize();
			operations = new DocumentOperations(new Form(), messages);
			RecentFileList recent = new RecentFileList(operations);
			recent.InputPath = document;
			recent.OutputPath = stylesheet;
			// Paired with an empty Type, operations use the stylesheet in OutputPath.
			recent.IsPaired = true;
			recent.Type = "";
			return recent;
		}

		[Fact]
		public void TransformWritesTheXsltResultAndLogsASucceededRow()
		{
			RecentFileList recent = Session(Write("ops-doc.xml", Doc), Write("ops-style.xsl", Style));
			string output = Path.Combine(Path.GetTempPath(), "ops-doc.fo");

			Assert.Equal(DocumentOperations.OperationStatus.Success, recent.Transform(output));
			Assert.Contains("<fo:block>Hello</fo:block>", File.ReadAllText(output));
			// SubItems[2] is the status column of the last run's log row.
			Assert.Equal("Succeeded", operations.LastResult.SubItems[2].Text);
			// The latest run's message sits at Nodes[0]; the failure test reads Nodes[0] again
			// after each further run.
			Assert.StartsWith("Transformation completed", messages.Nodes[0].Text);
			Assert.Equal(recent.InputPath, recent.RecentData.DocumentHistory[0]);

			// Without a stylesheet, the input type's own transformation
			recent.InputPath = Write("ops-page.html", "<html><body><p>Hello</p></body></html>");
			recent.IsPaired = false;
			recent.Type = "XHTML";
			Assert.Equal(DocumentOperations.OperationStatus.Success, recent.Transform(output));
			Assert.Contains("fo:root", File.ReadAllText(output));
		}

		[Fact]
		public void FormatWritesThePdfOfTheTransformedDocumentAndCheckWritesNothing()
		{
			RecentFileList recent = Session(Write("ops-doc.xml", Doc), Write("ops-style.xsl", Style));
			string output = Path.Combine(Path.GetTempPath(), "ops-doc.pdf");
			// Deleting the file first makes the %PDF check prove that this run wrote it.
			File.Delete(output);

			Assert.Equal(DocumentOperations.OperationStatus.Success, recent.Format(output, "pdf", false));
			Assert.StartsWith("%PDF", File.ReadAllText(output));
			File.Delete(output);
			// With the last argument true, Format reports Success and writes no file.
			Assert.Equal(DocumentOperations.OperationStatus.Success, recent.Format(output, "pdf", true));
			Assert.False(File.Exists(output));
			Assert.StartsWith("Formatting completed", messages.Nodes[0].Text);
		}

		[Fact]
		public void DocumentNoLoaderKnowsDropsTheLastTypeAndFormatsWhatItsStylesheetGives()
		{
			Conversion.Html.Bootstrap.Initialize();
			using (MainForm form = new MainForm())
			{
				form.OpenDocument(Write("ops-page.html", "<html><body><p>Page</p></body></html>"));
				Assert.Equal("XHTML", form.recent.Type);
				// No loader takes this XML file, so the XHTML type from the first file has to be
				// dropped for Format to use the paired stylesheet.
				form.OpenDocument(Write("ops-doc.xml", Doc));
				form.recent.OutputPath = Write("ops-style.xsl", Style);
				form.recent.IsPaired = true;
				string output = Path.Combine(Path.GetTempPath(), "ops-typed.pdf");

				Assert.Equal(DocumentOperations.OperationStatus.Success, form.recent.Format(output, "pdf", false));
				// The title must reach the PDF text that pdftotext prints to standard output.
				Assert.Contains("Hello", PdfOutputTests.Run("pdftotext", output + " -"));
			}
		}

		[Fact]
		public void BrokenStylesheetAndMissingDocumentFailWithTheErrorInTheMessages()
		{
			RecentFileList recent = Session(Write("ops-doc.xml", Doc), Write("ops-broken.xsl", Broken));
			string output = Path.Combine(Path.GetTempPath(), "ops-broken.xml");
			File.Delete(output);

			Assert.Equal(DocumentOperations.OperationStatus.Failed, recent.Transform(output));
			// The compile error is a child of the run's node, not the node's own text.
			Assert.Contains("XSLT compile error", messages.Nodes[0].Nodes[0].Text);
			Assert.False(File.Exists(output));
			// Format fails too, since it first transforms with the same broken stylesheet.
			Assert.Equal(DocumentOperations.OperationStatus.Failed, recent.Format(output, "pdf", false));
			Assert.Equal("Failed", operations.LastResult.SubItems[2].Text);

			recent.InputPath = Path.Combine(Path.GetTempPath(), "ops-missing.fo");
			recent.IsPaired = false;
			// Unpaired, the missing file is read as it is. The first child says it could not be
			// read, and the second names only the bare file name.
			Assert.Equal(DocumentOperations.OperationStatus.Failed, recent.Format(output, "pdf", false));
			Assert.Contains("could not be read", messages.Nodes[0].Nodes[0].Text);
			Assert.Equal("File ops-missing.fo not found.", messages.Nodes[0].Nodes[1].Text);
		}

		[Fact]
		public void SessionKeepsPairingConfigFileAndPermissionsAcrossStarts()
		{
			RecentFileList recent = Session(Write("ops-doc.xml", Doc), Write("ops-style.xsl", Style));
			recent.Transform(Path.Combine(Path.GetTempPath(), "ops-doc.fo"));
			string config = Path.Combine(Path.GetTempPath(), "ops.conf");
			recent.Title = config;
			recent.Access = new DocumentInfo(PermissionFlags.Print | PermissionFlags.CopyPaste);
			// The new list, built with fresh operations and messages, must read back the pairing,
			// config path, permissions and stylesheet history that Save stored.
			recent.Save();

			RecentFileList next = new RecentFileList(new DocumentOperations(new Form(), new MessagesTreeViewer()));
			Assert.True(next.IsPaired);
			Assert.Equal(config, next.Title);
			Assert.Equal(PermissionFlags.Print | PermissionFlags.CopyPaste, next.Access.Permissions);
			Assert.Equal(recent.OutputPath, next.RecentData.StylesheetHistory[0]);
			// Removes the stored session file, so later tests start without it.
			File.Delete(Path.Combine(Application.StartupPath, "recent.xml"));
		}
	}
}
