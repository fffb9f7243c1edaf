using System;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A base with scripts given as subscript/superscript pairs after it (PostScripts) and before
	/// it (PreScripts): msub, msup, msubsup and mmultiscripts, whose &lt;mprescripts/&gt; divides
	/// the two. A missing script of a pair is an empty row. Scripts are set one level deeper.
	/// </summary>
	internal class StackSpec : ElementBase
	{
		private ElementBase baseElement;
		private ArrayList preScripts = new ArrayList();
		private ArrayList postScripts = new ArrayList();

		public StackSpec(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
			baseElement = GetPart(0);
			switch(Name)
			{
				case "msub":
					postScripts.Add(GetPart(1));
					postScripts.Add(new MathRow(parser));
					break;
				case "msup":
					postScripts.Add(new MathRow(parser));
					postScripts.Add(GetPart(1));
					break;
				case "msubsup":
					postScripts.Add(GetPart(1));
					postScripts.Add(GetPart(2));
					break;
				default:
					ArrayList target = postScripts;
					for(int index = 1; index < Nodes.Count; index++)
					{
						ElementBase node = (ElementBase)Nodes[index];
						if(node.Name == "mprescripts")
							target = preScripts;
						else
							target.Add(node);
					}
					break;
			}
			Nodes.Clear();
			Nodes.Add(baseElement);
			Nodes.AddRange(preScripts);
			Nodes.AddRange(postScripts);
		}

		/// <summary>
		/// mroot as a radical over its base with the index as a pre-superscript.
		/// </summary>
		public static StackSpec CreateRoot(MathMlParser parser, MathMlEntityReader reader)
		{
			return new StackSpec(parser, reader, true);
		}

		private StackSpec(MathMlParser parser, MathMlEntityReader reader, bool root) : base(parser, reader)
		{
			baseElement = new EnclosureSpec(parser, GetPart(0));
			preScripts.Add(new MathRow(parser));
			preScripts.Add(GetPart(1));
			Nodes.Clear();
			Nodes.Add(baseElement);
			Nodes.AddRange(preScripts);
		}

		public override void Inherit(MathAttributeSet parent)
		{
			foreach(ElementBase script in preScripts)
				SetAsScript(script, true);
			foreach(ElementBase script in postScripts)
				SetAsScript(script, true);
			base.Inherit(parent);
		}

		public ElementBase Base
		{
			get { return baseElement; }
		}

		public ArrayList PreScripts
		{
			get { return preScripts; }
		}

		public ArrayList PostScripts
		{
			get { return postScripts; }
		}
	}
}
