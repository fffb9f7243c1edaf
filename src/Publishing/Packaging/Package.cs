using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace Publishing.Packaging
{
	/// <summary>
	/// An Open Packaging Conventions package read part by part: a .docx zip, or the flat XML form
	/// (pkg:package) that holds the same parts in one document. Each part is a Package: GetStream
	/// gives its content, Parts its relationships (from its _rels part) and Children the package's
	/// parts by name, so a relationship's Target leads to the part it names. The root part "/"
	/// has no content, only the package relationships.
	/// </summary>
	internal class Package
	{
		public const string FlatNamespace = "http://schemas.microsoft.com/office/2006/xmlPackage";
		public const string RelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";

		private Package root;
		private Hashtable contents;
		private Hashtable contentTypes;
		private string name;
		private ArrayList parts;

		private Package(Package root, string name)
		{
			this.root = root == null ? this : root;
			this.name = name;
		}

		/// <summary>
		/// Reads a package from a zip stream or from a flat XML package; what is neither, or a
		/// damaged zip, throws.
		/// </summary>
		public static Package Open(Stream stream)
		{
			MemoryStream data = new MemoryStream();
			stream.CopyTo(data);
			data.Position = 0;
			Package package = new Package(null, "/");
			package.contents = new Hashtable();
			package.contentTypes = new Hashtable();
			if (data.Length > 1 && data.GetBuffer()[0] == 'P' && data.GetBuffer()[1] == 'K')
				package.ReadZip(data);
			else
				package.ReadFlat(data);
			return package;
		}

		private void ReadZip(Stream data)
		{
			ZipFile zip = new ZipFile(data);
			try
			{
				foreach (ZipEntry entry in zip)
				{
					if (!entry.IsFile)
						continue;
					MemoryStream part = new MemoryStream();
					using (Stream input = zip.GetInputStream(entry))
						input.CopyTo(part);
					contents[Normalize("/" + Uri.UnescapeDataString(entry.Name))] = part.ToArray();
				}
			}
			finally
			{
				zip.Close();
			}
			byte[] types = contents["/[content_types].xml"] as byte[];
			if (types == null)
				throw new ZipException("The package has no [Content_Types].xml part.");
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(new MemoryStream(types));
			Hashtable defaults = new Hashtable();
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement type = node as XmlElement;
				if (type != null && type.LocalName == "Default")
					defaults[type.GetAttribute("Extension").ToLowerInvariant()] = type.GetAttribute("ContentType");
			}
			foreach (string partName in contents.Keys)
			{
				int dot = partName.LastIndexOf('.');
				if (dot > partName.LastIndexOf('/'))
					contentTypes[partName] = defaults[partName.Substring(dot + 1)];
			}
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement type = node as XmlElement;
				if (type != null && type.LocalName == "Override")
					contentTypes[Normalize(type.GetAttribute("PartName"))] = type.GetAttribute("ContentType");
			}
		}

		private void ReadFlat(Stream data)
		{
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(data);
			if (document.DocumentElement.LocalName != "package" || document.DocumentElement.NamespaceURI != FlatNamespace)
				throw new XmlException("The document is not a flat XML package.");
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement part = node as XmlElement;
				if (part == null || part.LocalName != "part")
					continue;
				string partName = Normalize(part.GetAttribute("name", FlatNamespace));
				contentTypes[partName] = part.GetAttribute("contentType", FlatNamespace);
				foreach (XmlNode content in part.ChildNodes)
				{
					if (content.LocalName == "xmlData")
					{
						foreach (XmlNode child in content.ChildNodes)
							if (child is XmlElement)
								contents[partName] = Encoding.UTF8.GetBytes(child.OuterXml);
					}
					else if (content.LocalName == "binaryData")
						contents[partName] = Convert.FromBase64String(content.InnerText);
				}
			}
		}

		/// <summary>
		/// Part names compare without case, as OPC has them.
		/// </summary>
		private static string Normalize(string partName)
		{
			return partName.ToLowerInvariant();
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The content of this part, or null for the root.
		/// </summary>
		public Stream GetStream()
		{
			byte[] content = root.contents[Normalize(name)] as byte[];
			return content == null ? null : new MemoryStream(content, false);
		}

		/// <summary>
		/// The relationships of this part, in the order its _rels part lists them.
		/// </summary>
		public IList Parts
		{
			get
			{
				if (parts == null)
					parts = ReadRelationships();
				return parts;
			}
		}

		/// <summary>
		/// The XML parts of the package by name: each one's Package, or null where no such XML part
		/// is in it (pictures and other binary parts are read with GetStream(name)).
		/// </summary>
		public Package Children
		{
			get { return root; }
		}

		public Package this[string partName]
		{
			get
			{
				if (partName == null || !root.contents.ContainsKey(Normalize(partName)))
					return null;
				string type = root.contentTypes[Normalize(partName)] as string;
				if (type == null || !type.EndsWith("xml"))
					return null;
				return new Package(root, partName);
			}
		}

		/// <summary>
		/// The content of the part of this name, of any type, or null.
		/// </summary>
		public Stream GetStream(string partName)
		{
			byte[] content = root.contents[Normalize(partName)] as byte[];
			return content == null ? null : new MemoryStream(content, false);
		}

		/// <summary>
		/// The first relationship of this part whose type ends with the given name (as
		/// "/officeDocument" or "/styles"), or null.
		/// </summary>
		public PackagePart FindPart(string typeName)
		{
			foreach (PackagePart part in Parts)
				if (part.Type.EndsWith(typeName))
					return part;
			return null;
		}

		/// <summary>
		/// The relationship with this id, or null.
		/// </summary>
		public PackagePart GetPart(string id)
		{
			foreach (PackagePart part in Parts)
				if (part.Id == id)
					return part;
			return null;
		}

		private ArrayList ReadRelationships()
		{
			ArrayList result = new ArrayList();
			int slash = name.LastIndexOf('/');
			string folder = name.Substring(0, slash + 1);
			byte[] content = root.contents[Normalize(folder + "_rels/" + name.Substring(slash + 1) + ".rels")] as byte[];
			if (content == null)
				return result;
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.Load(new MemoryStream(content));
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement relationship = node as XmlElement;
				if (relationship == null || relationship.LocalName != "Relationship")
					continue;
				string target = relationship.GetAttribute("Target");
				bool external = relationship.GetAttribute("TargetMode") == "External";
				if (!external)
					target = Resolve(folder, target);
				result.Add(new PackagePart(relationship.GetAttribute("Id"), relationship.GetAttribute("Type"), target, external));
			}
			return result;
		}

		/// <summary>
		/// The absolute part name of a target written relative to a folder ("../media/a.png"
		/// from "/word/" is "/media/a.png").
		/// </summary>
		private static string Resolve(string folder, string target)
		{
			string path = target.StartsWith("/") ? target : folder + target;
			ArrayList segments = new ArrayList();
			foreach (string segment in path.Split('/'))
			{
				if (segment.Length == 0 || segment == ".")
					continue;
				if (segment == "..")
				{
					if (segments.Count > 0)
						segments.RemoveAt(segments.Count - 1);
				}
				else
					segments.Add(segment);
			}
			return "/" + string.Join("/", (string[])segments.ToArray(typeof(string)));
		}
	}
}
