/*
 * Reads scriptlevel text into a level and a flag saying whether it changes the enclosing level;
 * text that is no integer is warned about and read as 0.
 */
using System;
using System.Globalization;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// scriptlevel: a level, or with a sign (+1, -1) a change of the enclosing level.
	/// </summary>
	internal class ScriptLevelAttr : XmlAttribute
	{
		private int value;
		private bool isRelative;

		public ScriptLevelAttr(XmlLoader owner, string value) : base(owner, value)
		{
		}

		protected override void Initialize()
		{
			value = 0;
			isRelative = false;
		}

		protected override void Parse(string text)
		{
			string trimmed = text.Trim();
			// A leading sign marks a change: "+1" gives 1 and "-1" gives -1, both relative, while
			// "2" is an absolute level.
			isRelative = trimmed.StartsWith("+") || trimmed.StartsWith("-");
			if(!int.TryParse(trimmed, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
				owner.AddWarning("Invalid script level", text);
		}

		public int Value
		{
			get { return value; }
		}

		public bool IsRelative
		{
			get { return isRelative; }
		}
	}
}
