using System;
using System.Collections;
using App.Drawing.Charting;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// fontfamily: a comma-separated list of families in order of preference; none by default.
	/// </summary>
	internal class FontFamilyAttr : XmlAttribute
	{
		private ArrayList families;

		public FontFamilyAttr(XmlLoader owner) : base(owner)
		{
		}

		public FontFamilyAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		/// <summary>
		/// The families of the element around the formula, by their text; none gives none.
		/// </summary>
		public FontFamilyAttr(XmlLoader owner, IXmlAttribute value) : base(owner, value == null ? "" : value.ToString())
		{
		}

		protected override void Initialize()
		{
			families = new ArrayList();
		}

		protected override void Parse(string text)
		{
			foreach(string item in text.Split(','))
			{
				string name = item.Trim().Trim('"', '\'');
				if(name.Length > 0)
					families.Add(FontFamily.Create(name));
			}
		}

		public int GetFamilyCount()
		{
			return families.Count;
		}

		public FontFamily GetFamily(int index)
		{
			return (FontFamily)families[index];
		}
	}
}
