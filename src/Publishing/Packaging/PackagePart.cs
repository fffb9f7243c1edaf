using System;

namespace Publishing.Packaging
{
	/// <summary>
	/// One relationship of a package part: its id, its type and the part name it targets
	/// (absolute within the package, or the target as written for an external one).
	/// </summary>
	internal class PackagePart
	{
		private string id;
		private string type;
		private string target;
		private bool external;

		public PackagePart(string id, string type, string target, bool external)
		{
			this.id = id;
			this.type = type;
			this.target = target;
			this.external = external;
		}

		public string Id
		{
			get { return id; }
		}

		public string Type
		{
			get { return type; }
		}

		public string Target
		{
			get { return target; }
		}

		public bool IsExternal
		{
			get { return external; }
		}
	}
}
