using System;

namespace Core.Drawing.Document.Alt.Resources
{
	/// <summary>
	/// A visibility rule (an optional content layer) under its resource name.
	/// </summary>
	internal class TextResource
	{
		private string name;

		public TextResource (string name)
		{
			this.name = name;
		}

		public string Name
		{
			get {return name;}
		}
	}
}
