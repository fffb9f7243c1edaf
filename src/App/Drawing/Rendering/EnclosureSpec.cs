using System;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// menclose and msqrt: contents set in a row and the notations drawn around them. msqrt is
	/// the radical notation; menclose without a notation attribute is a long division.
	/// </summary>
	internal class EnclosureSpec : ElementBase
	{
		private NotationSet notation;

		public EnclosureSpec(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
			if(notation == null)
				notation = new NotationSet(Name == "msqrt" ? "radical" : "longdiv");
		}

		/// <summary>
		/// A radical over one element, as the base of mroot.
		/// </summary>
		public EnclosureSpec(MathMlParser parser, ElementBase content) : base(parser)
		{
			notation = new NotationSet("radical");
			Nodes.Add(content);
		}

		protected override void ReadAttribute(string name, string value)
		{
			if(name == "notation")
				notation = new NotationSet(value);
		}

		public ArrayList Contents
		{
			get { return Nodes; }
		}

		public NotationSet Notation
		{
			get { return notation; }
		}

		/// <summary>
		/// The notations of a whitespace-separated list, one flag each.
		/// </summary>
		public class NotationSet
		{
			public bool LongDiv;
			public bool Circle;
			public bool Box;
			public bool RoundedBox;
			public bool Left;
			public bool Right;
			public bool Top;
			public bool Bottom;
			public bool Radical;
			public bool Actuarial;
			public bool UpDiagonalStrike;
			public bool DownDiagonalStrike;
			public bool HorizontalStrike;
			public bool VerticalStrike;

			public NotationSet(string value)
			{
				foreach(string item in value.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
				{
					switch(item)
					{
						case "longdiv": LongDiv = true; break;
						case "circle": Circle = true; break;
						case "box": Box = true; break;
						case "roundedbox": RoundedBox = true; break;
						case "left": Left = true; break;
						case "right": Right = true; break;
						case "top": Top = true; break;
						case "bottom": Bottom = true; break;
						case "radical": Radical = true; break;
						case "actuarial": Actuarial = true; break;
						case "updiagonalstrike": UpDiagonalStrike = true; break;
						case "downdiagonalstrike": DownDiagonalStrike = true; break;
						case "horizontalstrike": HorizontalStrike = true; break;
						case "verticalstrike": VerticalStrike = true; break;
					}
				}
			}
		}
	}
}
