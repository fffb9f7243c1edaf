namespace Core.Model.Conditions
{
	/// <summary>
	/// Gives a style cascade the sheets it reads, cached by path.
	/// </summary>
	internal class StyleSheetProvider
	{
		private StyleSheetCache cache;

		public StyleSheetProvider(StyleSheetCache cache)
		{
			this.cache = cache;
		}

		public StyleSheetCache Cache
		{
			get { return cache; }
		}
	}
}
