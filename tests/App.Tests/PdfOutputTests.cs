/*
 * Builds a two-page PDF through the object model and checks the saved file with external
 * command-line tools, once plain and once encrypted. Run starts a tool without a shell and returns
 * its exit code in front of its output, so tests check success with StartsWith("exit 0") and check
 * the tool's report with Contains or Matches. TwoPages builds a new document for each save.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using App.Core;
using App.Markers;
using Xunit;

namespace App.Tests
{
	public class PdfOutputTests
	{
		internal static string Run(string tool, string args)
		{
			ProcessStartInfo info = new ProcessStartInfo(tool, args);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process p = Process.Start(info))
			{
				// Standard output is read to its end before standard error, and only then is the
				// exit awaited, so both streams come back as one text after the "exit N" line.
				string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				p.WaitForExit();
				return "exit " + p.ExitCode + "\n" + output;
			}
		}

		/// <summary>
		/// Two pages of different sizes with a content stream and a link, as PdfRenderer builds
		/// them through the object model.
		/// </summary>
		private static App.Markers.Document TwoPages()
		{
			App.Markers.Document doc = PdfFactory.CreateDocument();
			Page page = doc.AddPage(new BoundingBox(0, 0, 595, 842));
			// The stream holds raw operators; the saved-file test later finds "50 700 200 100 re"
			// in the uncompressed QDF copy.
			page.Contents.Add(new MemoryStream(Encoding.ASCII.GetBytes("q 1 0 0 rg 50 700 200 100 re f Q")));
			PdfDictionary link = PdfFactory.CreateDictionary();
			link["Type"] = PdfFactory.CreateName("Annot");
			link["Subtype"] = PdfFactory.CreateName("Link");
			link["Rect"] = PdfConvert.ToArray(new int[] {50, 700, 250, 800});
			// The destination is only a name here; it is bound to the second page with Fit below,
			// so pdfinfo -dests reports page 2.
			link["Dest"] = PdfFactory.CreateString("target");
			page.Annotations.Add(doc.Objects.Add(link));
			Page second = doc.AddPage(new BoundingBox(0, 0, 300, 400));
			PdfArray dest = PdfFactory.CreateArray();
			dest.Add(second.Dictionary.Reference);
			dest.Add(PdfFactory.CreateName("Fit"));
			new NamedDestinations(doc)["target"] = new Destination(dest);
			// The saved-file test expects this note text in the file as a hex string.
			doc.Catalog.Comments.Add(second.Annotations, LogLevel.None, "Note (1)", 0);
			return doc;
		}

		[Fact]
		public void WrittenFilePassesQpdfWithItsPageSizes()
		{
			string path = Path.GetTempFileName();
			using (FileStream fs = File.Create(path))
				TwoPages().Save(fs, null);
			string check = Run("qpdf", "--check " + path);
			Assert.True(check.StartsWith("exit 0"), check);
			Assert.DoesNotContain("WARNING", check);
			string info = Run("pdfinfo", "-f 1 -l 2 " + path);
			Assert.Matches("Page +1 size: +595 x 842 pts", info);
			Assert.Matches("Page +2 size: +300 x 400 pts", info);
			string plain = path + ".qdf";
			// With object streams disabled, the QDF copy keeps content and annotation entries
			// readable as plain text.
			Run("qpdf", "--qdf --object-streams=disable " + path + " " + plain);
			string text = File.ReadAllText(plain);
			Assert.Contains("50 700 200 100 re", text);
			Assert.Matches("2 \\[ Fit +\\] \"target\"", Run("pdfinfo", "-dests " + path));
			Assert.Contains("/Contents <feff004e006f007400650020002800310029>", text);
			// The highlight built from these quad points keeps their right edge, 110.
			QuadPoints2 quad = new QuadPoints2(PdfConvert.ToArray(new int[] {10, 20, 110, 20, 10, 5, 110, 5}));
			Assert.Equal(110, HighlightAnnotation.Create(new BoundingBox(10, 5, 110, 20), quad).Points.X2);
		}

		[Theory]
		[InlineData(1, "R = 3")]
		[InlineData(0, "R = 2")]
		public void UserPasswordAndRightsAreEnforced(int algorithm, string revision)
		{
			string path = Path.GetTempFileName();
			DocumentSecurity security = new DocumentSecurity();
			security.UserPassword = "user";
			security.OwnerPassword = "owner";
			security.Permissions = (uint)PermissionFlags.Print;
			security.Algorithm = (EncryptionAlgorithm)algorithm;
			using (FileStream fs = File.Create(path))
				TwoPages().Save(fs, security);
			Assert.Contains("invalid password", Run("qpdf", "--check " + path));
			string check = Run("qpdf", "--password=user --check " + path);
			Assert.True(check.StartsWith("exit 0"), check);
			Assert.DoesNotContain("WARNING", check);
			// Algorithm 1 is expected to give revision 3 and algorithm 0 revision 2, as qpdf shows
			// them with the owner password.
			Assert.Contains(revision, Run("qpdf", "--password=owner --show-encryption " + path));
			string info = Run("pdfinfo", "-upw user " + path);
			Assert.Contains("Pages:           2", info);
			// The user password opens the file with only printing allowed, matching Permissions
			// set to Print alone.
			Assert.Contains("print:yes copy:no change:no addNotes:no", info);
			string plain = path + ".plain";
			Run("qpdf", "--password=user --decrypt --qdf " + path + " " + plain);
			Assert.Contains("50 700 200 100 re", File.ReadAllText(plain));
		}
	}
}
