namespace App.Rendering
{
	/// <summary>
	/// The core attributes every element has: its id ("" when it has none).
	/// </summary>
	internal class SvgCoreAttributes
	{
		private SvgStringAttribute id;

		public SvgCoreAttributes(SvgNode owner)
		{
			id = new SvgStringAttribute(owner.GetAttribute("id"));
		}

		public SvgStringAttribute Id
		{
			get { return id; }
		}
	}
}
