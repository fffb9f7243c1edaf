/*
 * Holds user preferences and the recent document and stylesheet history lists in a serializable
 * object, each value kept in a private field with a default and exposed through a property.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace App.RecentFiles {
	[Serializable()]
	internal class Settings {
      
		/// <summary>
		/// Both history lists are returned by reference, so callers change them in place.
		/// </summary>
		private System.Collections.ArrayList m_Docs = new System.Collections.ArrayList();
		private System.Collections.ArrayList m_Xsltrans = new System.Collections.ArrayList();
    /// <summary>
    /// conf/default.conf beside the program.
    /// </summary>
    private string m_ConfigFilePath = System.IO.Path.Combine(Application.StartupPath, System.IO.Path.Combine("conf", "default.conf"));
		/// <summary>
		/// HistoryLimit reports this constant, 8; nothing in this class trims the lists to it.
		/// </summary>
		private const int m_MaxDocs = 8;
		/// <summary>
		/// Backs AutoLoad and defaults to true; the fields below back Modified (false), Verbose
		/// (false), Profile (empty), Mode (Disabled) and RetryCount (0).
		/// </summary>
		private bool m_IsOpenExternalLinks = true;
		private bool m_IsLoadStylesheet = false;
		private bool m_IsPromptForReload;
		private string m_StylesheetPath = String.Empty;
		private App.Core.PermissionFlags m_eAssistXslError = App.Core.PermissionFlags.Disabled;
		private int m_iAssistXslTimeout = 0;

		public System.Collections.ArrayList DocumentHistory { 
			get {
				return m_Docs;
			}
		}
		
		public System.Collections.ArrayList StylesheetHistory { 
			get {
				return m_Xsltrans;
			}
		}
		
		/// <summary>
		/// Settable so the config file location can differ from the default beside the program.
		/// </summary>
		public string ConfigFile
		{
			get
			{
				return m_ConfigFilePath;
			}
			set
			{
				m_ConfigFilePath = value;
			}
		}

		public int HistoryLimit
		{
			get
			{
				return m_MaxDocs;
			}
		}

		public bool AutoLoad { 
			get {
				return m_IsOpenExternalLinks;
			}
			set {
				m_IsOpenExternalLinks = value;
			}
		}

		public bool Modified { 
			get {
				return m_IsLoadStylesheet;
			}
			set {
				m_IsLoadStylesheet = value;
			}
		}
		
		public string Profile { 
			get {
				return m_StylesheetPath;
			}
			set {
				m_StylesheetPath = value;
			}
		}
		
		public App.Core.PermissionFlags Mode { 
			get {
				return m_eAssistXslError;
			}
			set {
				m_eAssistXslError = value;
			}
		}

		public bool Verbose { 
			get {
				return m_IsPromptForReload;
			}
			set {
				m_IsPromptForReload = value;
			}
		}

		public int RetryCount {
			get {
				return m_iAssistXslTimeout;
			}
			set {
				m_iAssistXslTimeout = value;
			}
		}

	}
}
