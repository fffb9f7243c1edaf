using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Controls.Common.Registration;
using Xunit;

// Mono's Windows Forms keeps one driver for all threads: the tests that open forms run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
	public class StartTests
	{
		/// <summary>Runs Program.Main on a UI thread and closes the first error dialog it shows, returning its text.</summary>
		internal static string RunMain(params string[] args)
		{
			string shown = null;
			Thread thread = new Thread(() => {
				Application.Idle += (s, e) => {
					foreach (Form form in Application.OpenForms) {
						if (form is ErrorDialog && shown == null) {
							foreach (Control control in form.Controls) {
								if (control is TextBox)
									shown = control.Text;
							}
							form.Close();
						}
					}
				};
				typeof(App.RecentFiles.CommandLine).Assembly.GetType("App.RecentFiles.Program")
					.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(60000), "Main did not return");
			return shown;
		}

		[Fact]
		public void EmptyArgumentShowsTheParseErrorInTheErrorDialog()
		{
			string shown = RunMain("");
			Assert.NotNull(shown);
			Assert.Contains("CommandLine.Parse", shown);
		}
	}
}
