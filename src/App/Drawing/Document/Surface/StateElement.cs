using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Drawing.Document.Elements;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// A saved or restored graphics state of a layer: saving pushes the Graphics state on the
	/// stack, restoring brings back the one on top, clip included. It is drawn whatever is shown
	/// or printed, so the saves and restores stay paired.
	/// </summary>
	internal class StateElement : RenderableElement
	{
		private bool save;

		public StateElement(bool save)
		{
			this.save = save;
			PrintFlag = ShowFlag = true;
		}

		public override void Draw(Graphics graphics, Stack stack, PageAttributes attributes, RenderOptions options)
		{
			if (save)
				stack.Push(graphics.Save());
			else if (stack.Count > 0)
				graphics.Restore((GraphicsState)stack.Pop());
		}
	}
}
