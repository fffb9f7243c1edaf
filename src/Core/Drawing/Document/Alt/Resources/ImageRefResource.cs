using System;

namespace Core.Drawing.Document.Alt.Resources
{
	/// <summary>
	/// A page region used as a fill pattern, under its resource name.
	/// </summary>
	internal class ImageRefResource
	{
		private string name;

		public ImageRefResource (string name)
		{
			this.name = name;
		}

		public string Name
		{
			get {return name;}
		}
	}
}
