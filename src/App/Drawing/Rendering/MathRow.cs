using System;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// Elements set side by side: mrow, mstyle and the other containers that only group, and the
	/// row the parser wraps around several top-level elements.
	/// </summary>
	internal class MathRow : ElementBase
	{
		public MathRow(MathMlParser parser) : base(parser)
		{
		}

		public MathRow(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
		}

		protected override void Init()
		{
			// mstyle passes its attributes to everything inside it.
			if(Name == "mstyle")
				Inheritance = InheritanceScope.Children;
			base.Init();
		}

		public ArrayList Contents
		{
			get { return Nodes; }
			set
			{
				Nodes.Clear();
				Nodes.AddRange(value);
			}
		}

		/// <summary>
		/// An operator first in a row of several is a prefix, last a postfix, else infix.
		/// </summary>
		public override void Inherit(MathAttributeSet parent)
		{
			for(int index = 0; index < Nodes.Count && Nodes.Count > 1; index++)
			{
				OperatorElement op = Nodes[index] as OperatorElement;
				if(op != null)
					op.Form = index == 0 ? OperatorElement.OperatorForm.Prefix : index == Nodes.Count - 1 ? OperatorElement.OperatorForm.Postfix : OperatorElement.OperatorForm.Infix;
			}
			base.Inherit(parent);
		}

		/// <summary>
		/// mfenced as the row it stands for: the open fence, the children with a separator between
		/// each two, and the close fence, all stretchy operators.
		/// </summary>
		public static MathRow CreateFenced(MathMlParser parser, MathMlEntityReader reader)
		{
			FencedRow fenced = new FencedRow(parser, reader);
			MathRow row = new MathRow(parser);
			row.color = fenced.color;
			row.mathVariant = fenced.mathVariant;
			row.backgroundColor = fenced.backgroundColor;
			string separators = fenced.Comma.Value.Replace(" ", "");
			if(fenced.Open.Value.Length > 0)
				row.Nodes.Add(new OperatorElement(parser, fenced.Open.Value, true));
			for(int index = 0; index < fenced.Nodes.Count; index++)
			{
				if(index > 0 && separators.Length > 0)
					row.Nodes.Add(new OperatorElement(parser, separators[Math.Min(index - 1, separators.Length - 1)].ToString(), false));
				row.Nodes.Add(fenced.Nodes[index]);
			}
			if(fenced.Close.Value.Length > 0)
				row.Nodes.Add(new OperatorElement(parser, fenced.Close.Value, true));
			return row;
		}

		/// <summary>
		/// The mfenced element as read, with its open, close and separators attributes.
		/// </summary>
		private class FencedRow : MathRow
		{
			public FencedRow(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
			{
			}

			protected override void ReadAttribute(string name, string value)
			{
				switch(name)
				{
					case "open":
						open = new StringAttribute(Parser, value);
						break;
					case "close":
						close = new StringAttribute(Parser, value);
						break;
					case "separators":
						comma = new StringAttribute(Parser, value);
						break;
				}
			}
		}
	}
}
