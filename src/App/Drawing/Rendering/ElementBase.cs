using System;
using System.Collections;
using System.Xml;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// An element of a formula. It reads its attributes and its child elements from the reader it
	/// is created on; the attributes it does not set are taken from the element around it (or from
	/// the parser's font state at the top), so mstyle and the token attributes reach what they
	/// enclose.
	/// </summary>
	internal class ElementBase : MathAttributeSet
	{
		public enum InheritanceScope
		{
			None,
			Children
		}

		private MathMlParser parser;
		private string name = "";
		private ArrayList nodes = new ArrayList();
		private InheritanceScope inheritance = InheritanceScope.None;
		protected BooleanAttribute isStretchy;
		private AlignAttr columnAlign;
		private AlignAttr rowAlign;

		public ElementBase(MathMlParser parser) : base(parser)
		{
			this.parser = parser;
			Init();
		}

		public ElementBase(MathMlParser parser, MathMlEntityReader reader) : base(parser)
		{
			this.parser = parser;
			name = reader.LocalName;
			Init();
			reader.MoveToElement();
			bool empty = reader.IsEmptyElement;
			ReadAttributes(reader);
			reader.MoveToElement();
			if(!empty)
				ReadContents(reader);
		}

		/// <summary>
		/// The element for the node the reader stands on; null for text, comments and the like.
		/// An element MathML does not know is skipped with a warning.
		/// </summary>
		public static ElementBase Create(MathMlEntityReader reader, MathMlParser parser)
		{
			if(reader.NodeType != XmlNodeType.Element)
				return null;
			switch(reader.LocalName)
			{
				case "mi":
				case "mn":
				case "mtext":
				case "ms":
				case "mspace":
					return new TokenElement(parser, reader);
				case "mo":
					return new OperatorElement(parser, reader);
				case "mrow":
				case "mstyle":
				case "merror":
				case "mpadded":
				case "mphantom":
				case "semantics":
				case "none":
				case "mprescripts":
					return new MathRow(parser, reader);
				case "mfenced":
					return MathRow.CreateFenced(parser, reader);
				case "mfrac":
					return new FractionSpec(parser, reader);
				case "msqrt":
				case "menclose":
					return new EnclosureSpec(parser, reader);
				case "mroot":
					return StackSpec.CreateRoot(parser, reader);
				case "msub":
				case "msup":
				case "msubsup":
				case "mmultiscripts":
					return new StackSpec(parser, reader);
				case "munder":
				case "mover":
				case "munderover":
					return new LimitsModel(parser, reader);
				case "mtable":
					return new Table(parser, reader);
				case "mtr":
				case "mlabeledtr":
					return new TableRow(parser, reader);
				case "mtd":
					return new TableCell(parser, reader);
				case "msline":
					return new RuleElement(parser, reader);
				case "annotation":
				case "annotation-xml":
					SkipElement(reader);
					return null;
			}
			parser.Log.Warnings.Add(new App.Core.Warning("Unknown element (" + reader.LocalName + ")", "MathML", ErrorContext.Create(parser)));
			SkipElement(reader);
			return null;
		}

		/// <summary>
		/// Reads past the element's content, leaving the reader on its end tag as the elements
		/// read leave it.
		/// </summary>
		private static void SkipElement(MathMlEntityReader reader)
		{
			if(reader.IsEmptyElement)
				return;
			int depth = reader.Depth;
			while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Depth != depth))
			{
			}
		}

		protected virtual void Init()
		{
		}

		/// <summary>
		/// Reads the presentation attributes every element may carry; mstyle sets them for all it
		/// encloses.
		/// </summary>
		protected virtual void ReadAttributes(MathMlEntityReader reader)
		{
			while(reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "mathvariant":
						mathVariant = new MathVariant(Parser, reader.Value);
						break;
					case "mathsize":
					case "fontsize":
						fontSize = new FontSizeAttr(Parser, reader.Value, Parser.FontState.FontSize.Value);
						break;
					case "mathcolor":
					case "color":
						color = new ColorAttr(Parser, reader.Value);
						break;
					case "mathbackground":
					case "background":
						backgroundColor = new ColorAttr(Parser, reader.Value);
						break;
					case "fontweight":
						fontWeight = new FontWeight(Parser, reader.Value);
						break;
					case "fontstyle":
						fontStyleValue = new FontStyle2(Parser, reader.Value);
						break;
					case "fontfamily":
						fontFamilyValue = new FontFamilyAttr(Parser, reader.Value);
						break;
					case "displaystyle":
						displayStyle = new BooleanAttribute(Parser, reader.Value);
						break;
					case "scriptlevel":
						scriptLevel = new ScriptLevelAttr(Parser, reader.Value);
						break;
					case "scriptsizemultiplier":
						scriptSizeMultiplier = new LengthAttribute(Parser, reader.Value);
						break;
					case "scriptminsize":
						minimumSize = new LengthAttribute(Parser, reader.Value);
						break;
					case "columnalign":
					case "rowalign":
						if(reader.Name == "columnalign")
							columnAlign = new AlignAttr(Parser, reader.Value, reader.Name);
						else
							rowAlign = new AlignAttr(Parser, reader.Value, reader.Name);
						break;
					default:
						ReadAttribute(reader.Name, reader.Value);
						break;
				}
			}
		}

		/// <summary>
		/// An attribute of the element's own kind.
		/// </summary>
		protected virtual void ReadAttribute(string name, string value)
		{
		}

		/// <summary>
		/// Reads the child elements up to the element's end tag.
		/// </summary>
		protected virtual void ReadContents(MathMlEntityReader reader)
		{
			while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals(name)))
			{
				ElementBase element = Create(reader, Parser);
				if(element != null)
					nodes.Add(element);
			}
		}

		/// <summary>
		/// Takes from parent what this element does not set itself, then passes its own on to its
		/// children. Scripts and the parts of an inline fraction are set one script level deeper.
		/// </summary>
		public virtual void Inherit(MathAttributeSet parent)
		{
			if(mathVariant == null) mathVariant = parent.MathVariant;
			if(fontSize == null) fontSize = parent.FontSize;
			if(color == null) color = parent.Color;
			if(fontWeight == null) fontWeight = parent.FontWeight;
			if(fontStyleValue == null) fontStyleValue = parent.FontStyle;
			if(fontFamilyValue == null) fontFamilyValue = parent.FontFamily;
			if(displayStyle == null) displayStyle = parent.DisplayStyle;
			if(scriptSizeMultiplier == null) scriptSizeMultiplier = parent.ScriptSizeMultiplier;
			if(minimumSize == null) minimumSize = parent.MinimumSize;
			if(repetitions == null)
			{
				int level = parent.Repetitions.Value;
				if(scriptLevel != null)
					level = scriptLevel.IsRelative ? level + scriptLevel.Value : scriptLevel.Value;
				repetitions = new IntegerAttribute(Parser, Math.Max(level, 0).ToString());
			}
			for(int index = 0; index < nodes.Count; index++)
			{
				ElementBase child = nodes[index] as ElementBase;
				if(child != null)
					child.Inherit(this);
			}
		}

		/// <summary>
		/// Sets a child out of display style and, when deeper, one script level deeper, as scripts
		/// are set.
		/// </summary>
		protected void SetAsScript(ElementBase child, bool deeper)
		{
			if(child == null)
				return;
			if(deeper && child.scriptLevel == null)
				child.scriptLevel = new ScriptLevelAttr(Parser, "+1");
			if(child.displayStyle == null)
				child.displayStyle = new BooleanAttribute(Parser, "false");
		}

		/// <summary>
		/// The child at index, or an empty row (with a warning) when the element has fewer.
		/// </summary>
		protected ElementBase GetPart(int index)
		{
			if(index < nodes.Count)
				return nodes[index] as ElementBase;
			Loader.AddWarning("Missing argument of <" + name + ">");
			MathRow row = new MathRow(Parser);
			nodes.Add(row);
			return row;
		}

		public string Name
		{
			get { return name; }
		}

		public ArrayList Nodes
		{
			get { return nodes; }
		}

		public InheritanceScope Inheritance
		{
			get { return inheritance; }
			set { inheritance = value; }
		}

		public MathMlParser Parser
		{
			get { return parser; }
		}

		public XmlLoader Loader
		{
			get { return parser; }
		}

		/// <summary>
		/// Operators stretch to the content beside them when set.
		/// </summary>
		public BooleanAttribute IsStretchy
		{
			get
			{
				if(isStretchy == null)
					isStretchy = new BooleanAttribute(parser, "false");
				return isStretchy;
			}
			set { isStretchy = value; }
		}

		/// <summary>
		/// The alignment across of a table's, a row's or a cell's columns.
		/// </summary>
		public AlignAttr ColumnAlign
		{
			get { return columnAlign != null ? columnAlign : columnAlign = new AlignAttr(parser, "", "columnalign"); }
		}

		/// <summary>
		/// The alignment down of a table's, a row's or a cell's rows.
		/// </summary>
		public AlignAttr RowAlign
		{
			get { return rowAlign != null ? rowAlign : rowAlign = new AlignAttr(parser, "", "rowalign"); }
		}

		public static ErrorContext CreateContext(ElementBase element)
		{
			return ErrorContext.Create(element.Loader, element.Name);
		}
	}
}
