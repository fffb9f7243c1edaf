/*
 * Keeps a border width keyword for HTML conversion as three flags: Parse sets the one matching
 * "medium", "thin" or "thick" and hands other text to the base attribute, ToString writes the set
 * keyword back, and ResetToMedium selects medium alone.
 */
using System;

using Core.Xml;

namespace Publishing.Conversion.Html
{
	/// <summary>
	/// medium, thin, thick
	/// </summary>
	internal class BorderStyleAttribute : XmlValueAttribute
	{
		protected bool ThinSelected;
		protected bool MediumSelected;
		protected bool ThickSelected;

		public BorderStyleAttribute(XmlLoader loader) : base(loader)
		{
		}

		public BorderStyleAttribute(XmlLoader loader, string value) : base(loader, value)
		{
		}

		public BorderStyleAttribute(XmlLoader loader, string value, bool flag) : base(loader, value, flag)
		{
		}

		/// <summary>
		/// Matches are exact and case-sensitive, so "Thin" falls through to base.Parse; each match
		/// returns at once without touching later flags.
		/// </summary>
		protected override void Parse(string value)
		{
			MediumSelected = value.Equals("medium");

			if (MediumSelected)
				return;

			ThinSelected = value.Equals("thin");

			if (ThinSelected)
				return;

			ThickSelected = value.Equals("thick");

			if (ThickSelected)
				return;

			base.Parse(value);
		}

		public bool IsThin
		{
			get
			{
				return ThinSelected;
			}
		}

		public bool IsMedium
		{
			get
			{
				return MediumSelected;
			}
		}

		public bool IsThick
		{
			get
			{
				return ThickSelected;
			}
		}

		public override string ToString()
		{
			if (IsThin)
				return "thin";

			if (IsMedium)
				return "medium";

			if (IsThick)
				return "thick";

			// With no flag set, the base class supplies the text.
			return base.ToString();
		}

		protected override void ResetToMedium()
		{
			MediumSelected = true;
			ThinSelected = false;
			ThickSelected = false;
		}
	}
}
