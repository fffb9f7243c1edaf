/*
 * Entry point: runs startup steps, then the main form's message loop, showing any exception thrown
 * along the way in an error dialog.
 */
namespace App.RecentFiles {
	using System;

	class Program
	{
			[STAThread]
			static void Main(string[] args) {
				try {
					App.Markers.IO.FileGuard.LockOutput();
					CommandLine.Parse(args);
					Conversion.Html.Bootstrap.Initialize();
					App.Contracts.Bootstrap.Initialize();
          System.Windows.Forms.Application.Run(new MainForm());
				}
				catch (System.Exception e) {
					new App.Controls.Common.Registration.ErrorDialog(e).ShowDialog();
				}
			}
	}
}
