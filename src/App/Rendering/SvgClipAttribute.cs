namespace App.Rendering
{
	/// <summary>
	/// The clip-path an element refers to, found by id when asked for (null when it has none or
	/// the id names no clipPath), and its inherited clip-rule ("" when none is set).
	/// </summary>
	internal class SvgClipAttribute
	{
		private SvgNode owner;
		private SvgStringAttribute clipRule;

		public SvgClipAttribute(SvgNode owner)
		{
			this.owner = owner;
			string rule = owner.GetProperty("clip-rule");
			clipRule = new SvgStringAttribute(rule == null ? "" : rule);
		}

		public SvgClipPathElement ClipPath
		{
			get
			{
				SvgStringAttribute reference = SvgStringAttribute.FromUrl(owner.GetAttribute("clip-path"));
				if (reference.IsNone || owner.OwnerRoot == null)
					return null;
				return owner.OwnerRoot.FindById(reference.Value) as SvgClipPathElement;
			}
		}

		public SvgStringAttribute ClipRule
		{
			get { return clipRule; }
		}
	}
}
