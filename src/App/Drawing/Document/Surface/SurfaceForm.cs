using App.Core;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// A drawing placed by reference, such as a template or a converted image: its layers are
	/// drawn again on every page that places it.
	/// </summary>
	internal class SurfaceForm : DocumentObject
	{
		public SurfaceForm(DocumentFormatter formatter, BoundingBox bounds) : base(formatter, bounds)
		{
			SetActiveStyle(this[new PageOptions()]);
		}

		protected override DrawingContext CreateStyle(PageOptions key)
		{
			return new GraphicsContext(this, key);
		}
	}
}
