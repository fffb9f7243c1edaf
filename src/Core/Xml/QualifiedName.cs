using System;

namespace Core.Xml
{
	/// <summary>
	/// An element or attribute name as a NameDictionary holds it: one object for each name, so
	/// names compare by reference and serve as table keys. Handler is what builds or parses
	/// whatever carries the name (an element parser or an attribute parser), or null.
	/// </summary>
	internal class QualifiedName
	{
		private string name;
		private object handler;
		private QualifiedName containerName;
		private QualifiedName memberName;

		public QualifiedName( string name )
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public object Handler
		{
			get { return handler; }
			set { handler = value; }
		}

		/// <summary>
		/// For a member of a compound name such as "space-before.minimum", the compound
		/// ("space-before") and the member ("minimum") of the same dictionary; null otherwise.
		/// </summary>
		public QualifiedName ContainerName
		{
			get { return containerName; }
			set { containerName = value; }
		}

		public QualifiedName MemberName
		{
			get { return memberName; }
			set { memberName = value; }
		}

		public override string ToString()
		{
			return name;
		}
	}
}
