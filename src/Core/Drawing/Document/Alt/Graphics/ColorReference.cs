using System;
using Reader.Drawing.Colors;

namespace Core.Drawing.Document.Alt.Graphics
{
	/// <summary>
	/// The colour an element is stroked or filled with; AltColorHandle finds its resource by it.
	/// </summary>
	internal class ColorReference
	{
		private IColor color;

		public ColorReference (IColor color)
		{
			this.color = color;
		}

		public IColor Color
		{
			get {return color;}
		}
	}
}
