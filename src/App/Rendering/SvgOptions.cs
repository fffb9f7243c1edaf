using App.Core;
using App.Drawing.Charting;

namespace App.Rendering
{
	/// <summary>
	/// Options for SVG input: the "svg" section of the configuration. The fonts are the shared
	/// font options of the tree.
	/// </summary>
	internal class SvgOptions : ConfigNode
	{
		private FontConfiguration fonts;

		public SvgOptions(FontConfiguration fonts)
		{
			this.fonts = fonts;
		}

		public SvgOptions(FontConfiguration fonts, SvgOptions parent)
		{
			this.fonts = fonts;
			ParentNode = parent;
		}

		public override ConfigNode GetChild(string name)
		{
			switch (name)
			{
				case "font": return fonts;
				case "svg": return this;
			}
			return null;
		}

		protected override void Load(ConfigNode.ConfigElement element)
		{
		}

		protected override void Save(ConfigNode.ConfigElement element)
		{
			element.GetSection("svg");
		}
	}
}
