/*
 * Holds the presentation attributes of one MathML element as attribute objects that are created
 * lazily and bound to a shared MathMlParser. The first time a getter is read, it builds its
 * attribute from the parser and, for many properties, a default text value. It caches that
 * instance in the protected backing field and returns it on later reads. A setter replaces the
 * cached instance outright, and assigning null makes the next read build a fresh default. Only
 * DisplayStyle takes its default from parser state, and it reads that state on its first read
 * rather than at construction.
 */
using Core.Xml;
namespace App.Drawing.Rendering;
internal class MathAttributeSet
{
	/// <summary>
	/// Every attribute constructor receives this parser. It is stored without a null check, and
	/// only the DisplayStyle getter dereferences it here, so a null parser throws
	/// NullReferenceException there while the other getters pass null on to their constructors.
	/// </summary>
	private MathMlParser parser;

	/// <summary>
	/// The backing fields are protected so subclasses can read or replace them directly. Each stays
	/// null until its property is read or assigned, so code that reads a field instead of its
	/// property must handle null.
	/// </summary>
	protected MathVariant mathVariant;

	protected FontSizeAttr fontSize;

	protected ColorAttr color;

	protected ColorAttr backgroundColor;

	protected FontWeight fontWeight;

	protected FontStyle2 fontStyleValue;

	protected FontFamilyAttr fontFamilyValue;

	protected BooleanAttribute displayStyle;

	protected IntegerAttribute repetitions;

	protected LengthAttribute scriptSizeMultiplier;

	protected LengthAttribute minimumSize;

	protected StringAttribute open;

	protected StringAttribute close;

	protected StringAttribute comma;

	protected LengthAttribute spaceOneEighteenth;

	protected LengthAttribute spaceOneNinth;

	protected LengthAttribute spaceOneSixth;

	protected LengthAttribute spaceTwoNinths;

	protected LengthAttribute spaceFiveEighteenths;

	protected LengthAttribute spaceOneThird;

	protected LengthAttribute spaceSevenEighteenths;

	protected ScriptLevelAttr scriptLevel;

	protected ListAttr columns;

	protected ListAttr rows;

	protected BooleanAttribute symmetric;

	protected SpaceAttr spaceWidth;

	protected SpaceAttr spaceLspace;

	protected SpaceAttr spaceHeight;

	protected SpaceAttr spaceDepth;

	protected SizeAttr width;

	protected SizeAttr height;

	protected SizeAttr mathSize;

	protected SpacingAttr spacing;

	protected AlignAttr alignment;

	protected LineAttr lineThickness;

	protected BorderAttr border;

	protected MarkupAttr markup;

	protected SymbolAttr symbol;

	protected LinkAttr link;

	protected LinkAttr linkTarget;

	protected OffsetAttr offset;

	protected ColorTextAttr colorText;

	protected BooleanAttribute accent;

	protected BooleanAttribute fence;

	protected ScriptAttr script;

	protected SizeAttr scriptSize;

	protected PositionAttr position;

	protected PositionAttr anchor;

	protected StringAttribute quote;

	protected StringAttribute quoteClose;

	protected LengthAttribute rotation;

	protected LengthAttribute translation;

	protected ExtraAttr extra;

	public MathVariant MathVariant
	{
		get
		{
			if (mathVariant == null)
			{
				mathVariant = new MathVariant(parser);
			}
			return mathVariant;
		}
		set
		{
			mathVariant = value;
		}
	}

	public FontSizeAttr FontSize
	{
		get
		{
			if (fontSize == null)
			{
				// The extra true argument is passed to FontSizeAttr unchanged along with the
				// "10pt" default text.
				fontSize = new FontSizeAttr(parser, "10pt", true);
			}
			return fontSize;
		}
		set
		{
			fontSize = value;
		}
	}

	public ColorAttr Color
	{
		get
		{
			if (color == null)
			{
				color = new ColorAttr(parser, "black");
			}
			return color;
		}
		set
		{
			color = value;
		}
	}

	public ColorAttr BackgroundColor
	{
		get
		{
			// Unlike Color, which defaults to "black", the background color gets no default text
			// and is built from the parser alone.
			if (backgroundColor == null)
			{
				backgroundColor = new ColorAttr(parser);
			}
			return backgroundColor;
		}
		set
		{
			backgroundColor = value;
		}
	}

	public FontWeight FontWeight
	{
		get
		{
			if (fontWeight == null)
			{
				fontWeight = new FontWeight(parser);
			}
			return fontWeight;
		}
		set
		{
			fontWeight = value;
		}
	}

	public FontStyle2 FontStyle
	{
		get
		{
			if (fontStyleValue == null)
			{
				fontStyleValue = new FontStyle2(parser);
			}
			return fontStyleValue;
		}
		set
		{
			fontStyleValue = value;
		}
	}

	public FontFamilyAttr FontFamily
	{
		get
		{
			if (fontFamilyValue == null)
			{
				fontFamilyValue = new FontFamilyAttr(parser);
			}
			return fontFamilyValue;
		}
		set
		{
			fontFamilyValue = value;
		}
	}

	public BooleanAttribute DisplayStyle
	{
		get
		{
			if (displayStyle == null)
			{
				// Any nonzero Display value on the parser yields "true" and zero yields "false".
				// The choice is made once, on the first read, so a later change to the parser's
				// Display value does not alter an attribute that is already cached.
				displayStyle = ((parser.Display.Value != 0) ? new BooleanAttribute(parser, "true") : new BooleanAttribute(parser, "false"));
			}
			return displayStyle;
		}
		set
		{
			displayStyle = value;
		}
	}

	public IntegerAttribute Repetitions
	{
		get
		{
			if (repetitions == null)
			{
				// A count of "0" together with the 0.71 multiplier below means an unscaled size in
				// a computation that multiplies once per repetition, as
				// MathFontSpec.ComputeMaxSize does with members of the same names.
				repetitions = new IntegerAttribute(parser, "0");
			}
			return repetitions;
		}
		set
		{
			repetitions = value;
		}
	}

	public LengthAttribute ScriptSizeMultiplier
	{
		get
		{
			if (scriptSizeMultiplier == null)
			{
				scriptSizeMultiplier = new LengthAttribute(parser, "0.71");
			}
			return scriptSizeMultiplier;
		}
		set
		{
			scriptSizeMultiplier = value;
		}
	}

	public LengthAttribute MinimumSize
	{
		get
		{
			if (minimumSize == null)
			{
				// The "3pt" default acts as a floor on a scaled size: ComputeMaxSize never returns
				// less than the minimum size it reads.
				minimumSize = new LengthAttribute(parser, "3pt");
			}
			return minimumSize;
		}
		set
		{
			minimumSize = value;
		}
	}

	/// <summary>
	/// Open, Close and Comma default to the characters shown. Each getter builds its own instance,
	/// so the three never share one attribute object.
	/// </summary>
	public StringAttribute Open
	{
		get
		{
			if (open == null)
			{
				open = new StringAttribute(parser, "(");
			}
			return open;
		}
		set
		{
			open = value;
		}
	}

	public StringAttribute Close
	{
		get
		{
			if (close == null)
			{
				close = new StringAttribute(parser, ")");
			}
			return close;
		}
		set
		{
			close = value;
		}
	}

	public StringAttribute Comma
	{
		get
		{
			if (comma == null)
			{
				comma = new StringAttribute(parser, ",");
			}
			return comma;
		}
		set
		{
			comma = value;
		}
	}

	/// <summary>
	/// The seven space properties default to eighteenths of an em, rounded to six significant
	/// digits. For example, 0.0555556 is 1/18, 0.111111 is 2/18 and 0.388889 is 7/18.
	/// </summary>
	public LengthAttribute SpaceOneEighteenth
	{
		get
		{
			if (spaceOneEighteenth == null)
			{
				spaceOneEighteenth = new LengthAttribute(parser, "0.0555556em");
			}
			return spaceOneEighteenth;
		}
		set
		{
			spaceOneEighteenth = value;
		}
	}

	public LengthAttribute SpaceOneNinth
	{
		get
		{
			if (spaceOneNinth == null)
			{
				spaceOneNinth = new LengthAttribute(parser, "0.111111em");
			}
			return spaceOneNinth;
		}
		set
		{
			spaceOneNinth = value;
		}
	}

	public LengthAttribute SpaceOneSixth
	{
		get
		{
			if (spaceOneSixth == null)
			{
				spaceOneSixth = new LengthAttribute(parser, "0.166667em");
			}
			return spaceOneSixth;
		}
		set
		{
			spaceOneSixth = value;
		}
	}

	public LengthAttribute SpaceTwoNinths
	{
		get
		{
			if (spaceTwoNinths == null)
			{
				spaceTwoNinths = new LengthAttribute(parser, "0.222222em");
			}
			return spaceTwoNinths;
		}
		set
		{
			spaceTwoNinths = value;
		}
	}

	public LengthAttribute SpaceFiveEighteenths
	{
		get
		{
			if (spaceFiveEighteenths == null)
			{
				spaceFiveEighteenths = new LengthAttribute(parser, "0.277778em");
			}
			return spaceFiveEighteenths;
		}
		set
		{
			spaceFiveEighteenths = value;
		}
	}

	public LengthAttribute SpaceOneThird
	{
		get
		{
			if (spaceOneThird == null)
			{
				spaceOneThird = new LengthAttribute(parser, "0.333333em");
			}
			return spaceOneThird;
		}
		set
		{
			spaceOneThird = value;
		}
	}

	public LengthAttribute SpaceSevenEighteenths
	{
		get
		{
			if (spaceSevenEighteenths == null)
			{
				spaceSevenEighteenths = new LengthAttribute(parser, "0.388889em");
			}
			return spaceSevenEighteenths;
		}
		set
		{
			spaceSevenEighteenths = value;
		}
	}

	public ScriptLevelAttr ScriptLevel
	{
		get
		{
			if (scriptLevel == null)
			{
				// The default script level is the text "1", not zero.
				scriptLevel = new ScriptLevelAttr(parser, "1");
			}
			return scriptLevel;
		}
		set
		{
			scriptLevel = value;
		}
	}

	/// <summary>
	/// Columns and Rows get no default text, and each builds its own ListAttr, so reading one never
	/// creates the other.
	/// </summary>
	public ListAttr Columns
	{
		get
		{
			if (columns == null)
			{
				columns = new ListAttr(parser);
			}
			return columns;
		}
		set
		{
			columns = value;
		}
	}

	public ListAttr Rows
	{
		get
		{
			if (rows == null)
			{
				rows = new ListAttr(parser);
			}
			return rows;
		}
		set
		{
			rows = value;
		}
	}

	public BooleanAttribute Symmetric
	{
		get
		{
			if (symmetric == null)
			{
				symmetric = new BooleanAttribute(parser, "false");
			}
			return symmetric;
		}
		set
		{
			symmetric = value;
		}
	}

	public SpaceAttr SpaceWidth
	{
		get
		{
			if (spaceWidth == null)
			{
				// Each of the four SpaceAttr properties passes the same name to the constructor
				// and to PropertyName. The object initializer runs after the constructor, so
				// PropertyName ends up as that name whatever the constructor does with its
				// argument.
				spaceWidth = new SpaceAttr(parser, "width")
				{
					PropertyName = "width"
				};
			}
			return spaceWidth;
		}
		set
		{
			spaceWidth = value;
		}
	}

	public SpaceAttr SpaceLspace
	{
		get
		{
			if (spaceLspace == null)
			{
				spaceLspace = new SpaceAttr(parser, "lspace")
				{
					PropertyName = "lspace"
				};
			}
			return spaceLspace;
		}
		set
		{
			spaceLspace = value;
		}
	}

	public SpaceAttr SpaceHeight
	{
		get
		{
			if (spaceHeight == null)
			{
				spaceHeight = new SpaceAttr(parser, "height")
				{
					PropertyName = "height"
				};
			}
			return spaceHeight;
		}
		set
		{
			spaceHeight = value;
		}
	}

	public SpaceAttr SpaceDepth
	{
		get
		{
			if (spaceDepth == null)
			{
				spaceDepth = new SpaceAttr(parser, "depth")
				{
					PropertyName = "depth"
				};
			}
			return spaceDepth;
		}
		set
		{
			spaceDepth = value;
		}
	}

	/// <summary>
	/// Width, Height and MathSize are built without default text, unlike ScriptSize, which defaults
	/// to "0.8em".
	/// </summary>
	public SizeAttr Width
	{
		get
		{
			if (width == null)
			{
				width = new SizeAttr(parser);
			}
			return width;
		}
		set
		{
			width = value;
		}
	}

	public SizeAttr Height
	{
		get
		{
			if (height == null)
			{
				height = new SizeAttr(parser);
			}
			return height;
		}
		set
		{
			height = value;
		}
	}

	public SizeAttr MathSize
	{
		get
		{
			if (mathSize == null)
			{
				mathSize = new SizeAttr(parser);
			}
			return mathSize;
		}
		set
		{
			mathSize = value;
		}
	}

	public SpacingAttr Spacing
	{
		get
		{
			if (spacing == null)
			{
				spacing = new SpacingAttr(parser);
			}
			return spacing;
		}
		set
		{
			spacing = value;
		}
	}

	public AlignAttr Alignment
	{
		get
		{
			if (alignment == null)
			{
				alignment = new AlignAttr(parser);
			}
			return alignment;
		}
		set
		{
			alignment = value;
		}
	}

	public LineAttr LineThickness
	{
		get
		{
			if (lineThickness == null)
			{
				lineThickness = new LineAttr(parser);
			}
			return lineThickness;
		}
		set
		{
			lineThickness = value;
		}
	}

	public BorderAttr Border
	{
		get
		{
			if (border == null)
			{
				border = new BorderAttr(parser);
			}
			return border;
		}
		set
		{
			border = value;
		}
	}

	public MarkupAttr Markup
	{
		get
		{
			if (markup == null)
			{
				markup = new MarkupAttr(parser);
			}
			return markup;
		}
		set
		{
			markup = value;
		}
	}

	public SymbolAttr Symbol
	{
		get
		{
			if (symbol == null)
			{
				symbol = new SymbolAttr(parser);
			}
			return symbol;
		}
		set
		{
			symbol = value;
		}
	}

	public LinkAttr Link
	{
		get
		{
			if (link == null)
			{
				link = new LinkAttr(parser);
			}
			return link;
		}
		set
		{
			link = value;
		}
	}

	/// <summary>
	/// LinkTarget is a separate LinkAttr instance from Link, even though both are built the same
	/// way.
	/// </summary>
	public LinkAttr LinkTarget
	{
		get
		{
			if (linkTarget == null)
			{
				linkTarget = new LinkAttr(parser);
			}
			return linkTarget;
		}
		set
		{
			linkTarget = value;
		}
	}

	public OffsetAttr Offset
	{
		get
		{
			if (offset == null)
			{
				offset = new OffsetAttr(parser);
			}
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	public ColorTextAttr ColorText
	{
		get
		{
			if (colorText == null)
			{
				colorText = new ColorTextAttr(parser);
			}
			return colorText;
		}
		set
		{
			colorText = value;
		}
	}

	/// <summary>
	/// Accent and Fence get no default text, unlike Symmetric, which defaults to "false".
	/// </summary>
	public BooleanAttribute Accent
	{
		get
		{
			if (accent == null)
			{
				accent = new BooleanAttribute(parser);
			}
			return accent;
		}
		set
		{
			accent = value;
		}
	}

	public BooleanAttribute Fence
	{
		get
		{
			if (fence == null)
			{
				fence = new BooleanAttribute(parser);
			}
			return fence;
		}
		set
		{
			fence = value;
		}
	}

	public ScriptAttr Script
	{
		get
		{
			if (script == null)
			{
				script = new ScriptAttr(parser);
			}
			return script;
		}
		set
		{
			script = value;
		}
	}

	public SizeAttr ScriptSize
	{
		get
		{
			if (scriptSize == null)
			{
				scriptSize = new SizeAttr(parser, "0.8em");
			}
			return scriptSize;
		}
		set
		{
			scriptSize = value;
		}
	}

	public PositionAttr Position
	{
		get
		{
			if (position == null)
			{
				position = new PositionAttr(parser);
			}
			return position;
		}
		set
		{
			position = value;
		}
	}

	/// <summary>
	/// Anchor builds its own PositionAttr, independent of Position.
	/// </summary>
	public PositionAttr Anchor
	{
		get
		{
			if (anchor == null)
			{
				anchor = new PositionAttr(parser);
			}
			return anchor;
		}
		set
		{
			anchor = value;
		}
	}

	/// <summary>
	/// Quote and QuoteClose both default to a double quote character but are built as separate
	/// instances.
	/// </summary>
	public StringAttribute Quote
	{
		get
		{
			if (quote == null)
			{
				quote = new StringAttribute(parser, "\"");
			}
			return quote;
		}
		set
		{
			quote = value;
		}
	}

	public StringAttribute QuoteClose
	{
		get
		{
			if (quoteClose == null)
			{
				quoteClose = new StringAttribute(parser, "\"");
			}
			return quoteClose;
		}
		set
		{
			quoteClose = value;
		}
	}

	/// <summary>
	/// Rotation and Translation are LengthAttribute instances built without the default text that
	/// the other length properties supply.
	/// </summary>
	public LengthAttribute Rotation
	{
		get
		{
			if (rotation == null)
			{
				rotation = new LengthAttribute(parser);
			}
			return rotation;
		}
		set
		{
			rotation = value;
		}
	}

	public LengthAttribute Translation
	{
		get
		{
			if (translation == null)
			{
				translation = new LengthAttribute(parser);
			}
			return translation;
		}
		set
		{
			translation = value;
		}
	}

	public ExtraAttr Extra
	{
		get
		{
			if (extra == null)
			{
				extra = new ExtraAttr(parser);
			}
			return extra;
		}
		set
		{
			extra = value;
		}
	}

	/// <summary>
	/// Only stores the parser. No attribute object is built until its property is first read.
	/// </summary>
	public MathAttributeSet(MathMlParser parser)
	{
		this.parser = parser;
	}
}
