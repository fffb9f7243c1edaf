/*
 * Checks that DocumentSettings round-trips through a config file and that malformed or foreign
 * files are refused. It also checks how the configuration and permissions dialogs and the
 * property-grid converters read and write option values. Each file test writes to its own temp
 * path and deletes it in a finally block.
 */
using System;
using System.IO;
using App.Controls.Operations;
using App.Core;
using Conversion;
using Xunit;

namespace App.Tests
{
	public class SettingsTests
	{
		static string TempConf()
		{
			// A GUID in "N" form, 32 hex digits with no hyphens, gives each call its own file
			// name.
			return Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".conf");
		}

		[Fact]
		public void ConfigFileKeepsEverySectionThroughSaveAndLoad()
		{
			string path = TempConf();
			try
			{
				// Values are set in several sections, including the nested alt output, so the
				// read-back covers more than one section.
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
				// Each section must appear as a name attribute in the saved text.
				foreach (string section in new string[] { "page", "font", "svg", "xhtml", "word", "fo", "image", "pdf-output", "alt-output" })
					Assert.Contains("name=\"" + section + "\"", text);

				DocumentSettings read = DocumentSettings.Create(path);
				// The last argument is the number of decimal places the comparison rounds to.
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

		[Fact]
		public void BrokenOrForeignConfigFileIsRefused()
		{
			string path = TempConf();
			try
			{
				File.WriteAllText(path, "<config><property-group name=\"page\"><property name=\"width\" value=\"1cm\"");
				// A truncated document fails as XML. Well-formed HTML is refused with some other
				// exception, so only ThrowsAny<Exception> is asserted for it.
				Assert.ThrowsAny<System.Xml.XmlException>(() => DocumentSettings.Create(path));
				File.WriteAllText(path, "<html><body>text</body></html>");
				Assert.ThrowsAny<Exception>(() => DocumentSettings.Create(path));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ConfigurationDialogLoadsThroughItsCallerAndNamesTheFile()
		{
			string path = TempConf();
			try
			{
				DocumentSettings settings = DocumentSettings.Create();
				settings.PageHeight = 400;
				settings.Save(path);
				using (ConfigurationDialog dialog = new ConfigurationDialog())
				{
					DocumentSettings loaded = null;
					// LoadConfig gets the settings from the ConfigLoadRequested handler, and the
					// test sees them only through ConfigLoaded.
					dialog.ConfigLoadRequested += delegate(string file) { return DocumentSettings.Create(file); };
					dialog.ConfigLoaded += delegate(DocumentSettings shown) { loaded = shown; };
					dialog.LoadConfig(path);
					// The title carries only the file name, while ConfigPath keeps the full path.
					Assert.Equal("Edit Configuration - " + Path.GetFileName(path), dialog.Text);
					Assert.Equal(path, dialog.ConfigPath);
					Assert.Equal(400, loaded.PageHeight, 2);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void PermissionsDialogGivesBackPasswordsAndRights()
		{
			DocumentInfo info = new DocumentInfo(PermissionFlags.Default | PermissionFlags.PrintLowQuality | PermissionFlags.AssemblePages | PermissionFlags.CopyContent);
			info.UserPassword = "user";
			info.OwnerPassword = "owner";
			using (PermissionsDialog dialog = new PermissionsDialog())
			{
				dialog.Permissions = info;
				DocumentInfo back = dialog.Permissions;
				Assert.Equal("user", back.UserPassword);
				Assert.Equal("owner", back.OwnerPassword);
				// The rights come back with ExtractForAccessibility added, although it was not
				// set.
				Assert.Equal(PermissionFlags.Default | PermissionFlags.PrintLowQuality | PermissionFlags.AssemblePages | PermissionFlags.CopyContent | PermissionFlags.ExtractForAccessibility, back.Permissions);
			}
		}

		[Fact]
		public void SettingsGridShowsSectionsAndReadsOptionsInsideGroups()
		{
			global::Core.Legacy.ConversionOptions options = DocumentSettings.Create().GetDocument();
			options.PdfOptions.MakeSubsets = false;
			System.ComponentModel.PropertyDescriptor pdf = System.ComponentModel.TypeDescriptor.GetProperties(options)["PdfOptions"];
			// In the grid, PdfOptions shows as an empty string and stays editable.
			Assert.Equal("", pdf.Converter.ConvertToString(pdf.GetValue(options)));
			Assert.False(pdf.IsReadOnly);

			System.ComponentModel.PropertyDescriptor fonts = System.ComponentModel.TypeDescriptor.GetProperties(options.PdfOptions)["Fonts"];
			object group = fonts.GetValue(options.PdfOptions);
			System.ComponentModel.PropertyDescriptor subsets = fonts.Converter.GetProperties(null, group, null)["MakeSubsets"];
			Assert.Equal(false, subsets.GetValue(group));
			// Setting MakeSubsets on the Fonts group writes through to options.PdfOptions.
			subsets.SetValue(group, true);
			Assert.True(options.PdfOptions.MakeSubsets);

			System.ComponentModel.PropertyDescriptor media = System.ComponentModel.TypeDescriptor.GetProperties(options.XhtmlOptions)["Media"];
			// Media offers exactly screen and print, in that order, and its converter turns the
			// string back into the value.
			Assert.Equal(new object[] { "screen", "print" }, new System.Collections.ArrayList(media.Converter.GetStandardValues()).ToArray());
			media.SetValue(options.XhtmlOptions, media.Converter.ConvertFromString("print"));
			Assert.Equal("print", options.XhtmlOptions.Media);
		}
	}
}
