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

		public override string ToString()
		{
			return name;
		}
	}
}
