using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A space length (width, lspace, rspace, height, depth), named by PropertyName; without a
	/// value it is no space.
	/// </summary>
	internal class SpaceAttr : LengthAttribute
	{
		private string propertyName = "";

		public SpaceAttr(XmlLoader owner, string name) : base(owner)
		{
			label = name;
		}

		public SpaceAttr(XmlLoader owner, string value, string name) : base(owner, value, name)
		{
			propertyName = name;
		}

		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}
	}
}
