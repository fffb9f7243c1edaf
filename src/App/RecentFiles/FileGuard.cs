namespace App.Markers.IO {
	using System;
	using System.IO;
	using System.Windows.Forms;

	/// <summary>
	/// Keeps a second copy of the program from writing the same output files (recent.xml) while
	/// this one runs: a lock file beside them stays locked until the process ends.
	/// </summary>
	internal class FileGuard {
		private static FileStream m_Lock;

		public static void LockOutput() {
			if(m_Lock != null) {
				return;
			}
			FileStream stream = new FileStream(Path.Combine(Application.StartupPath, "recent.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			try {
				stream.Lock(0, 1);
			}
			catch(IOException e) {
				stream.Close();
				throw new InvalidOperationException("Another copy of the program is already running.", e);
			}
			m_Lock = stream;
		}
	}
}
