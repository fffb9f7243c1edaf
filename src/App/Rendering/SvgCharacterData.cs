namespace App.Rendering
{
	/// <summary>
	/// The characters of a text, tspan or textPath, with blanks already collapsed.
	/// </summary>
	internal class SvgCharacterData : SvgNode
	{
		private string data;

		public SvgCharacterData(string data)
		{
			this.data = data;
		}

		public string CDATA
		{
			get { return data; }
		}
	}
}
