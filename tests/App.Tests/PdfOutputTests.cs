using System.Diagnostics;
using System.IO;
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
				string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				p.WaitForExit();
				return "exit " + p.ExitCode + "\n" + output;
			}
		}

		[Fact]
		public void ObjectModelWritesCheckedFile()
		{
			App.Markers.Document doc = PdfFactory.CreateDocument();
			Page page = doc.AddPage(new BoundingBox(0, 0, 200, 300));
			page.Contents.Add(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("1 0 0 rg 10 10 50 50 re f")));
			doc.AddPage(new BoundingBox(0, 0, 400, 500));
			string path = Path.GetTempFileName();
			using (FileStream fs = File.Create(path))
				doc.Save(fs, null);
			DocumentSecurity sec = new DocumentSecurity();
			sec.UserPassword = "user"; sec.OwnerPassword = "owner"; sec.Permissions = (uint)PermissionFlags.Print;
			using (FileStream fs = File.Create("/tmp/enc8.pdf"))
				doc.Save(fs, sec);
			string check = Run("qpdf", "--check " + path);
			Assert.True(check.StartsWith("exit 0"), check);
		}
	}
}
