namespace App.Rendering
{
	/// <summary>
	/// An element that can be named by its id and be the target of a link or named position.
	/// </summary>
	internal abstract class SvgNamedElement : SvgNode
	{
		public SvgStringAttribute Id
		{
			get { return Core.Id; }
		}
	}
}
