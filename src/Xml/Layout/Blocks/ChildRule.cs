using System;
using Core.Xml;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// Which children an area takes: the element names given.
	/// </summary>
	internal class ChildRule
	{
		private QualifiedName[] names;

		public ChildRule(params QualifiedName[] names)
		{
			this.names = names;
		}

		public bool Allows(QualifiedName name)
		{
			return Array.IndexOf(names, name) >= 0;
		}
	}
}
