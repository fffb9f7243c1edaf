/*
 * XmlSource describes where an XML document comes from: a local file, a URL downloaded in full, a
 * base64 data: URI, an inline fragment of a parent document, or a stream the caller supplies.
 * Parse chooses the kind from a reference string, and Create builds a document source that may
 * carry a second source as its InnerSource. Content is loaded lazily through GetStream, which
 * calls Load only while no stream is held. When an inner source yields a reader, OpenStream hands
 * both readers to Engine.Xml.Xsl.Transform and keeps the result as the stored stream.
 * ReadRootElement records the first element's name and namespace declarations in the shared parser
 * context, and Reset clears them. Dispose closes only the stream and inner source that the source
 * owns.
 */
using System;
using Publishing;

namespace App.Core
{
	internal class SourceLoadException : Exception
	{
		public SourceLoadException(string message, Exception inner) : base(message,inner)
		{
		}
	}
	/// <summary>
	/// Subclasses set sourceUri, parserContext, contentType and sometimes stream in their
	/// constructors; Load fills stream later for the kinds that fetch content.
	/// </summary>
	internal abstract class XmlSource : IDisposable
	{
		/// <summary>
		/// Resolves a path against the nearest ancestor that has a Uri and reads the result as a
		/// local file when the URI uses the file scheme.
		/// </summary>
		public class FileConfigSource : XmlSource
		{
			/// <summary>
			/// Shared by every instance and keyed by extension including the dot, such as ".xml";
			/// access is serialised by locking the table itself.
			/// </summary>
			private static System.Collections.Hashtable contentTypes = new System.Collections.Hashtable();

			private readonly string filePath;

			public override string FilePath { get { return filePath; } }

			public FileConfigSource(string path, XmlSource parent) : base(parent)
			{
				if (parent!=null)
				{
					Uri baseUri = null;
					// The loop has no body; the assignment inside the condition leaves baseUri
					// holding the first non-null ancestor Uri, or null when no ancestor has one.
					for (XmlSource node = parent; node != null && (baseUri = node.Uri) == null; node = node.ParentSource);
					if (baseUri==null) baseUri = new System.Uri(System.IO.Directory.GetCurrentDirectory()+'/');
					sourceUri = new System.Uri(baseUri,path,true);
				}
				else
					sourceUri = new System.Uri(path,true);
				if (sourceUri.IsFile)
				{
					filePath = sourceUri.LocalPath;
					try
					{
						// Looks for a non-public static UnescapePath on Uri and falls back to the
						// public UnescapeDataString; any exception is swallowed, leaving filePath
						// as the LocalPath.
						System.Reflection.MethodInfo unescape = typeof(Uri).GetMethod("UnescapePath", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

						if (unescape == null)
						{
							unescape = typeof(System.Uri).GetMethod("UnescapeDataString", System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.Public);
							filePath = (string)unescape.Invoke(null, new object[]{filePath});
						}
						else
							filePath = (string)unescape.Invoke(null, new object[]{filePath, true});
					}
					catch (Exception)
					{
					}
				}
                string extension = System.IO.Path.GetExtension(filePath);
                if (extension.Length > 0)
                {
                    lock (contentTypes)
                    {
                        contentType = contentTypes[extension] as string;
                        if (contentType == null)
                        {
                            if (Microsoft.Win32.Registry.ClassesRoot != null)
                            {
                                // The registry key under HKEY_CLASSES_ROOT named after the
                                // extension may hold a "Content Type" value, which becomes
                                // MimeType.
                                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(extension);
                                if (key != null)
                                {
                                    object value = key.GetValue("Content Type");
                                    if (value != null)
                                        contentType = value.ToString();
                                }
                            }
                            // The lookup result is stored even when it is null.
                            contentTypes[extension] = contentType;
                        }
                    }
                }
                // Each file gets its own name table and namespace manager; BaseURI lets relative
                // references inside the file resolve against the file's own location.
                System.Xml.XmlNameTable nameTable = new System.Xml.NameTable();
				parserContext = new System.Xml.XmlParserContext(nameTable,new System.Xml.XmlNamespaceManager(nameTable),String.Empty,System.Xml.XmlSpace.Default);
				parserContext.BaseURI = sourceUri.AbsoluteUri;
			}

			/// <summary>
			/// A missing or unopenable file only adds a warning and leaves stream null, so
			/// GetStream returns null and a later call tries again. Exceptions of type Error
			/// propagate; any other exception becomes a warning.
			/// </summary>
			public override void Load(Recorder recorder)
			{
				if (stream==null)
				{
					try
					{
						if (System.IO.File.Exists(filePath))
						{
							// FileShare.Read lets other readers open the file at the same time;
							// ownsStream makes Dispose close it.
							stream = new System.IO.FileStream(filePath,System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.Read);
							ownsStream = true;
						}
						else
							if (recorder!=null)
								recorder.Warnings.Add(new Warning(
									String.Format("File {0} not found.",System.IO.Path.GetFileName(filePath)),
									"Common"
									));
					}
					catch(Error er)
					{
						throw (er);
					}
					catch(Exception ex)
					{
						if (recorder!=null)
							recorder.Warnings.Add(new Warning(
								String.Format("Can not open file {0} : {1}",System.IO.Path.GetFileName(filePath),ex.Message),
								"Common"
								));
					}
				}
			}

			protected override void AppendText(System.Text.StringBuilder builder)
			{
				builder.Append(filePath);
			}
		}

		/// <summary>
		/// Downloads a non-file URI in full into a MemoryStream through WebRequest.
		/// </summary>
		public class PlainDocumentSource : XmlSource
		{
			/// <summary>
			/// Makes Load run only once, even after a failure, so a failed download is never
			/// retried and GetStream keeps returning null.
			/// </summary>
			private bool loaded = false;

			public PlainDocumentSource(string sourceUri, XmlSource parent) : base(parent)
			{
				Uri baseUri = null;
				// Same ancestor walk as FileConfigSource; without a base, sourceUri must already
				// be absolute.
				for (XmlSource node = parent; node != null && (baseUri=node.Uri) == null; node = node.ParentSource);
				if (baseUri != null)
                    this.sourceUri = new System.Uri(baseUri, sourceUri, true);
				else
                    this.sourceUri = new System.Uri(sourceUri);
                System.Xml.XmlNameTable nameTable = new System.Xml.NameTable();
				this.parserContext = new System.Xml.XmlParserContext(nameTable, new System.Xml.XmlNamespaceManager(nameTable), String.Empty, System.Xml.XmlSpace.Default);
				parserContext.BaseURI = this.sourceUri.AbsoluteUri;
			}

			public override void Load(Recorder recorder)
			{
				if (!this.loaded)
				{
                    // Remembered so the catch block can tell whether BeginProgress ran before the
                    // failure.
                    ReportNode current = recorder==null?null:recorder.Current;
					try
					{
                        System.Net.WebRequest request = System.Net.WebRequest.Create(sourceUri);
                        System.Net.WebResponse response = request.GetResponse();
						// A content type sent by the server replaces any earlier value.
						string responseType = response.ContentType;
						if (responseType!=null && responseType.Length>0)
							contentType = responseType;
						// Progress is reported only when the length is known and positive and a
						// recorder is given.
						if (response.ContentLength>0 && recorder!=null)
						{
							recorder.BeginProgress(String.Format("Downloading {0}",sourceUri.AbsoluteUri),0);
							System.IO.Stream responseStream = response.GetResponseStream();
							stream = new System.IO.MemoryStream((int)response.ContentLength);
							byte[] buffer = new byte[128];
							int read;
							// Each 128-byte read advances progress by its share of the total: a
							// 1280-byte body gives 0.1 per read, and ten reads add up to 1.0.
							double step = 128.0/response.ContentLength;
							while ((read = responseStream.Read(buffer,0,buffer.Length))!=0)
							{
								stream.Write(buffer,0,read);
								recorder.StepProgress(step);
							}
							responseStream.Close();
							recorder.EndProgress();
						}
						else
						{
							System.IO.Stream responseStream = response.GetResponseStream();
							// ContentLength is -1 when the server does not send it, so Max gives a
							// capacity of at least 1 and the MemoryStream grows as data arrives.
							stream = new System.IO.MemoryStream((int)System.Math.Max(1,response.ContentLength));
							byte[] buffer = new byte[1024];
							int read;
							while ((read = responseStream.Read(buffer,0,buffer.Length))!=0)
								stream.Write(buffer,0,read);
							responseStream.Close();
						}
						// The stream is left positioned at its end; GetStream rewinds it before
						// anyone reads it.
						response.Close();
					}
					catch(Exception ex)
					{
						if (recorder!=null)
						{
							// A change in recorder.Current since entry is taken to mean
							// BeginProgress ran, so EndProgress closes that progress before the
							// warning is added.
							if (recorder.Current!=current)
								recorder.EndProgress();
							recorder.Warnings.Add(new Warning(String.Format("Can not load {0} : {1}",sourceUri.AbsoluteUri,ex.Message),"Common"));
						}
						// Drops any partly downloaded content and any content type from the failed
						// response.
						contentType = null;
						stream = null;
					}
					this.loaded = true;
					ownsStream = true;
				}
			}

			protected override void AppendText(System.Text.StringBuilder builder)
			{
				builder.Append(sourceUri.AbsoluteUri);
			}
		}

		/// <summary>
		/// Decodes a "data:&lt;type&gt;;base64,&lt;payload&gt;" reference in the constructor; Load
		/// has nothing left to do.
		/// </summary>
		public class DataUriSource : XmlSource
		{
			private readonly int line;
			private readonly int column;

			public DataUriSource(string data, int line, int column, XmlSource parent) : base(parent)
			{
				try
				{
					if (data.StartsWith("data:"))
					{
						// For "data:text/xml;base64,..." index is 14, and end steps back over the
						// ';' to 13, so contentType is "text/xml"; Remove(0, index+7) also drops
						// "base64," and leaves only the payload. Without "base64" no stream is
						// created.
						int index = data.IndexOf("base64");
						if (index>0)
						{
							int end = index;
							if (data[index-1]==';')
								end--;
							contentType = data.Substring(5,end-5);
							stream = new System.IO.MemoryStream(System.Convert.FromBase64String(data.Remove(0,index+7)));
							ownsStream = true;
						}
					}
				}
				catch
				{
					throw;
				}
				System.Xml.XmlNameTable nameTable = new System.Xml.NameTable();
				parserContext = new System.Xml.XmlParserContext(nameTable,new System.Xml.XmlNamespaceManager(nameTable),String.Empty,System.Xml.XmlSpace.Default);
				// The base URI is inherited from the parent chain so relative references in the
				// payload resolve as they would in the parent.
				if (parent!=null && parent.BaseUri!=null)
					parserContext.BaseURI = parent.BaseUri.AbsoluteUri;
				this.line = line;
				this.column = column;
			}

			/// <summary>
			/// Makes readers parse the payload as element content rather than as a whole document.
			/// </summary>
			public override System.Xml.XmlNodeType NodeType
			{
				get { return System.Xml.XmlNodeType.Element; }
			}

			public override void Load(Recorder recorder)
			{
			}

			protected override void AppendText(System.Text.StringBuilder builder)
			{
				// With a parent, the text is the parent's text followed by the position, for
				// example "C:\a.xml [12 5]".
				if (parent!=null)
				{
					parent.AppendText(builder);
					builder.Append(' ');
					builder.Append('[');
					builder.Append(line);
					builder.Append(' ');
					builder.Append(column);
					builder.Append(']');
				}
				else
					if (stream!=null)
				{
					builder.Append("base64 : ");
					builder.Append(System.Convert.ToBase64String(((System.IO.MemoryStream)stream).GetBuffer(),0,(int)stream.Length));
				}
			}
		}

		/// <summary>
		/// Parses an XML fragment taken from the parent's document. It shares the parent's parser
		/// context, so namespaces that ReadRootElement found in the parent are in scope. The parent
		/// must not be null.
		/// </summary>
		public class XmlNode : XmlSource
		{
			private readonly int line;
			private readonly int column;

			public XmlNode(string xml, int line, int column, XmlSource parent) : base(parent)
			{
				parserContext = parent.ParserContext;
				int start = 0;
				while (start<xml.Length && System.Char.IsWhiteSpace(xml[start]))
					start++;
				// Otherwise the fragment stands after as many line ends and spaces as came before
				// it in the document (column being that of its name), so the places its reader
				// gives in messages are the document's.
				if (string.CompareOrdinal(xml, start, "<?xml", 0, 5) != 0)
				{
					xml = new string('\n', System.Math.Max(0, line-1)) + new string(' ', System.Math.Max(0, column-2)) + xml.Substring(start);
					start = 0;
				}
				// start is 0 after padding; otherwise it skips the leading whitespace, so "<?xml"
				// is the first text.
				if (parserContext.Encoding==null)
					stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml.Remove(0,start)));
				else
					stream = new System.IO.MemoryStream(parserContext.Encoding.GetBytes(xml.Remove(0,start)));
				ownsStream = true;
				this.line = line;
				this.column = column;
				// The fragment takes its content type from the parent.
				contentType = parent.MimeType;
			}

			public override void Load(Recorder recorder)
			{
			}

			protected override void AppendText(System.Text.StringBuilder builder)
			{
				if (parent!=null)
				{
					parent.AppendText(builder);
					builder.Append(' ');
					builder.Append('[');
					builder.Append(line);
					builder.Append(' ');
					builder.Append(column);
					builder.Append(']');
				}
				else
				{
					builder.Append("xml-node : ");
					builder.Append(stream.ToString());
				}
			}
		}

		/// <summary>
		/// Wraps a stream the caller supplies. The text is given directly, so Text never needs
		/// AppendText unless that text is null. With a parent, it shares the parent's parser
		/// context and with it the parent's BaseURI.
		/// </summary>
		public class DocumentStream : XmlSource
		{
			public DocumentStream(System.IO.Stream stream, bool ownsStream, XmlSource parent, string text) : base(parent)
			{
				this.stream = stream;
				this.ownsStream = ownsStream;
				this.text = text;
				if (parent!=null)
					parserContext = parent.ParserContext;
				else
				{
					System.Xml.XmlNameTable nameTable = new System.Xml.NameTable();
					parserContext = new System.Xml.XmlParserContext(nameTable,new System.Xml.XmlNamespaceManager(nameTable),String.Empty,System.Xml.XmlSpace.Default);
				}
			}

			public override void Load(Recorder recorder)
			{
			}

			protected override void AppendText(System.Text.StringBuilder builder)
			{
				if (text!=null)
					builder.Append(text);
			}
		}

		/// <summary>
		/// Filled by ReadRootElement and cleared by Reset; isLoaded stops a second read until
		/// Reset.
		/// </summary>
		protected string localName;
		protected string prefix;
		protected string namespaceName;
		protected bool isLoaded = false;
		protected System.Xml.XmlParserContext parserContext;
		/// <summary>
		/// The source transformed against this one in OpenStream; ownsInner decides whether Dispose
		/// or replacement disposes it.
		/// </summary>
		protected XmlSource innerSource;
		protected bool ownsInner;
		protected System.IO.Stream stream;
		protected bool ownsStream;
		protected string contentType;
		protected XmlSource parent;
		/// <summary>
		/// Cache for Text, or text preset by DocumentStream.
		/// </summary>
		private string text = null;
		protected System.Uri sourceUri;
		private object tag = null;
		protected bool isDisposed = false;

		/// <summary>
		/// Load node
		/// </summary>
		public abstract void Load(Recorder recorder);
		protected abstract void AppendText(System.Text.StringBuilder builder);

		/// <summary>
		/// Inner sources are owned by default.
		/// </summary>
		protected XmlSource(XmlSource parent)
		{
			this.parent = parent;
			ownsInner = true;
		}

		/// <summary>
		/// Strips a url(...) wrapper and then quotes, so "url('a.xml')" becomes "a.xml". Returns
		/// null for an empty reference, for "file:", or when anything throws. Without a usable
		/// base, a source for the current directory is made as the parent.
		/// </summary>
		public static XmlSource Parse(string reference, XmlSource parent, int line, int column)
		{
			if (reference!=null && reference.Length>0)
			{
				try
				{
					if (reference.StartsWith("url("))
						reference = reference.Substring(4,reference.Length-5);
					if (reference.StartsWith("'"))
						reference = reference.Substring(1,reference.Length-2);
					if (reference.StartsWith("\"") && reference.EndsWith("\""))
						reference = reference.Substring(1,reference.Length-2);
					if (reference.Equals("file:") || String.Empty.Equals(reference.Trim()))
						return null;
					if (reference.StartsWith("data:"))
						return new DataUriSource(reference,line,column,parent);
					if (parent==null || parent.BaseUri==null)
						parent = new FileConfigSource(System.IO.Directory.GetCurrentDirectory()+"\\",parent);
					System.Uri baseUri = new System.Uri(parent.BaseUri,reference,true);
					if (baseUri.IsFile)
						return new FileConfigSource(reference,parent);
					return new PlainDocumentSource(reference,parent);
				}
				catch
				{
				}
			}
			return null;
		}

		/// <summary>
		/// -1 marks an unknown position.
		/// </summary>
		public static XmlSource Parse(string reference, XmlSource parent)
		{
			return Parse(reference,parent,-1,-1);
		}

		/// <summary>
		/// The second source is parsed without a parent and is owned, so disposing the document
		/// also disposes it.
		/// </summary>
		public static XmlSource Create(string document, string stylesheet)
		{
			XmlSource source = Parse(document,null);
			if (source != null)
				source.SetInner(Parse(stylesheet,null),true);
			return source;
		}

		public static XmlSource Create(string path)
		{
			return Parse(path,null);
		}

		/// <summary>
		/// Neither stream is owned, so the caller must close both. The second wrapper is set
		/// through InnerSource, which leaves ownsInner false.
		/// </summary>
		public static XmlSource Create(System.IO.Stream document, System.IO.Stream stylesheet, string basePath)
		{
			if (basePath==null || basePath.Length==0)
				basePath = System.IO.Directory.GetCurrentDirectory()+'/';
			XmlSource baseSource = Parse(basePath,null);
			XmlSource source = new DocumentStream(document,false,baseSource,basePath);
			if (stylesheet != null)
				source.InnerSource = new DocumentStream(stylesheet,false,baseSource,basePath);
			return source;
		}

		/// <summary>
		/// The second source is resolved against basePath and is owned by the document.
		/// </summary>
		public static XmlSource Create(System.IO.Stream document, string stylesheet, string basePath)
		{
			if (basePath==null || basePath.Length==0)
				basePath = System.IO.Directory.GetCurrentDirectory()+'/';
			XmlSource baseSource = Parse(basePath,null);
			XmlSource source = new DocumentStream(document,false,baseSource,basePath);
			if (stylesheet!=null && stylesheet.Length>0)
				source.SetInner(Parse(stylesheet,baseSource),true);
			return source;
		}

		/// <summary>
		/// No default basePath here: a null or empty basePath makes Parse return null, and the
		/// wrapper then gets its own new parser context.
		/// </summary>
		public static XmlSource Create(System.IO.Stream stream, string basePath)
		{
			XmlSource baseSource = Parse(basePath,null);
            return new DocumentStream(stream, false, baseSource, basePath);
		}

		public object Tag
		{
			get { return this.tag; }
			set { this.tag = value; }
		}

		/// <summary>
		/// Built once through AppendText and cached.
		/// </summary>
		public string Text
		{
			get
			{
				if (text==null)
				{
					System.Text.StringBuilder builder = new System.Text.StringBuilder();
					AppendText(builder);
					text = builder.ToString();
				}
				return text;
			}
		}

		/// <summary>
		/// The first Uri found walking from this source up through its parents.
		/// </summary>
		public System.Uri BaseUri
		{
			get
			{
				for (XmlSource node = this;node!=null;node = node.ParentSource)
					if (node.Uri != null)
						return node.Uri;
				return null;
			}
		}

		public XmlSource ParentSource { get { return parent; } }

		public System.Uri Uri { get { return sourceUri; } }

		/// <summary>
		/// The local file the source reads, or null when it is not a file.
		/// </summary>
		public virtual string FilePath { get { return null; } }

		public string MimeType { get { return contentType; } }

		public string Prefix { get { return prefix; } }

		public string NamespaceURI { get { return namespaceName; } }

		public string LocalName { get { return localName; } }

		public virtual System.Xml.XmlNodeType NodeType { get { return System.Xml.XmlNodeType.Document; } }

		public System.IO.Stream OpenStream(Recorder recorder)
		{
			return OpenStream(new SilentXmlResolver(), null, recorder);
		}

		/// <summary>
		/// GetStream loads on demand. Creating the inner reader recurses, so an inner source may
		/// itself have an inner source.
		/// </summary>
		public System.IO.Stream OpenStream(System.Xml.XmlResolver resolver, System.Security.Policy.Evidence evidence, Recorder recorder)
		{
			System.IO.Stream result = GetStream(recorder);
			if (result!=null)
			{
				System.Xml.XmlReader innerReader = null;
				if (InnerSource!=null)
					innerReader = InnerSource.CreateReader(resolver,evidence,recorder);
		if (innerReader != null)
				{
					System.Xml.XmlTextReader documentReader = new System.Xml.XmlTextReader(result,NodeType,ParserContext);
					// With no resolver, the document reader does not fetch external resources.
					documentReader.XmlResolver = null;
					System.IO.Stream transformed = Engine.Xml.Xsl.Transform(documentReader,innerReader,resolver,ParserContext.XmlSpace,evidence);
					if (this is FileConfigSource)
						result.Close();
					result = transformed;
					// For a file source this is the same stream just closed; either way the
					// untransformed content is released.
					if (stream!=null && ownsStream)
						stream.Close();
					// The transformed stream replaces the stored one and innerSource becomes null,
					// so the transform runs at most once and later calls return its output. The
					// inner source is disposed directly, so this does not call Reset.
					stream = result;
					ownsStream = true;
					if (ownsInner)
						innerSource.Dispose();
					innerSource = null;
				}
			}
			return result;
		}

		public System.Xml.XmlReader CreateReader(System.Xml.XmlResolver resolver, System.Security.Policy.Evidence evidence, Recorder recorder)
		{
			System.IO.Stream result = OpenStream(resolver,evidence,recorder);
			if (result != null)
			{
				// NodeType decides whether content is read as a document or as an element
				// fragment; validation and external resolution are turned off.
				System.Xml.XmlValidatingReader reader = new System.Xml.XmlValidatingReader(result,NodeType,ParserContext);
				reader.XmlResolver = null;
				reader.ValidationType = System.Xml.ValidationType.None;
				return reader;
			}
			return null;
		}

		/// <summary>
		/// The whole document as text (its encoding found from its byte order mark, else UTF-8),
		/// or null when it cannot be opened.
		/// </summary>
		public string ReadText(Recorder recorder)
		{
			System.IO.Stream result = OpenStream(recorder);
			if (result == null)
				return null;
			using (System.IO.StreamReader reader = new System.IO.StreamReader(result, System.Text.Encoding.UTF8, true))
				return reader.ReadToEnd();
		}

		public System.Xml.XmlReader CreateReader(Recorder recorder)
		{
			return CreateReader(new SilentXmlResolver(),new System.Security.Policy.Evidence(),recorder);
		}

		public System.Xml.XmlReader CreateReader()
		{
			return CreateReader(new SilentXmlResolver(),new System.Security.Policy.Evidence(),null);
		}

		/// <summary>
		/// Replacing the inner source disposes the old one only when it was owned, and the new one
		/// starts unowned; Reset clears root data that the transform may change.
		/// </summary>
		public XmlSource InnerSource
		{
			get { return innerSource; }
			set
			{
				if (innerSource!=null && ownsInner)
					innerSource.Dispose();
				ownsInner = false;
				innerSource = value;
				Reset();
			}
		}

		public void SetInner(XmlSource inner, bool owns)
		{
			InnerSource = inner;
			// Ownership is set after the setter because the setter always clears it.
			ownsInner = owns;
		}

		public System.Xml.XmlParserContext ParserContext
		{
			get { return parserContext; }
			set { parserContext = value; }
		}

		/// <summary>
		/// Rewinds so every caller reads from the start; the stream therefore has to be seekable,
		/// including any stream given to DocumentStream.
		/// </summary>
		public System.IO.Stream GetStream(Recorder recorder)
		{
			if (stream==null)
				Load(recorder);
			if (stream !=null)
				stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Reads through CreateReader, so when an inner source is present the root comes from the
		/// transformed output. Declarations go into the shared namespace manager: "xmlns:p" adds
		/// prefix p, while a bare "xmlns" adds the default namespace. Any exception is swallowed
		/// and isLoaded is still set, leaving the fields null until Reset.
		/// </summary>
		public virtual void ReadRootElement(System.Xml.XmlResolver resolver, System.Security.Policy.Evidence evidence, Recorder recorder)
		{
			if (!isLoaded)
			{
				try
				{
					System.Xml.XmlReader reader = CreateReader(resolver,evidence,recorder);
					if (reader != null)
					{
						bool searching = true;
						while (searching)
						{
							switch (reader.NodeType)
							{
								case System.Xml.XmlNodeType.Element:
									if (ParserContext.NamespaceManager == null) ParserContext.NamespaceManager = new System.Xml.XmlNamespaceManager(ParserContext.NameTable);
									if (reader.MoveToFirstAttribute())
										do
											if (reader.Name.StartsWith("xmlns"))
											{
												if (reader.Name.StartsWith("xmlns:"))
													ParserContext.NamespaceManager.AddNamespace(reader.LocalName,reader.Value);
												else
													ParserContext.NamespaceManager.AddNamespace(string.Empty,reader.Value);
											}
										while (reader.MoveToNextAttribute());
									reader.MoveToElement();
									prefix = reader.Prefix;
									namespaceName = reader.NamespaceURI;
									localName = reader.LocalName;
									searching = false;
									break;
								default:
									// Read returns false at end of input, which ends the loop
									// without finding an element.
									searching = reader.Read();
									break;
							}
						}
					}
				}catch
				{
				}
				isLoaded = true;
			}
		}

		public virtual void ReadRootElement()
		{
			ReadRootElement(new SilentXmlResolver(),new System.Security.Policy.Evidence(),null);
		}

		public virtual void Reset()
		{
			isLoaded = false;
			prefix = null;
			namespaceName = null;
			localName = null;
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public void Close()
		{
			Dispose();
		}

		/// <summary>
		/// isDisposed makes repeated calls harmless. Only owned resources are closed, and with
		/// disposing false nothing is released.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				isDisposed = true;
				if (disposing)
				{
					if (ownsStream && stream!=null)
					{
						stream.Close();
						stream = null;
					}
					if (ownsInner && innerSource!=null)
					{
						innerSource.Dispose();
						innerSource = null;
					}
				}
			}
		}
	}
}
