/*
 * Holds an attribute's text exactly as given: Initialize sets it to the empty string, Parse stores
 * the text unchanged, and Value and ToString both return it.
 */
using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// Text taken as it stands.
	/// </summary>
	internal class StringAttribute : XmlAttribute
	{
		private string value;

		public StringAttribute(XmlLoader owner) : base(owner)
		{
		}

		public StringAttribute(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			value = "";
		}

		protected override void Parse(string text)
		{
			value = text;
		}

		public string Value
		{
			get { return value; }
		}

		public override string ToString()
		{
			return value;
		}
	}
}
