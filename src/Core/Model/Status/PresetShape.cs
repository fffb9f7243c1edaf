/*
 * Represents a preset drawing shape and its formula, adjust and sizing state. The static parse
 * handlers run while attributes are read: they find the owning shape, store the parsed value in
 * its field, and record it in Attributes. Bind then builds the style parts (stroke, fill, path and
 * so on), inherits from a template found through the enclosing group, and merges attributes into
 * those parts. Render composes the shape transform and draws the parts inside a saved drawing
 * state. GetFactor serves as the measuring context for unitless lengths; it scales them by the
 * shape's size against DefaultWidth, which ApplyBounds updates.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using Reader.Collections;
using Reader.Drawing;
using App.Core;
using App.Drawing.Document;
using Vml.Drawing;
using Publishing;

namespace Core.Model.Status
{
	internal class PresetShape : DrawingElement, IMeasureContext
	{
		/// <summary>
		/// These function codes are stored in each FormulaEntry. Add groups them by how many
		/// arguments the function takes, and a lookup code of 0 means the name is unknown.
		/// </summary>
		public const int Val = 2;
		public const int Sum = 3;
		public const int Product = 4;
		public const int Mid = 5;
		public const int Abs = 6;
		public const int Min = 7;
		public const int Max = 8;
		public const int If = 9;
		public const int Mod = 10;
		public const int Atan2 = 11;
		public const int Sin = 12;
		public const int Cos = 13;
		public const int CosAtan2 = 14;
		public const int SinAtan2 = 15;
		public const int Sqrt = 16;
		public const int SumAngle = 17;
		public const int Ellipse = 18;
		public const int Tan = 19;

		/// <summary>
		/// Maps formula names to the codes above. Both "product" and "prod" map to Product.
		/// </summary>
		private static KeywordTable functionNames;
		private ArrayList adjustValues;
		private CoordinatePair size;
		private CoordinatePair offset;
		internal ExpressionEvaluator LeftLength;
		internal ExpressionEvaluator TopLength;
		internal bool Filled;
		internal bool Stroked;
		internal ExpressionEvaluator PointX;
		internal ExpressionEvaluator PointY;
		internal ExpressionEvaluator InsetLength;
		/// <summary>
		/// Cached by the Template getter once a template has been found.
		/// </summary>
		private PresetShape template;
		private PageOptions2 artwork;
		private double scale;

		public static readonly ParserBase.ParseHandler AdjustHandler;
		public static readonly ParserBase.ParseHandler PositionHandler;
		public static readonly ParserBase.ParseHandler SizeHandler;
		public static readonly ParserBase.ParseHandler StrokedHandler;
		public static readonly ParserBase.ParseHandler FilledHandler;
		public static readonly ParserBase.ParseHandler GuideHandler;

		private PathStyle path;
		private FillStyle fill;
		private StrokeStyle stroke;
		private TextBoxStyle textBox;
		private TextRectStyle textRect;
		private ConnectionStyle connection;
		private HandleStyle handles;
		private GuideList guides;
		private ShapeGroup group;
		private ShapeIdentifier identifier;
		private AffineTransform transform;

		static PresetShape()
		{
			AdjustHandler = new ParserBase.ParseHandler(ParseAdjust);
			PositionHandler = new ParserBase.ParseHandler(ParsePosition);
			SizeHandler = new ParserBase.ParseHandler(ParseSize);
			StrokedHandler = new ParserBase.ParseHandler(ParseStrokedFlag);
			FilledHandler = new ParserBase.ParseHandler(ParseFilledFlag);
			GuideHandler = new ParserBase.ParseHandler(ParseGuide);
			functionNames = new KeywordTable(Ellipse);
			functionNames.Add("val", Val);
			functionNames.Add("sum", Sum);
			functionNames.Add("product", Product);
			functionNames.Add("prod", Product);
			functionNames.Add("mid", Mid);
			functionNames.Add("abs", Abs);
			functionNames.Add("min", Min);
			functionNames.Add("max", Max);
			functionNames.Add("if", If);
			functionNames.Add("mod", Mod);
			functionNames.Add("atan2", Atan2);
			functionNames.Add("sin", Sin);
			functionNames.Add("cos", Cos);
			functionNames.Add("cosatan2", CosAtan2);
			functionNames.Add("sinatan2", SinAtan2);
			functionNames.Add("sqrt", Sqrt);
			functionNames.Add("sumangle", SumAngle);
			functionNames.Add("ellipse", Ellipse);
			functionNames.Add("tan", Tan);
		}

		/// <summary>
		/// Consulted only while size or offset is null. In that case the getters copy the group's
		/// value into the field; Bind clears the flag when the element sets the value itself.
		/// </summary>
		private bool inheritSize = true;
		private bool inheritOffset = true;
		private ArrayList formulas = new ArrayList();
		/// <summary>
		/// These stay at 100 until ApplyBounds sees a positive extent. GetFactor divides by them.
		/// </summary>
		public double DefaultWidth = 100d;
		public double DefaultHeight = 100d;

		public PresetShape(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
			// Constructor defaults: position and guide point start at unitless zero, the shape is
			// both filled and stroked, and the inset is 0.75pt.
			LeftLength = new ExpressionEvaluator(0d, LengthUnit.None);
			TopLength = new ExpressionEvaluator(0d, LengthUnit.None);
			Filled = true;
			Stroked = true;
			PointX = new ExpressionEvaluator(0d, LengthUnit.None);
			PointY = new ExpressionEvaluator(0d, LengthUnit.None);
			Adjust = new ArrayList();
			InsetLength = new ExpressionEvaluator(0.75, LengthUnit.Point);
		}

		public PresetShape()
		{
		}

		/// <summary>
		/// Rotates the bounds about their centre, using Scale as the angle argument. A zero or
		/// negative width first moves Right by the inset, and a zero or negative height moves Top
		/// by the inset, both measured in points. The rotated bounds are then copied back into the
		/// bounds.
		/// </summary>
		public override void ApplyBounds(BoundingBox bounds)
		{
			base.ApplyBounds(bounds);
			// The centre comes from the bounds before the inset is applied. For example, Left 0
			// and Right 200 give a centre x of 100.
			AffineTransform rotation = AffineTransform.CreateRotationAbout(scale, bounds.Left / 2d + bounds.Right / 2d, bounds.Top / 2d + bounds.Bottom / 2d);
			if (bounds.Width <= 0d)
			{
				bounds.Right += InsetLength.GetLength(LengthUnit.Point, this);
			}
			if (bounds.Height <= 0d)
			{
				bounds.Top += InsetLength.GetLength(LengthUnit.Point, this);
			}
			bounds.CopyFrom(rotation.Transform(new BoundsTransform(bounds)).Bounds);
			// Defaults change only for a positive extent; they feed the point-to-None factor in
			// GetFactor.
			if (bounds.Width > 0d)
			{
				DefaultWidth = bounds.Width;
			}
			if (bounds.Height > 0d)
			{
				DefaultHeight = bounds.Height;
			}
		}

		/// <summary>
		/// Precondition: the node or one of its ancestors is a PresetShape. After the walk, node is
		/// that shape, so the attribute is recorded on the shape itself.
		/// </summary>
		private static void ParseAdjust(XmlTokenReader token, AttributeParser context, StyleTarget node)
		{
			PresetShape shape;
			int pos = 0;
			while ((shape = node as PresetShape) == null)
			{
				node = node.Parent;
			}
			CssString text = token.CurrentValue;
			ArrayList values = new ArrayList();
			bool first = true;
			// The first value is read without a leading comma; each later one needs a comma before
			// it. A value that fails to parse becomes unitless zero, so "5,,7" yields three
			// values: 5, 0 and 7.
			while (first || text.SkipChar(',', ref pos))
			{
				first = false;
				ExpressionEvaluator value = CssParser.ParseLength(token.CurrentValue, ref pos);
				if (value == null)
				{
					value = new ExpressionEvaluator(0d, LengthUnit.None);
				}
				values.Add(value);
			}
			// If any text is left over after the last value, the input is reported and Adjust
			// keeps its previous value.
			if (pos != text.Length)
			{
				AttributeParser.ReportInvalidValue(token, context, node);
				return;
			}
			if (values.Count == 0)
			{
				shape.Adjust = null;
				return;
			}
			shape.Adjust = values;
			node.Attributes.Add(token.CurrentName, new AdjustList(shape.Adjust));
		}

		/// <summary>
		/// Unlike ParseAdjust, this handler does not walk up the tree; node itself must be the
		/// shape. Both lengths are read one after the other from the same position.
		/// </summary>
		private static void ParsePosition(XmlTokenReader token, AttributeParser context, StyleTarget node)
		{
			int pos = 0;
			PresetShape shape = node as PresetShape;
			shape.LeftLength = CssParser.ParseLength(token.CurrentValue, ref pos);
			if (shape.LeftLength == null)
			{
				AttributeParser.ReportInvalidValue(token, context, node);
				return;
			}
			shape.TopLength = CssParser.ParseLength(token.CurrentValue, ref pos);
			if (shape.TopLength == null)
			{
				AttributeParser.ReportInvalidValue(token, context, node);
				return;
			}
			node.Attributes.Add(token.CurrentName, new CoordinatePair(shape.LeftLength, shape.TopLength));
		}

		/// <summary>
		/// Setting the size field directly means the Size getter no longer falls back to the
		/// group's size.
		/// </summary>
		private static void ParseSize(XmlTokenReader token, AttributeParser context, StyleTarget node)
		{
			int pos = 0;
			CoordinatePair pair = CoordinatePair.ParsePair(token.CurrentValue, ref pos);
			if (pair == null)
			{
				AttributeParser.ReportInvalidValue(token, context, node);
				return;
			}
			((PresetShape)node).size = pair;
			node.Attributes.Add(token.CurrentName, pair);
		}

		private static void ParseStrokedFlag(XmlTokenReader token, AttributeParser context, StyleTarget node)
		{
			int pos = 0;
			// Parse writes straight into the Stroked field through its out parameter. The
			// attribute is recorded only when parsing succeeds.
			if (BooleanLookup.Parse(token.CurrentValue, ref pos, out ((PresetShape)node).Stroked))
			{
				if (((PresetShape)node).Stroked)
				{
					// The TrueId/FalseId ids pair with the "true"/"false" text; keep them matched with
					// ParseFilledFlag.
					node.Attributes.Add(token.CurrentName, new KeywordValue(BooleanLookup.TrueId, "true"));
					return;
				}
				node.Attributes.Add(token.CurrentName, new KeywordValue(BooleanLookup.FalseId, "false"));
				return;
			}
			AttributeParser.ReportInvalidValue(token, context, node);
		}

		public static void ParseFilledFlag(XmlTokenReader token, AttributeParser context, StyleTarget node)
		{
			int pos = 0;
			if (BooleanLookup.Parse(token.CurrentValue, ref pos, out ((PresetShape)node).Filled))
			{
				if (((PresetShape)node).Filled)
				{
					node.Attributes.Add(token.CurrentName, new KeywordValue(BooleanLookup.TrueId, "true"));
					return;
				}
				node.Attributes.Add(token.CurrentName, new KeywordValue(BooleanLookup.FalseId, "false"));
				return;
			}
			AttributeParser.ReportInvalidValue(token, context, node);
		}

		/// <summary>
		/// Walks the same way as ParseAdjust, so the node or one of its ancestors must be a
		/// PresetShape.
		/// </summary>
		private static PresetShape FindOwner(StyleTarget node)
		{
			PresetShape shape;
			while ((shape = node as PresetShape) == null)
			{
				node = node.Parent;
			}
			return shape;
		}

		/// <summary>
		/// The attribute goes onto the owning shape's Attributes, not onto the node that carried
		/// it.
		/// </summary>
		private static void ParseGuide(XmlTokenReader token, AttributeParser context, StyleTarget node)
		{
			int pos = 0;
			PresetShape shape = FindOwner(node);
			shape.PointX = CssParser.ParseLength(token.CurrentValue, ref pos);
			if (shape.PointX == null)
			{
				AttributeParser.ReportInvalidValue(token, context, node);
				return;
			}
			shape.PointY = CssParser.ParseLength(token.CurrentValue, ref pos);
			if (shape.PointY == null)
			{
				AttributeParser.ReportInvalidValue(token, context, node);
				return;
			}
			shape.Attributes.Add(token.CurrentName, new CoordinatePair(shape.PointX, shape.PointY));
		}

		/// <summary>
		/// This handler takes an XmlReader and warns through the context, unlike the token-based
		/// handlers above.
		/// </summary>
		public static void ParseInset(XmlReader reader, AttributeParser context, StyleTarget node, ElementDefinition name)
		{
			int pos = 0;
			ExpressionEvaluator inset = CssParser.ParseLength((CssString)reader.Value, ref pos);
			if (inset == null)
			{
				context.Warn("Invalid value of attribute '" + name + "':", reader.Value);
				return;
			}
			(node as PresetShape).InsetLength = inset;
			node.Attributes.Add(name, inset);
		}

		/// <summary>
		/// Unlike FindOwner, this stops at the root and returns null when no PresetShape is found.
		/// </summary>
		public static PresetShape FindShape(StyleTarget node)
		{
			PresetShape shape = null;
			while (node != null && (shape = node as PresetShape) == null)
			{
				node = node.Parent;
			}
			return shape;
		}

		/// <summary>
		/// Reads through FormulaList, so while this shape has no formulas of its own it indexes the
		/// template's list. An index past the end returns null.
		/// </summary>
		public FormulaArg this[int index]
		{
			get
			{
				if (index >= FormulaList.Count)
				{
					return null;
				}
				return (FormulaArg)FormulaList[index];
			}
		}

		/// <summary>
		/// The name is looked up to get a function code. Code 0 means an unknown name, and that
		/// formula is silently dropped. The code then decides how many arguments are read: one, two
		/// or three. For example, "sum" gives code 3, so three arguments are read.
		/// </summary>
		public void Add(CssString formula)
		{
			int pos = 0;
			StringBuilder name = CssParser.ParseIdentifier(formula, ref pos);
			int function;
			if ((function = functionNames.Lookup(name, 0, name.Length).Code) == 0)
			{
				return;
			}
			FormulaArg first, second, third;
			switch (function)
			{
				case Val:
				case Abs:
				case Sqrt:
					first = ArgumentReader.ReadArgument(formula, ref pos);
					// Added to this shape's own list, never to the template's list that FormulaList
					// returns while the own list is empty.
					formulas.Add(new FormulaEntry(first, null, null, function));
					return;
				case Mid:
				case Min:
				case Max:
				case Atan2:
				case Sin:
				case Cos:
				case Tan:
					first = ArgumentReader.ReadArgument(formula, ref pos);
					second = ArgumentReader.ReadArgument(formula, ref pos);
					formulas.Add(new FormulaEntry(first, second, null, function));
					return;
				case Sum:
				case Product:
				case If:
				case Mod:
				case CosAtan2:
				case SinAtan2:
				case SumAngle:
				case Ellipse:
					first = ArgumentReader.ReadArgument(formula, ref pos);
					second = ArgumentReader.ReadArgument(formula, ref pos);
					third = ArgumentReader.ReadArgument(formula, ref pos);
					formulas.Add(new FormulaEntry(first, second, third, function));
					return;
				default:
					return;
			}
		}

		public FillStyle Fill
		{
			get { return fill; }
			set { fill = value; }
		}

		public ConnectionStyle Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		internal PathStyle Path
		{
			get { return path; }
			set { path = value; }
		}

		internal StrokeStyle Stroke
		{
			get { return stroke; }
			set { stroke = value; }
		}

		internal TextBoxStyle TextBox
		{
			get { return textBox; }
			set { textBox = value; }
		}

		internal TextRectStyle TextRect
		{
			get { return textRect; }
			set { textRect = value; }
		}

		internal HandleStyle Handles
		{
			get { return handles; }
			set { handles = value; }
		}

		/// <summary>
		/// Finds the nearest ancestor whose Name is reference-equal to Group and caches it. A null
		/// result is not cached, so the search runs again on the next call.
		/// </summary>
		public ShapeGroup GroupParent
		{
			get
			{
				if (group != null)
				{
					return group;
				}
				for (StyleTarget node = Parent; node != null; node = node.Parent)
				{
					if (ReferenceEquals(node.Name, AttributeNames.Group))
					{
						group = (ShapeGroup)node;
						break;
					}
				}
				return group;
			}
		}

		/// <summary>
		/// A template needs both an enclosing group and a Type attribute. The type text is resolved
		/// through the group's FindTemplate.
		/// </summary>
		public PresetShape Template
		{
			get
			{
				if (template != null)
				{
					return template;
				}
				if (GroupParent != null)
				{
					if (Attributes[AttributeNames.Type] != null)
					{
						return template = GroupParent.FindTemplate(Attributes[AttributeNames.Type].ToString());
					}
					return null;
				}
				return null;
			}
		}

		public ShapeIdentifier Identifier
		{
			get { return identifier; }
			set { identifier = value; }
		}

		/// <summary>
		/// When size is unset and inheritance is on, the group's size is copied into the field, so
		/// later calls return it without looking again.
		/// </summary>
		public virtual CoordinatePair Size
		{
			get
			{
				if (size == null)
				{
					if (GroupParent != null && inheritSize)
					{
						return size = GroupParent.Size;
					}
					return null;
				}
				return size;
			}
			set { size = value; }
		}

		public virtual CoordinatePair Offset
		{
			get
			{
				if (offset == null)
				{
					if (GroupParent != null && inheritOffset)
					{
						return offset = GroupParent.Offset;
					}
					return null;
				}
				return offset;
			}
			set { offset = value; }
		}

		/// <summary>
		/// Computed once from Offset, Size and the group's bounds; if that gives null, the group's
		/// transform is used instead. Render assigns a new value on every call.
		/// </summary>
		public virtual AffineTransform Transform
		{
			get
			{
				if (transform != null)
				{
					return transform;
				}
				if ((transform = ShapeTransforms.CreateTransform(Offset, Size, GroupParent.Bounds)) == null)
				{
					return transform = group.Transform;
				}
				return transform;
			}
			set { transform = value; }
		}

		public PageOptions2 Artwork
		{
			get { return artwork; }
			set { artwork = value; }
		}

		/// <summary>
		/// Returns this shape's own list if it is non-empty. Otherwise it returns the template's
		/// FormulaList, which can itself fall back to that template's own template. With no
		/// template it returns the empty own list.
		/// </summary>
		public ArrayList FormulaList
		{
			get
			{
				if (formulas.Count != 0)
				{
					return formulas;
				}
				if (Template != null)
				{
					return Template.FormulaList;
				}
				return formulas;
			}
			set { formulas = value; }
		}

		public ArrayList Adjust
		{
			get
			{
				// Null and empty both fall back to the template, when there is one.
				if (Template == null)
				{
					return adjustValues;
				}
				if (adjustValues == null)
				{
					// This returns the template's raw field rather than its Adjust property, so
					// the fallback goes only one level deep.
					return Template.adjustValues;
				}
				if (adjustValues.Count == 0)
				{
					return Template.adjustValues;
				}
				return adjustValues;
			}
			set { adjustValues = value; }
		}

		public GuideList Guides
		{
			get { return guides; }
			set { guides = value; }
		}

		/// <summary>
		/// Every part starts as a fresh default. Shape type definitions stop at that point. Other
		/// shapes inherit attributes from their template and get offset (0,0) and size (1000,1000)
		/// if those are still unset. They then apply their attributes, bind their child parts and
		/// apply the attributes again.
		/// </summary>
		internal virtual void Bind()
		{
			stroke = new StrokeStyle();
			fill = new FillStyle();
			connection = new ConnectionStyle();
			textBox = new TextBoxStyle();
			textRect = new TextRectStyle();
			path = new PathStyle();
			handles = new HandleStyle();
			if (Name.Equals(AttributeNames.ShapeType))
			{
				return;
			}
			InheritAttributes(Template);
			if (offset == null)
			{
				offset = new CoordinatePair(new Coordinate(0d), new Coordinate(0d));
			}
			if (size == null)
			{
				size = new CoordinatePair(new Coordinate(1000d), new Coordinate(1000d));
			}
			// This first pass merges attributes into the default parts. Where the element sets
			// offset or size itself, it also turns off inheritance for that value.
			foreach (DictionaryEntry entry in Attributes)
			{
				switch (((ElementDefinition)entry.Key).Id)
				{
					case 106:
						identifier = (ShapeIdentifier)entry.Value;
						break;
					case 137:
						offset = (CoordinatePair)entry.Value;
						inheritOffset = false;
						break;
					case 139:
						size = (CoordinatePair)entry.Value;
						inheritSize = false;
						break;
					case 223:
					case 226:
					case 699:
						MergeAttribute(fill, entry);
						break;
					case 436:
					case 573:
					case 581:
					case 583:
					case 698:
						MergeAttribute(stroke, entry);
						break;
					case 464:
					case 641:
						MergeAttribute(path, entry);
						break;
				}
			}
			// Recognised children replace the default parts and are bound at once. The guide list
			// is stored without binding.
			foreach (DrawingElement child in Children)
			{
				switch (child.Name.Id)
				{
					case 134217951:
						fill = (FillStyle)child;
						fill.Bind(this);
						break;
					case 134218037:
						handles = (HandleStyle)child;
						handles.Bind(this);
						break;
					case 134218192:
						path = (PathStyle)child;
						path.Bind(this);
						break;
					case 134218261:
						connection = (ConnectionStyle)child;
						connection.Bind(this);
						break;
					case 134218301:
						stroke = (StrokeStyle)child;
						stroke.Bind(this);
						break;
					case 134218313:
						guides = (GuideList)child;
						break;
					case 134218340:
						textRect = (TextRectStyle)child;
						textRect.Bind(this);
						break;
					case 134218341:
						textBox = (TextBoxStyle)child;
						textBox.Bind(this);
						break;
				}
			}
			// The second pass merges the attributes into any parts that children replaced.
			// MergeAttribute adds only entries a part lacks, so a child's own values win.
			foreach (DictionaryEntry entry in Attributes)
			{
				switch (((ElementDefinition)entry.Key).Id)
				{
					case 106:
						identifier = (ShapeIdentifier)entry.Value;
						break;
					case 137:
						offset = (CoordinatePair)entry.Value;
						break;
					case 139:
						size = (CoordinatePair)entry.Value;
						break;
					case 223:
					case 226:
					case 699:
						MergeAttribute(fill, entry);
						break;
					case 436:
					case 573:
					case 581:
					case 583:
					case 698:
						MergeAttribute(stroke, entry);
						break;
					case 464:
					case 641:
						MergeAttribute(path, entry);
						break;
				}
			}
			// Every part except textRect is bound again here, including parts already bound in the
			// child loop. textRect is bound only when it came from a child.
			stroke.Bind(this);
			fill.Bind(this);
			connection.Bind(this);
			textBox.Bind(this);
			path.Bind(this);
			handles.Bind(this);
			if (textRect.HasTextRect)
			{
				Connection.Enabled = false;
			}
		}

		/// <summary>
		/// Only a unitless style value counts. Anything else gives NaN, which ComputeBounds treats
		/// as not set.
		/// </summary>
		protected virtual double Left
		{
			get
			{
				if (Style.GetValue(AttributeNames.Left) != null && ((ILengthValue)Style.GetValue(AttributeNames.Left)).Unit == LengthUnit.None)
				{
					return ((ILengthValue)Style.GetValue(AttributeNames.Left)).Number;
				}
				return double.NaN;
			}
		}

		protected virtual double Top
		{
			get
			{
				if (Style.GetValue(AttributeNames.Top) != null && ((ILengthValue)Style.GetValue(AttributeNames.Top)).Unit == LengthUnit.None)
				{
					return ((ILengthValue)Style.GetValue(AttributeNames.Top)).Number;
				}
				return double.NaN;
			}
		}

		/// <summary>
		/// Width and Height are also NaN when the group is Default.
		/// </summary>
		protected virtual double Width
		{
			get
			{
				if (Style.GetValue(AttributeNames.Width) != null && ((ILengthValue)Style.GetValue(AttributeNames.Width)).Unit == LengthUnit.None && !GroupParent.Default)
				{
					return ((ILengthValue)Style.GetValue(AttributeNames.Width)).Number;
				}
				return double.NaN;
			}
		}

		protected virtual double Height
		{
			get
			{
				if (Style.GetValue(AttributeNames.Height) != null && ((ILengthValue)Style.GetValue(AttributeNames.Height)).Unit == LengthUnit.None && !GroupParent.Default)
				{
					return ((ILengthValue)Style.GetValue(AttributeNames.Height)).Number;
				}
				return double.NaN;
			}
		}

		public double Scale
		{
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>
		/// Maps the shape's own coordinate space (Offset to Offset+Size) onto the style rectangle.
		/// -1 marks a width or height that is missing; in that case the space is mapped onto the
		/// group's coordinate space instead. For example, with Offset (0,0), Size (1000,1000) and
		/// style left 10, top 20, width 100, height 50, the box 0,0–1000,1000 maps onto
		/// 10,20–110,70.
		/// </summary>
		protected AffineTransform ComputeBounds()
		{
			double left = 0d;
			double top = 0d;
			double width = -1d;
			double height = -1d;
			if (!double.IsNaN(Left))
			{
				left = Left;
			}
			if (!double.IsNaN(Top))
			{
				top = Top;
			}
			if (!double.IsNaN(Width))
			{
				width = Width;
			}
			if (!double.IsNaN(Height))
			{
				height = Height;
			}
			BoundingBox source = new BoundingBox(Offset.MeasureX(), Offset.MeasureY(), Size.MeasureX() + Offset.MeasureX(), Size.MeasureY() + Offset.MeasureY());
			BoundingBox target = new BoundingBox(left, top, left + width, top + height);
			if (width == -1d || height == -1d)
			{
				return AffineTransform.BetweenRects(source, new BoundingBox(GroupParent.Offset.MeasureX(), GroupParent.Offset.MeasureY(), GroupParent.Size.MeasureX() + GroupParent.Offset.MeasureX(), GroupParent.Size.MeasureY() + GroupParent.Offset.MeasureY()));
			}
			return AffineTransform.BetweenRects(source, target);
		}

		/// <summary>
		/// Adds the entry only if the element lacks that key, so values already on the element are
		/// kept.
		/// </summary>
		private static void MergeAttribute(AttributeHost element, DictionaryEntry entry)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Attributes[(ElementDefinition)entry.Key] == null)
			{
				element.AddAttribute((ElementDefinition)entry.Key, (CssValue)entry.Value);
			}
		}

		public virtual void Render(DrawingContext context)
		{
			// The group transform is cloned before multiplying, so the group's own transform is
			// left unchanged.
			Transform = GroupParent.Transform.Clone().Multiply(ComputeBounds());
			// Parts are drawn in this order: connection, stroke, fill, text rectangle, path, text
			// box, handles. Stroke, fill and path get their Shape set just before they render.
			context.SaveState();
			connection.Render(context);
			stroke.Shape = this;
			stroke.RenderStroke(context);
			fill.Shape = this;
			fill.RenderFill(context);
			textRect.Render(context);
			path.Shape = this;
			// The path is drawn only when it has data.
			if (path.HasData())
			{
				path.Render(context);
			}
			textBox.Render(context);
			handles.Render(context);
			context.RestoreState();
		}

		/// <summary>
		/// Unitless values count the same as pixels. Points convert through the shape's size: one
		/// point equals size.X in unitless units divided by DefaultWidth. Physical units convert to
		/// points first. Other unit pairs go to ExpressionEvaluator.Multiply.
		/// </summary>
		public double GetFactor(LengthUnit from, LengthUnit to)
		{
			if (from == LengthUnit.None)
			{
				switch (to)
				{
					case LengthUnit.Pixel:
						return 1d;
					case LengthUnit.Em:
					case LengthUnit.Ex:
						return ExpressionEvaluator.Multiply(LengthUnit.Pixel, to, null);
					case LengthUnit.Point:
						// The inverse of the point-to-unit factor below.
						return 1d / GetFactor(LengthUnit.Point, LengthUnit.None);
				}
			}
			if (to == LengthUnit.None)
			{
				switch (from)
				{
					case LengthUnit.Pixel:
						return 1d;
					case LengthUnit.Em:
					case LengthUnit.Ex:
						return ExpressionEvaluator.Multiply(from, LengthUnit.Pixel, null);
					case LengthUnit.Point:
						// Example: size X of 1000 and DefaultWidth of 100 give 10 unitless units
						// per point, so the reverse factor is 0.1.
						return size.X.GetLength(LengthUnit.None, this) / DefaultWidth;
					case LengthUnit.Inch:
					case LengthUnit.Centimeter:
					case LengthUnit.Millimeter:
					case LengthUnit.Pica:
					case LengthUnit.Emu:
						return ExpressionEvaluator.Multiply(from, LengthUnit.Point, null) * size.X.GetLength(LengthUnit.None, this) / DefaultWidth;
				}
			}
			return ExpressionEvaluator.Multiply(from, to, null);
		}

		/// <summary>
		/// Delegates to ExpressionEvaluator.Multiply, which also reports the resulting unit through
		/// the out parameter.
		/// </summary>
		public double GetFactor(LengthUnit left, LengthUnit right, ArithmeticOperator operation, out LengthUnit to)
		{
			return ExpressionEvaluator.Multiply(left, right, operation, out to, null);
		}

		public CssValue Evaluate(CssValue[] arguments, Tag name)
		{
			return null;
		}
	}
}
