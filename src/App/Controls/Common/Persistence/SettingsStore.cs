/*
 * Keeps application settings in a string-keyed Hashtable. Typed properties read the table and fall
 * back to defaults. The whole table is written or read as one SOAP document. Load replaces the
 * table wholesale, so values set before it are lost. Any failure in Load or Save is swallowed
 * after the stream is closed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;

namespace App.Controls.Common.Persistence{
	internal class SettingsStore {
		
		/// <summary>
		/// These key strings index the table; renaming one makes values saved under the old key
		/// unreachable.
		/// </summary>
		protected class Keys2 {
			public const string ConfigPathKey = "path.to.config";
			public const string DisplayGeneratedResultKey = "display.generated.result";
			public const string UserAccessPermissionsKey = "user.access.permissions";
		}

		protected Hashtable values;

		public virtual string ConfigPath {
			get {
				if(this.values.ContainsKey(Keys2.ConfigPathKey)){
					return (string)this.values[Keys2.ConfigPathKey];
				}else {
					// With no stored path, this returns conf\default.conf under the folder of the
					// running executable.
					return Application.StartupPath + @"\conf\default.conf";
				}
			}
			set {
				this.values[Keys2.ConfigPathKey] = value;
			}
		}

		public virtual bool DisplayGeneratedResult {
			get{
				if(this.values.ContainsKey(Keys2.DisplayGeneratedResultKey)) {
					// The unboxing cast throws if a loaded file stored something other than a bool
					// under this key.
					return (bool)this.values[Keys2.DisplayGeneratedResultKey];
				}
				return false;
			}
			set{
				this.values[Keys2.DisplayGeneratedResultKey] = value;
			}
		}


		// Preferences Constructor
		public SettingsStore(){
			this.values = new Hashtable();
		}

		public void Load(string filename) {
			FileStream fs = null;
			
			try{
				fs = File.OpenRead(filename);
				SoapFormatter serializer = new SoapFormatter();
				// The table is assigned only after deserialization and the cast both succeed, so a
				// bad or missing file keeps the current table.
				this.values = (Hashtable)serializer.Deserialize(fs);
				fs.Close();
			}
			catch(Exception){
				if(fs != null){
					fs.Close();
				}
			}
		}	

		public void Save(string filename) {
			FileStream fs = null;

			try {
				// File.Create truncates an existing file, so a serialization failure after this
				// point can leave it empty or partly written.
				fs = File.Create(filename);
				SoapFormatter serializer = new SoapFormatter();
				serializer.Serialize(fs,this.values);
				fs.Close();
			}	
			catch(Exception){
				if(fs != null) {
					fs.Close();
				}
			}
		}

	}
}
