/*
 * Covers four behaviours: the registration dialog refusing a serial, SharpZipLib checking and
 * extracting archives through the program's own delegate types, preferences edited in the
 * configuration dialog and written to disk, and a broken preferences file. The form tests run
 * their work on a separate STA thread through RunOnUiThread, which hands any failure back to the
 * test thread. They reach private controls by reflection through Field. Each test uses its own
 * temporary path and deletes it in a finally block.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using App.Controls.Common.Registration;
using App.Controls.Configuration;
using App.Core;
using App.Designers.Layout;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace App.Tests
{
	public class LeftoversTests
	{
		/// <summary>
		/// Windows Forms dialogs need a single-threaded apartment, so the body runs on a new
		/// thread. An exception is caught there and rethrown on the test thread, wrapped, so xUnit
		/// reports it. If the body never returns within 60 seconds, Join gives false and the
		/// assertion fails.
		/// </summary>
		static void RunOnUiThread(ThreadStart body)
		{
			Exception error = null;
			Thread thread = new Thread(() => {
				try { body(); }
				catch (Exception e) { error = e; }
			});
			// The apartment state must be set before Start.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(60000), "the form did not close");
			if (error != null)
				throw new Exception("UI thread failed", error);
		}

		/// <summary>
		/// Reads an instance field of any visibility. If no field has that name, GetField gives
		/// null and the call throws, which fails the test.
		/// </summary>
		static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		/// <summary>The text of a message box: Mono's box paints it itself and keeps it in a field.</summary>
		static string MessageText(Form box)
		{
			// When no such field exists, the box's own Text is used instead.
			FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return text != null ? (string)text.GetValue(box) : box.Text;
		}

		[Fact]
		public void RegisterRefusesTheSerialAndTheRunStaysEvaluation()
		{
			// Kept so the test can check that a refused serial leaves the key unchanged.
			string keyBefore = Security.CurrentKey;
			string reported = null, typed = null;
			// Each flag starts at the opposite of the asserted value, so the assertions fail
			// unless the idle handler really ran.
			bool enabledWhileShort = true, enabledWhenComplete = false;
			RunOnUiThread(() => {
				RegistrationForm form = new RegistrationForm(typeof(Security).Assembly);
				bool clicked = false;
				// Runs each time the ShowDialog message loop goes idle. The first pass fills the
				// boxes and clicks Register. A later pass records the text of the first other open
				// form (the message box) and closes it. The pass after that closes the
				// registration form, which ends ShowDialog.
				EventHandler idle = (s, e) => {
					// OpenForms is copied because closing a form changes the collection during the
					// loop.
					foreach (Form open in new ArrayList(Application.OpenForms)) {
						if (open != form && reported == null) {
							reported = MessageText(open);
							open.Close();
						}
					}
					// The clicked flag keeps the boxes from being filled and clicked again on
					// later idle passes.
					if (!clicked && form.Visible) {
						clicked = true;
						Button register = (Button)Field(form, "m_RegisterButton");
						TextBox[] boxes = (TextBox[])Field(form, "m_TextBoxes");
						boxes[0].Text = "abcdefg";
						boxes[1].Text = "HIJKLMN";
						boxes[2].Text = "OPQRSTU";
						// With only three characters in the last box, Register is expected to be
						// disabled.
						boxes[3].Text = "VWX";
						enabledWhileShort = register.Enabled;
						boxes[3].Text = "VWXYZ12";
						enabledWhenComplete = register.Enabled;
						// Lowercase letters were typed, but upper case is asserted below, so the
						// box converts what it receives.
						typed = boxes[0].Text;
						register.PerformClick();
					}
					else if (reported != null && form.Visible)
						form.Close();
				};
				Application.Idle += idle;
				form.ShowDialog();
				Application.Idle -= idle;
				form.Dispose();
			});
			// Register is expected to be disabled with three characters and enabled once all four
			// boxes hold seven.
			Assert.False(enabledWhileShort);
			Assert.True(enabledWhenComplete);
			Assert.Equal("ABCDEFG", typed);
			Assert.NotNull(reported);
			Assert.Contains("not accepted", reported);
			// After the refusal the run stays in evaluation mode, the current key is unchanged and
			// nothing is stored.
			Assert.True(LicenseState.IsEvaluation());
			Assert.Equal(keyBefore, Security.CurrentKey);
			Assert.Null(LicenseStore.Key);
		}

		/// <summary>
		/// Arguments alternate between entry name and ASCII text, so an odd count throws at i + 1.
		/// The stream is read after the using block because the archive is completed when the
		/// ZipOutputStream is disposed; MemoryStream.ToArray still works on a closed stream.
		/// </summary>
		static byte[] Zip(params string[] namesAndTexts)
		{
			MemoryStream data = new MemoryStream();
			using (ZipOutputStream zip = new ZipOutputStream(data)) {
				for (int i = 0; i < namesAndTexts.Length; i += 2) {
					zip.PutNextEntry(new ZipEntry(namesAndTexts[i]));
					byte[] text = Encoding.ASCII.GetBytes(namesAndTexts[i + 1]);
					zip.Write(text, 0, text.Length);
				}
			}
			return data.ToArray();
		}

		[Fact]
		public void ArchiveShellsListAndReadAZipMadeWithSharpZipLib()
		{
			byte[] data = Zip("a.txt", "first entry", "dir/b.txt", "second entry");
			ArrayList tested = new ArrayList();
			// The program's CheckResultHandler is wrapped in SharpZipLib's ZipTestResultHandler,
			// so both delegates must share one signature. Only completed entries are recorded.
			App.Archive.CheckResultHandler check = (status, message) => {
				if (status.Operation == TestOperation.EntryComplete)
					tested.Add(status.Entry.Name);
			};
			using (ZipFile zip = new ZipFile(new MemoryStream(data))) {
				// The first argument makes the check read the entry data as well as the headers.
				Assert.True(zip.TestArchive(true, TestStrategy.FindAllErrors, new ZipTestResultHandler(check)));
				Assert.Equal(new object[] { "a.txt", "dir/b.txt" }, tested.ToArray());
			}

			string folder = Path.Combine(Path.GetTempPath(), "archive-" + Guid.NewGuid().ToString("N"));
			ArrayList read = new ArrayList();
			// Only file names are kept, so the entry "dir/b.txt" is recorded as "b.txt".
			App.Notifications.ItemEventHandler item = (sender, e) => read.Add(Path.GetFileName(e.Name));
			FastZipEvents events = new FastZipEvents();
			events.ProcessFile = new ProcessFileHandler(item);
			try {
				// Overwrites always, has no confirm delegate or filters, does not restore dates,
				// and closes the input stream.
				new FastZip(events).ExtractZip(new MemoryStream(data), folder, FastZip.Overwrite.Always, null, null, null, false, true);
				Assert.Equal(new object[] { "a.txt", "b.txt" }, read.ToArray());
				// The nested directory of the entry name is created under the target folder.
				Assert.Equal("second entry", File.ReadAllText(Path.Combine(folder, "dir/b.txt")));
			}
			finally {
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void DamagedZipEntryIsReportedToTheCheckHandler()
		{
			byte[] data = Zip("a.txt", "first entry of some length");
			// Inside the stored data of the entry, after its 30-byte local header and name
			data[40] ^= 0xFF;
			ArrayList messages = new ArrayList();
			App.Archive.CheckResultHandler check = (status, message) => {
				// Only non-null messages count as reported damage.
				if (message != null)
					messages.Add(message);
			};
			using (ZipFile zip = new ZipFile(new MemoryStream(data)))
				Assert.False(zip.TestArchive(true, TestStrategy.FindAllErrors, new ZipTestResultHandler(check)));
			Assert.NotEmpty(messages);
		}

		[Fact]
		public void PreferencesAppliedInTheDialogAreSavedAndReadBackByANewHolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "preferences-" + Guid.NewGuid().ToString("N") + ".xml");
			try {
				RunOnUiThread(() => {
					// A View menu with a checked Log item, so that the store's schema records it.
					// The read-back at the end checks for it.
					MenuBar menuBar = new MenuBar();
					CommandHost view = new CommandHost("&View");
					CommandHost log = new CommandHost("&Log");
					log.Checked = true;
					view.Items.Add(log);
					menuBar.Items.Add(view);
					// The file does not exist yet when it is loaded here.
					SettingsStore store = SettingsStore.LoadFromFile(path, menuBar);
					ApplicationPreferences target = new ApplicationPreferences(store);
					using (App.Controls.Configuration.ConfigurationDialog dialog = new App.Controls.Configuration.ConfigurationDialog(target)) {
						// Apply writes the whole store to the temporary path.
						dialog.ApplyConfiguration += (s, e) => SettingsStore.WriteToFile(path, store);
						// The grid's object, edited as the user does it: by display name, through the converters
						object edited = ((PropertyGrid)Field(Field(dialog, "m_ConfigurationEditor"), "m_ConfigGrid")).SelectedObject;
						PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(edited);
						Assert.Equal("Configuration File", properties[0].DisplayName);
						Assert.Equal("Show Status Bar", properties[1].DisplayName);
						// The status bar property is shown through its converter as Yes or No
						// rather than as a bool.
						Assert.Equal("Yes", properties[1].Converter.ConvertTo(properties[1].GetValue(edited), typeof(string)));
						properties[0].SetValue(edited, "/tmp/other.conf");
						properties[1].SetValue(edited, properties[1].Converter.ConvertFrom("No"));
						// Setting values on the grid's object does not change the target before
						// Apply.
						Assert.True(target.ShowStatusBar);
						// Calls the Apply button's private click handler directly, without showing
						// the dialog.
						dialog.GetType().GetMethod("m_ApplyButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty });
					}
					Assert.Equal("/tmp/other.conf", target.ConfigFile);
				});
				// A fresh holder, loaded with no menu bar, must find all three values in the file.
				ApplicationPreferences read = new ApplicationPreferences(SettingsStore.LoadFromFile(path, null));
				Assert.Equal("/tmp/other.conf", read.ConfigFile);
				Assert.False(read.ShowStatusBar);
				Assert.Equal(new object[] { "&Log" }, ((ArrayList)read.Schema.SelectedChildren["&View"]).ToArray());
			}
			finally {
				File.Delete(path);
			}
		}

		[Fact]
		public void BrokenPreferencesFileGivesTheDefaults()
		{
			string path = Path.Combine(Path.GetTempPath(), "preferences-" + Guid.NewGuid().ToString("N") + ".xml");
			try {
				// A truncated envelope that cannot be parsed as a settings file.
				File.WriteAllText(path, "<SOAP-ENV:Envelope");
				ApplicationPreferences read = new ApplicationPreferences(SettingsStore.LoadFromFile(path, new MenuBar()));
				// With an unreadable file, each value falls back: the status bar is shown, the
				// path ends in conf/default.conf, and the settings dictionary is empty.
				Assert.True(read.ShowStatusBar);
				Assert.EndsWith(Path.Combine("conf", "default.conf"), read.ConfigFile);
				Assert.Empty(read.ApplicationSettings.DictKeys);
			}
			finally {
				File.Delete(path);
			}
		}
	}
}
