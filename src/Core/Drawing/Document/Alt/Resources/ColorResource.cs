using System;
using Reader.Drawing.Colors;

namespace Core.Drawing.Document.Alt.Resources
{
	/// <summary>
	/// A colour the document draws with, under its resource name. While handles hold it, Color may
	/// be replaced (a gradient bound to the bounds of the shape being written); when the last
	/// handle releases it, the colour it was registered with comes back.
	/// </summary>
	internal class ColorResource
	{
		private IColor color;
		private IColor original;
		private int references;
		private string name;

		public ColorResource (IColor color, string name)
		{
			this.color = this.original = color;
			this.name = name;
		}

		public IColor Color
		{
			get {return color;}
			set {color = value;}
		}

		public string Name
		{
			get {return name;}
		}

		public void AddRef ()
		{
			references++;
		}

		public void Release ()
		{
			if (references > 0 && --references == 0)
				color = original;
		}
	}
}
