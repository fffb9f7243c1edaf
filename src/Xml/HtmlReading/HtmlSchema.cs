namespace Xml.HtmlReading
{
	using System.Collections;
	using Reader.Collections;
	using Core.Model;
	using Publishing;

	/// <summary>
	/// Static model class.
	/// </summary>
	internal sealed class HtmlSchema
	{
        ///<summary> #PCDATA NSPair </summary>
        public static ElementDefinition PcData;

        private static Hashtable cache;

		/// <summary> Can't instance that class! </summary>
		private HtmlSchema()
		{
		}

		public static Hashtable Cache
		{
			get
			{
				return cache;
			}
		}

        /// <summary> Create model only once! Because it's static! </summary>
		public static void Initialize(KeywordTable keywords)
		{
            // The model is built once per process. Calls after the first ignore the keyword table
            // passed in.
            if (ReferenceEquals(cache, null))
            {
                cache = new Hashtable(154);
                // "#PCDATA" is registered in the keyword table under id 1.
                PcData = new ElementDefinition(keywords.GetOrAdd("#PCDATA", 1), null);
            }
		}
	}
}
