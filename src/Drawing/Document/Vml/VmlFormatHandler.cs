/*
 * Lets the document loader recognise VML sources and turn them into preview images. CanOpen
 * decides by MIME type, file extension or root element. CreateThumbnail parses the source with one
 * VmlParser, applies the style cascade to the result, and wraps it in a VmlDocumentImage. The
 * parser and the cascade are single instances reused for every call.
 */
using System;
using System.IO;
using System.Collections;

using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Core;
using Core.Model;
using Core.Model.Status;
using Core.Model.Conditions;
using Core.Xml;

namespace Drawing.Document.Vml
{
	internal class VmlFormatHandler:App.Drawing.Document.Loaders.IDocumentHandler 
	{
		private Hashtable mimeTypes = new Hashtable();
		public VmlFormatHandler()
		{
			// Field initializers run before this body, so m_serializer already exists when Load is
			// called.
			m_serializer.Load();
		}

		private string[] extensions = new string[]{".vml"};

		private VmlParser m_serializer = new VmlParser();
		private StyleCascade m_mimeXmlParser = new StyleCascade(null, null, new StyleSheetProvider(new StyleSheetCache()));
		#region INameable Members

		public string Name
		{
			get { return "VML"; }
		}

		#endregion

		#region IManagedType Members

		public void Configure(App.Core.ConfigNode node, bool inherited, string path)
		{
		}

		#endregion

		#region IFileType Members

		public string[] Extensions
		{
			get { return extensions; }
		}

		#endregion

		#region IUnknownContentType Members

		/// <summary>
		/// With SourceFormat.None, a source matches when its MIME type equals or starts with a key
		/// in mimeTypes, or when it is a file whose extension equals ".vml" ignoring case. With
		/// Xml, the root element is accepted when its prefix is "v", its namespace is the VML
		/// namespace, or its local name is "group". Any exception while reading counts as no match.
		/// </summary>
		public bool CanOpen(XmlSource source, App.Drawing.Document.Loaders.SourceFormat readMethod, Recorder resolver)
		{			
			bool readedTrue = false;
			switch(readMethod)
			{
				case App.Drawing.Document.Loaders.SourceFormat.None:
					string mimeType = source.MimeType;
					if(mimeType != null)
					{
						if(mimeTypes.ContainsKey(mimeType))
							return true;

						foreach(string acc in mimeTypes.Keys)
						{
							if(mimeType.StartsWith(acc))
								return true; 
						}
					}
					if(source is XmlSource.FileConfigSource)
					{
						string ext = new FileInfo(((XmlSource.FileConfigSource)source).FilePath).Extension;
						foreach (string acc in extensions)
						{
							if(acc.ToLower().Equals(ext.ToLower()))
								return true;
						}
					}
					break;
				case App.Drawing.Document.Loaders.SourceFormat.Xml:
					try
					{
						source.ReadRootElement(new SilentXmlResolver(), new System.Security.Policy.Evidence(), resolver);
						if("v".Equals(source.Prefix) || "urn:schemas-microsoft-com:vml".Equals(source.NamespaceURI) || "group".Equals(source.LocalName) )															
						{
							readedTrue = true;
						}				
					}
					catch
					{
						readedTrue = false;
					}
					break;
				default :
					readedTrue = false;
					break;
			}
			return readedTrue;
		}

		public bool SupportsWrite
		{
			get { return false; }
		}

		public IDocumentItem Open(XmlSource source, DocumentModel document, Recorder resolver, ConfigNode node, PageBase page)
		{
			throw (new Exception("The method or operation is not implemented."));
		}

		#endregion

		#region INativeContentType Members

		public bool SupportsPreview
		{
			get { return true; }
		}

		/// <summary>
		/// Parsing, style application and the root check share one try block, so any failure,
		/// including an empty root, returns null instead of throwing. The shared cascade is reset
		/// with an empty rule list before each Apply.
		/// </summary>
		public Image CreateThumbnail(XmlSource source, DocumentModel document)
		{
			try
			{
				AttributeParser parser = m_serializer.Parse(source.CreateReader(document.Recorder));
				m_mimeXmlParser.Reset(new RuleList(),AttributeNames.Table);
				m_mimeXmlParser.Apply(parser);
				if (parser.Root == null)
				{
					throw new Exception("Vml root is empty.");
				}
				return new VmlDocumentImage(parser, document , source);
			}
			catch
			{
				return null;
			}
		}

		public System.Collections.IDictionary Metadata
		{
			get { return null; }
		}

		#endregion
	}
}
