/*
 * Holds the XHTML conversion settings as a configuration node. Load and Save read and write
 * bookmarks and media on an "xhtml" element and leave Strict, CharsetName and PageSize alone,
 * since those are plain public fields. GetChild gives the page settings for "page" and this node
 * for "xhtml", and null for any other name. HtmlDocumentConverter may overwrite CharsetName with
 * the charset from an HTTP response.
 */
namespace Conversion.Html
{
	using System;
	using System.ComponentModel;
	using App.Core;
	using App.Drawing.Document;

	internal class XhtmlOptions : ConfigNode
	{


        #region Private Fields

		/// <summary>
		/// Returned by GetChild("page") and by the read-only Page property.
		/// </summary>
		private PageSettings page;

        private bool bookmarks = true;
        public bool Strict;
        private string media = "screen";

        #endregion

        #region Public Fields

        public string CharsetName = "iso-8859-1";

        public string PageSize = "A4";

		#endregion

		#region Constructors

        public XhtmlOptions(PageSettings pageSettings)
		{
			page = pageSettings;
		}

        public XhtmlOptions(PageSettings pageSettings, XhtmlOptions parent)
		{
            page = pageSettings;
            ParentNode = parent;
		}

		#endregion

		#region Overrides

		public override ConfigNode GetChild(string name)
		{
			switch (name)
			{
				case "page": return (page);
				case "xhtml": return (this);
			}
			return null;
		}

		/// <summary>
		/// Missing or empty attributes keep the current values (true and "screen" by default), and
		/// a bookmarks value BoolConverter cannot parse is ignored. media is stored as read,
		/// without the check the Media setter makes.
		/// </summary>
		protected override void Load(ConfigNode.ConfigElement element)
		{
			ConfigNode.ConfigElement xhtml = element.GetElement("xhtml", false);
			if (xhtml != null)
			{
				string strTemp;
				strTemp = xhtml["bookmarks"];
				if (!(strTemp == null || strTemp.Length == 0))
				{
					try
					{
                        bookmarks = BoolConverter.Parse(strTemp);
                    }
					catch
					{
					}
				}
				strTemp = xhtml["media"];
				if (!(strTemp == null || strTemp.Length == 0))
				{
					try
					{
                        media = strTemp;
					}
					catch
					{
					}
				}
			}
		}

		protected override void Save(ConfigNode.ConfigElement element)
		{
            // Writes both values back under the xhtml element, using the same names Load reads.
            element.GetElement("xhtml").GetAttribute("bookmarks").Value = BoolConverter.ToString(bookmarks);
            element.GetElement("xhtml").GetAttribute("media").Value = media;
		}

		#endregion

		#region Public Properties
        #region property Bookmarks
		[Category("XHTML Options")]
		[ConfigurableObject.ConfigProperty(Name = "bookmarks", Type = ConfigurableObject.ConfigValueKind.Boolean)]
		[ConfigurableObject.DisplayName("Add Bookmarks")]
        [Description("Add bookmarks to PDF")]
		public bool Bookmarks
		{
			get
			{
				return (bookmarks);
			}
			set
			{
                bookmarks = value;
			}
		}
        #endregion

		#region property Media
        [ConfigurableObject.ConfigProperty(Name = "media", Type = ConfigurableObject.ConfigValueKind.Enum)]
		[Category("XHTML Options")]
		[ConfigurableObject.EnumValue("screen", 0)]
		[ConfigurableObject.EnumValue("print", 1)]
		[ConfigurableObject.StrictValues(true)]
		[ConfigurableObject.DisplayName("CSS Media Type")]
        [Description("Media type for XHTML")]
		public string Media
		{
			get
			{
				return (media);
			}
			set
			{
				// Only "screen" and "print", matching the EnumValue list, are kept; any other
				// string, null included, throws ArgumentException and leaves the old value in
				// place.
				switch (value)
				{
					case "screen":
					case "print":
						{
                            media = value;
					        break;
						}
					default:
					    {
						    throw new ArgumentException("Unrecognized media-type");
					    }
				}
			}
		}
		#endregion

        [Browsable(false)]
        public PageSettings Page
        {
            get
            {
                return page;
            }
        }
		#endregion
    }
}
