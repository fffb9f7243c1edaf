using System;
using System.IO;
using Conversion;
using Xunit;

namespace App.Tests
{
	public class SettingsTests
	{
		static string TempConf()
		{
			return Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".conf");
		}

		[Fact]
		public void ConfigFileKeepsEverySectionThroughSaveAndLoad()
		{
			string path = TempConf();
			try
			{
				DocumentSettings settings = DocumentSettings.Create();
				settings.PageWidth = 500;
				settings.PageMarginLeft = 12;
				settings.FontSize = 14;
				settings.EmbedFonts = false;
				settings.Bookmarks = false;
				settings.Rotate = true;
				settings.GetDocument().Alt.EmbedImages = true;
				settings.Save(path);

				string text = File.ReadAllText(path);
				foreach (string section in new string[] { "page", "font", "svg", "xhtml", "word", "fo", "image", "pdf-output", "alt-output" })
					Assert.Contains("name=\"" + section + "\"", text);

				DocumentSettings read = DocumentSettings.Create(path);
				Assert.Equal(500, read.PageWidth, 2);
				Assert.Equal(12, read.PageMarginLeft, 2);
				Assert.Equal(14, read.FontSize, 6);
				Assert.False(read.EmbedFonts);
				Assert.False(read.Bookmarks);
				Assert.True(read.Rotate);
				Assert.True(read.GetDocument().Alt.EmbedImages);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
