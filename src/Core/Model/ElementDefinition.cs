using System;
using Publishing;

namespace Core.Model
{
	/// <summary>
	/// The qualified name of an element or property: its keyword, namespace keyword and prefix.
	/// Two definitions are equal when keyword and namespace are, so it can key a Hashtable.
	/// </summary>
	internal class ElementDefinition
	{
		private Tag name;
		private Tag namespaceUri;
		private string prefix;

		public ElementDefinition(Tag name, Tag namespaceUri, string prefix)
		{
			this.name = name;
			this.namespaceUri = namespaceUri;
			this.prefix = prefix;
		}

		public ElementDefinition(Tag name, Tag namespaceUri) : this(name, namespaceUri, null)
		{
		}

		public Tag Name
		{
			get { return name; }
		}

		public Tag NamespaceURI
		{
			get { return namespaceUri; }
		}

		public string Prefix
		{
			get { return prefix; }
		}

		/// <summary>
		/// The key of the definition in an element map: the name code plus the namespace code.
		/// </summary>
		public int Id
		{
			get { return name.Code + (namespaceUri == null ? 0 : namespaceUri.Code); }
		}

		public string LocalName
		{
			get { return name.Label; }
		}

		public override bool Equals(object obj)
		{
			ElementDefinition other = obj as ElementDefinition;
			return other != null && other.name == name && other.namespaceUri == namespaceUri;
		}

		public override int GetHashCode()
		{
			return name.GetHashCode();
		}

		public override string ToString()
		{
			return prefix == null || prefix.Length == 0 ? name.Label : prefix + ":" + name.Label;
		}
	}
}
