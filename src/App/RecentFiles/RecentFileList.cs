/*
 * Keeps the application's saved settings and the current input and stylesheet paths, and passes
 * transform and format requests on to a DocumentOperations object. The constructor reads the
 * settings from a SOAP file beside the executable and falls back to fresh settings on any failure.
 * It then copies the saved output format and permissions into the operations object and registers
 * the document handlers with DocumentPipeline. Transform and Format first change the working
 * directory and move the current paths to the front of the history lists, then delegate. Save
 * writes the settings back to the same file.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.Runtime.Serialization.Formatters.Soap;

using App.Controls.Operations;
using App.Core;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.PostScript;
using App.Drawing.Document.Xps;
using Drawing.Document.Pdf;

namespace App.RecentFiles
{
	internal class RecentFileList
	{
		/// <summary>
		/// Full path of the settings file, set once in the constructor and reused by Save so both
		/// read and write the same file.
		/// </summary>
		private string path;
		private Settings data;

		private string inputFile;
		private string xslFile;

		private DocumentOperations operations;

		public  string InputPath
		{
			get
			{
				return  inputFile;
			}

			set
			{
				// An empty string is stored as null, so the null checks in IsReady, SetDirectory
				// and MenuInit treat it as no file chosen.
				inputFile = value.Length == 0 ? null : value;
			}
		}

		public string OutputPath
		{
			get
			{
				return  xslFile;
			}

			set
			{
				xslFile = value.Length == 0 ? null : value;
			}
		}

		public string Title
		{
			get
			{
				return  operations.OutputFormat;
			}

			set
			{
				// One assignment updates both the operations object and the saved settings,
				// keeping them in step; an empty or null value is stored as null in both.
				data.ConfigFile = operations.OutputFormat =  value == null || value.Length == 0 ? null : value;
			}
		}

		public  bool  IsPaired
		{
			get
			{
				return  data.Modified;
			}

			set
			{
				data.Modified = value;
			}
		}

		public DocumentInfo Access
		{
			get
			{
				return  operations.Options;
			}

			set
			{
				operations.Options = value;
				// The permissions are saved separately so the constructor can rebuild a
				// DocumentInfo from data.Mode on the next start.
				data.Mode = value.Permissions;
			}
		}

		public  bool  IsReady
		{
			get
			{
				// When paired, both paths are required; otherwise only the input path is. For
				// example, IsPaired true with an input but no stylesheet gives false.
				return  IsPaired ? inputFile != null  &&  xslFile != null : inputFile != null;
			}
		}

		public  bool  HasBothPaths
		{
			get
			{
				return  inputFile != null  &&  xslFile != null;
			}
		}

		public  bool  IsComplete
		{
			get
			{
				return  IsPaired ? inputFile != null  &&  xslFile != null : inputFile != null;
			}
		}

		public  string  Type
		{
			get
			{
				return  data.Profile;
			}

			set
			{
				data.Profile = value;
			}
		}

		public  Settings  RecentData
		{
			get
			{
				return  data;
			}
		}

		/// <summary>
		/// Loads the recent files list and registers the document handlers.
		/// </summary>
		public RecentFileList(DocumentOperations operations)
		{
			this.operations = operations;

			path = Path.Combine(Application.StartupPath, "recent.xml");

			FileStream file = null;

			try
			{
				file = File.OpenRead(path);
				SoapFormatter formatter = new SoapFormatter();

				data = (Settings) formatter.Deserialize(file);

				file.Close();
			}

			catch
			{
				// Any failure, including a missing file on first run, leaves default settings; the
				// stream is closed only if it was opened.
				if (file != null) file.Close();
				data = new Settings();
			}

			operations.OutputFormat = data.ConfigFile;
			operations.Options = new DocumentInfo(data.Mode);

			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.Register(new PostScriptFormat());
			DocumentPipeline.Register(new RenderStage());
			DocumentPipeline.Register(new global::Core.Drawing.Document.Alt.AltDocumentFactory());
			// Runs once all four handlers are registered.
			DocumentPipeline.ReloadFilters();
		}

		/// <summary>
		/// Saves the last used files
		/// </summary>
		public  void  Save()
		{
			FileStream file = null;

			try
			{
				file = File.Create(path);

				SoapFormatter formatter = new SoapFormatter();
				
				formatter.Serialize(file, data);

				file.Close();
			}

			catch
			{
				// A failed save leaves the in-memory settings as they are and only closes the
				// stream if it was created.
				if (file != null) file.Close();
			}
		}

		/// <summary>
		/// Transforms the given source using the specified transformation.
		/// </summary>
		/// <param name="source">Source to be transformed.</param>
		/// <returns>A <see cref="DocumentOperations.OperationStatus"/> containing information about the task completed.</returns>
		public  DocumentOperations.OperationStatus  Transform(string source)
		{
			SetDirectory();
			MenuInit();

			// The stylesheet is passed only when paired, so an unpaired transform gets null even
			// if a stylesheet path is set.
			return  operations.Transform(this.Type, this.inputFile, IsPaired ? this.xslFile : null, source);
		}

		/// <summary>
		/// Formats the given source using the specified format.
		/// </summary>
		/// <param name="source">Source to be formatted.</param>
		public  DocumentOperations.OperationStatus  Format(string source, string outputFile, bool errorsMustExist)
		{
			SetDirectory();
			MenuInit();

			return  operations.Format(inputFile, IsPaired ? xslFile : null, source, Type, outputFile, errorsMustExist);
		}

		/// <summary>
		/// Sets the directory to that currently in.
		/// </summary>
		private  void  SetDirectory()
		{
			// The stylesheet's folder takes priority over the input's; the working directory stays
			// unchanged if neither folder exists.
			if (xslFile != null  &&  System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(xslFile)))
			{
				System.Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(xslFile);
			}

			else if (inputFile != null  &&  System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(inputFile)))
			{
				System.Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(inputFile);
			}
		}

		/// <summary>
		/// Adds the loaded files to the recent file lists.
		/// </summary>
		private void MenuInit()
		{
			// Set up XSLT document list
			if (xslFile != null)
			{
				if (data.StylesheetHistory.Contains(xslFile))
				{
					data.StylesheetHistory.Remove(xslFile);
				}

				// Removing and then inserting at index 0 moves an existing entry to the front
				// without duplicating it; with history [a, b, c] and xslFile b, it becomes [b, a,
				// c].
				data.StylesheetHistory.Insert(0, xslFile);

				// Trims from the end, so the oldest entries go first; with HistoryLimit 2, [b, a,
				// c] becomes [b, a].
				while (data.StylesheetHistory.Count > data.HistoryLimit)
				{
					data.StylesheetHistory.RemoveAt(data.StylesheetHistory.Count - 1);
				}
			}

			if (inputFile != null)
			{
				if (data.DocumentHistory.Contains(inputFile))
				{
					data.DocumentHistory.Remove(inputFile);
				}

				// Same most-recent-first rule as the stylesheet history, with the same limit.
				data.DocumentHistory.Insert(0, inputFile);

				while (data.DocumentHistory.Count > data.HistoryLimit)
				{
					data.DocumentHistory.RemoveAt(data.DocumentHistory.Count - 1);
				}
			}
		}
	}
}
