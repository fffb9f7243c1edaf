/*
 * Parses VML attribute values and stores them on a StyleTarget. Path strings become a VmlPath, a
 * flat list of segments. Coordinate attributes become CoordinatePair values, and several keyword
 * attributes are looked up in hashtables of KeywordValue objects. Each kind exposes a static
 * ParseHandler delegate that wraps a private method. That method parses token.CurrentValue from
 * index 0, then either adds the result under token.CurrentName or calls
 * AttributeParser.ReportInvalidValue. The ToString overrides write values back in the syntax the
 * parsers read.
 */
using System;
using System.Collections;
using System.Text;
using App.Core;

using Core.Model;
using Core.Model.Conditions;
using Reader.Drawing;

namespace Core.Model.Status
{
	#region VmlPath
	/// <summary>
	/// Keeps a path as one list of PathSegment objects, one per numeric value plus one per command
	/// that takes no values. The first value of a command carries that command and the values after
	/// it carry PathCommand.None.
	/// </summary>
	internal class VmlPath : CssValue
	{
		#region fields
		/// <summary>
		/// Built from the list Parse gathers. GetValue and GetCommand index it by value position,
		/// not by command.
		/// </summary>
		internal ArrayList Segments;
		#endregion

		#region constructors
		public VmlPath(ICollection segments)
		{
			Segments = new ArrayList(segments);
		}
		#endregion

		#region properties

		public int Type { get { return -7; } }

		#endregion

		#region internal methods

		/// <summary>
		/// A null from Parse means the whole text was rejected, so the attribute is reported
		/// invalid and nothing is added.
		/// </summary>
		static void ParseAttribute(XmlTokenReader token, AttributeParser parser, StyleTarget element)
		{
			int index = 0;
			VmlPath value = Parse(token.CurrentValue, element, ref index);
			if(value != null)
			{
				element.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// Reads commands one after another to the end of the text, appending every segment to one
		/// list. An empty or all-whitespace string gives a VmlPath with no segments, not null.
		/// </summary>
		static VmlPath Parse(CssString text, StyleTarget element, ref int index)
		{						
			bool failed = false;
			// closed turns true once a command has read one complete group of values. When the
			// first value of the next group cannot be read and a letter follows, the command ends
			// cleanly only if closed is true; otherwise the parse fails. closed is reset after
			// every command.
			bool closed = false;
			int startIndex = index;
			ArrayList list = new ArrayList();
			text.SkipWhiteSpace(ref index);
			while(index < text.Length)
			{
				// ReadCommand moves index past one or two letters. Unknown letters come back as
				// None, which falls to the default case.
				PathCommand code = ReadCommand(text, ref index);
				text.SkipWhiteSpace(ref index);
				ParsedValue len;
				switch(code)
				{
					// MoveTo reads exactly one x,y pair, with no repeat loop. A first value that
					// cannot be read becomes zero when a ',' follows. The second value also
					// becomes zero when the next command letter follows.
					case PathCommand.MoveTo:
						len = ArgumentReader.ReadArgument(text, ref index);
						if(len != null)
							list.Add(new PathSegment(len, code));
						else if(text[index] == ',')
							list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), code));
						else
						{
							// This break leaves the switch, so the failure check below rejects the
							// whole path.
							failed = true; break;
						}
						// Steps over the ',' between values. The text[index] == ',' tests that
						// follow treat an empty slot before a comma as zero.
						text.SkipChar(',',ref index);
						len = ArgumentReader.ReadArgument(text, ref index);
						if(len != null)
							list.Add(new PathSegment(len, PathCommand.None));
						else if(text[index] == ',' || Char.IsLetter(text[index]))
							list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
						else
							failed = true;
						break;

					// qb needs one complete pair and then loops over further pairs. code is never
					// set to None in that loop, so the first value of each later pair also carries
					// QuadraticBezier, and ToString writes "qb" before it instead of ','.
					case PathCommand.QuadraticBezier:
						len = ArgumentReader.ReadArgument(text, ref index);
						if(len != null)
							list.Add(new PathSegment(len, code));
						else if(text[index] == ',')
							list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), code));
						else
						{
							failed = true; break;
						}
						text.SkipChar(',',ref index);
						len = ArgumentReader.ReadArgument(text, ref index);
						if(len != null)
							list.Add(new PathSegment(len, PathCommand.None));
						else if(text[index] == ',')
							list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
						else
						{
							failed = true; break;
						}
						text.SkipChar(',',ref index);
						// closed is still false on entry, so a command letter right after the
						// first pair fails. If the text ends there, the loop is skipped and the
						// path is accepted. So "qb1,2" and "qb1,2,3,4x" parse, but "qb1,2x" does
						// not.
						while(index < text.Length)
						{
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, code));
							else if(text[index] == ',')
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
							else
							{
								if(!(Char.IsLetter(text[index]) && closed))
									failed = true;
								break;
							}
							text.SkipChar(',',ref index);
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, PathCommand.None));
							else if(text[index] == ',')
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
							else if(Char.IsLetter(text[index]))
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
							else
								failed = true;
							text.SkipChar(',',ref index);
							closed = true;
						}
						break;

					// These take any number of x,y pairs. code is cleared after each pair, so only
					// the first value carries the command. "l1,2,3,4" stores LineTo, None, None,
					// None.
					case PathCommand.LineTo:
					case PathCommand.Translate:
					case PathCommand.RelativeLineTo:
					case PathCommand.QuadraticCurveX:
					case PathCommand.QuadraticCurveY:
						while(index < text.Length)
						{
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, code));
							else if(text[index] == ',')
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), code));
							else
							{
								if(!(Char.IsLetter(text[index]) && closed))
									failed = true;
								break;
							}
							text.SkipChar(',',ref index);
							// A missing second value is zero when a ',' or the next command letter
							// follows. So "l5x" stores 5 and 0 and then x.
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, PathCommand.None));
							else if(text[index] == ',' || Char.IsLetter(text[index]))
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
							else
								failed = true;
							// Setting failed does not leave this loop. It only takes effect after
							// the switch, where the whole path is dropped.
							text.SkipChar(',',ref index);
							// Marks the group complete and clears code, so any next pair starts
							// with PathCommand.None.
							closed = true;
							code = PathCommand.None;
						}
						break;

					// These take no values. Each adds one segment with a null Value, which
					// ToString writes as its letters alone.
					case PathCommand.Close:
					case PathCommand.End:
					case PathCommand.NoFill:
					case PathCommand.NoStroke:
					case PathCommand.ArcHintA:
					case PathCommand.ArcHintB:
					case PathCommand.ArcHintC:
					case PathCommand.ArcHintD:
					case PathCommand.ArcHintE:
					case PathCommand.ArcHintF:
					case PathCommand.ArcHintG:
					case PathCommand.ArcHintH:
					case PathCommand.ArcHintI:
						list.Add(new PathSegment(null, code));
						break;

					// Values come in groups of six: one carrying the command, four middle values,
					// and a last one. A middle value defaults to zero only before a ','. The last
					// value may also default to zero before a command letter.
					case PathCommand.CurveTo:
					case PathCommand.RelativeCurveTo:
					case PathCommand.ArcEllipse:
					case PathCommand.ArcLarge:
						while(index < text.Length)
						{
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, code));
							else if(text[index] == ',')
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), code));
							else
							{
								if(!(Char.IsLetter(text[index]) && closed))
									failed = true;
								break;
							}
							for(int i=0; i < 4; i++)
							{
								text.SkipChar(',', ref index);
								len = ArgumentReader.ReadArgument(text, ref index);
								if(len != null)
									list.Add(new PathSegment(len, PathCommand.None));
								else if(text[index] == ',')
									list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
								else
									failed = true;
							}
							text.SkipChar(',', ref index);
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, PathCommand.None));
							else if(text[index] == ',' || Char.IsLetter(text[index]))
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
							else
								failed = true;

							text.SkipChar(',',ref index);
							closed = true;
							code = PathCommand.None;
						}
						break;

					// Same scheme as the six-value commands, but with groups of eight: one with
					// the command, six middle values, and a last one.
					case PathCommand.ArcTo:
					case PathCommand.ArcRelative:
					case PathCommand.WideArc:
					case PathCommand.WideArcRelative:
						while(index < text.Length)
						{
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, code));
							else if(text[index] == ',')
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), code));
							else
							{
								if(!(Char.IsLetter(text[index]) && closed))
									failed = true;
								break;
							}
							for(int i=0; i < 6; i++)
							{
								text.SkipChar(',', ref index);
								len = ArgumentReader.ReadArgument(text, ref index);
								if(len != null)
									list.Add(new PathSegment(len, PathCommand.None));
								else if(text[index] == ',')
									list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
								else
									failed = true;
							}
							text.SkipChar(',', ref index);
							len = ArgumentReader.ReadArgument(text, ref index);
							if(len != null)
								list.Add(new PathSegment(len, PathCommand.None));
							else if(text[index] == ',' || Char.IsLetter(text[index]))
								list.Add(new PathSegment(new ExpressionEvaluator(0, LengthUnit.None), PathCommand.None));
							else
								failed = true;
							text.SkipChar(',',ref index);
							closed = true;
							code = PathCommand.None;
						}
						break;

					// Reached by PathCommand.None from an unknown or cut-off command, such as a
					// lone "q" at the end of the text.
					default:
						failed = true;
						break;
				}

				// Any failure discards every segment gathered so far, including those of earlier
				// valid commands, and puts index back where the call began.
				if(failed)
				{
					index = startIndex;
					return null;
				}
				text.SkipWhiteSpace(ref index);
				closed = false;
			}
	
			return new VmlPath(list);
		}
		/// <summary>
		/// Single letters map directly. n, a, w, q and h need a second letter, and return None when
		/// it is missing or not listed. index advances past each character read, even when None is
		/// returned.
		/// </summary>
		static PathCommand ReadCommand(CssString text, ref int index)
		{
			if(index >= text.Length)
				return PathCommand.None;
			switch(text[index++])
			{
				case 'm': return PathCommand.MoveTo;
				case 'l': return PathCommand.LineTo;
				case 'c': return PathCommand.CurveTo;
				case 'x': return PathCommand.Close;
				case 'e': return PathCommand.End;
				case 't': return PathCommand.Translate;

				case 'n':
					if(index >= text.Length)
						return PathCommand.None;
					switch(text[index++])
					{
						case 'f': return PathCommand.NoFill;
						case 's': return PathCommand.NoStroke;
						default:
						break;
					}
					return PathCommand.None;

				case 'r': return PathCommand.RelativeLineTo;
				case 'a':
					if(index >= text.Length)
						return PathCommand.None;
					switch(text[index++])
					{
						case 'e': return PathCommand.ArcEllipse;
						case 'l': return PathCommand.ArcLarge;
						case 'r': return PathCommand.ArcRelative;
						case 't': return PathCommand.ArcTo;
							
					}
					return PathCommand.None;

				case 'v': return PathCommand.RelativeCurveTo;
				case 'w':
					if(index >= text.Length)
						return PathCommand.None;
					switch(text[index++])
					{
						case 'a': return PathCommand.WideArc;
						case 'r': return PathCommand.WideArcRelative;
							
					}
					return PathCommand.None;

				case 'q':
					if(index >= text.Length)
						return PathCommand.None;
					switch(text[index++])
					{
						case 'x': return PathCommand.QuadraticCurveX;
						case 'y': return PathCommand.QuadraticCurveY;
						case 'b': return PathCommand.QuadraticBezier;
					}
					return PathCommand.None;

				case 'h':
					if(index >= text.Length)
						return PathCommand.None;
					switch(text[index++])
					{
						case 'a' : return PathCommand.ArcHintA;
						case 'b' : return PathCommand.ArcHintB;
						case 'c' : return PathCommand.ArcHintC;
						case 'd' : return PathCommand.ArcHintD;
						case 'e' : return PathCommand.ArcHintE;
						case 'f' : return PathCommand.ArcHintF;
						case 'g' : return PathCommand.ArcHintG;
						case 'h' : return PathCommand.ArcHintH;
						case 'i' : return PathCommand.ArcHintI;
					
					}
					return PathCommand.None;

				default: return PathCommand.None;
			}
		}
		#endregion 

		/// <summary>
		/// Wraps ParseAttribute so it can be passed where a ParserBase.ParseHandler is expected.
		/// </summary>
		public static readonly ParserBase.ParseHandler ApplyHandler = new ParserBase.ParseHandler(ParseAttribute);

		#region object override

		/// <summary>
		/// Writes each segment's command letters, or ',' for None, then its value if any. This
		/// reverses Parse: (10, MoveTo), (20, None) prints "m", the text of 10, ",", then the text
		/// of 20.
		/// </summary>
		public override string ToString() 
		{
			StringBuilder sb = new StringBuilder();

			for(int i=0; i < Segments.Count; i++)
			{
				switch(((PathSegment)Segments[i]).Command)
				{
					case PathCommand.MoveTo:          sb.Append('m');break;
					case PathCommand.LineTo:          sb.Append('l');break;
					case PathCommand.CurveTo:         sb.Append('c');break;
					case PathCommand.Close:           sb.Append('x');break;
					case PathCommand.End:             sb.Append('e');break;
					case PathCommand.Translate:       sb.Append('t');break;
					case PathCommand.RelativeLineTo:  sb.Append('r');break;
					case PathCommand.RelativeCurveTo: sb.Append('v');break;
					case PathCommand.NoFill:          sb.Append("nf");break;
					case PathCommand.NoStroke:        sb.Append("ns");break;
					case PathCommand.ArcEllipse:      sb.Append("ae");break;
					case PathCommand.ArcLarge:        sb.Append("al");break;
					case PathCommand.ArcTo:           sb.Append("at");break;
					case PathCommand.ArcRelative:     sb.Append("ar");break;
					case PathCommand.WideArc:         sb.Append("wa");break;
					case PathCommand.WideArcRelative: sb.Append("wr");break;
					case PathCommand.QuadraticCurveX: sb.Append("qx");break;
					case PathCommand.QuadraticCurveY: sb.Append("qy");break;
					case PathCommand.QuadraticBezier: sb.Append("qb");break;
					case PathCommand.ArcHintA:        sb.Append("ha");break;
					case PathCommand.ArcHintB:        sb.Append("hb");break;
					case PathCommand.ArcHintC:        sb.Append("hc");break;
					case PathCommand.ArcHintD:        sb.Append("hd");break;
					case PathCommand.ArcHintE:        sb.Append("he");break;
					case PathCommand.ArcHintF:        sb.Append("hf");break;
					case PathCommand.ArcHintG:        sb.Append("hg");break;
					case PathCommand.ArcHintH:        sb.Append("hh");break;
					case PathCommand.ArcHintI:        sb.Append("hi");break;
					case PathCommand.None:            sb.Append(','); break;
				}
				if(((PathSegment)Segments[i]).Value!=null)
					sb.Append(((PathSegment)Segments[i]).Value.ToString());
			}

			return sb.ToString();
		}
		#endregion

		/// <summary>
		/// Measures the value at a position as a unitless length in the given context. Positions
		/// count values, so for "m10,20" position 1 holds 20.
		/// </summary>
		public double GetValue(int index, IMeasureContext context)
		{
			return Segments[index] != null ? ((PathSegment)Segments[index]).Value.GetLength(LengthUnit.None, context) : double.NaN;
		}
		public PathCommand GetCommand(int index)
		{
			return Segments[index] != null ? ((PathSegment)Segments[index]).Command : PathCommand.None;
		}
	}
	#endregion 

	#region CoordinatePair
	/// <summary>
	/// Two parsed values, such as a shape's coordinate origin or size. They are kept in parsed form
	/// and measured only on request.
	/// </summary>
	internal class CoordinatePair : CssValue
	{
		#region fields
		public readonly ParsedValue X;
		public readonly ParsedValue Y;
		#endregion

		#region constructors
		public CoordinatePair(ParsedValue x, ParsedValue y)
		{
			X = x;
			Y = y;
		}
		#endregion

		#region properties

		public int Type { get { return -7; } }

		#endregion

		#region public methods

		/// <summary>
		/// Both Measure methods use LengthUnit.None and a null context.
		/// </summary>
		public double MeasureX()
		{
			return X.GetLength(LengthUnit.None, null);
		}

		public double MeasureY()
		{
			return Y.GetLength(LengthUnit.None, null);
		}

		public DoublePoint ToSize()
		{
			return new DoublePoint(MeasureX(), MeasureY());
		}

		#endregion

		#region internal methods
		/// <summary>
		/// Reads two lengths with CssParser.ParseLength and steps over a ',' between them. If
		/// either is missing, index goes back to where it began and null is returned.
		/// </summary>
		public static CoordinatePair ParsePair(CssString text, ref int index)
		{
			int startIndex = index;
			ExpressionEvaluator x, y;
			x = CssParser.ParseLength(text, ref index);
			if(x == null)
			{
				index = startIndex;
				return null;
			}

			text.SkipChar(',', ref index);
	
			y = CssParser.ParseLength(text, ref index);
			if(y == null)
			{
				index = startIndex;
				return null;
			}

			return new CoordinatePair(x, y);
		}
		/// <summary>
		/// Handler overload: parses the whole value from index 0, then adds the pair or reports it
		/// invalid.
		/// </summary>
		static void ParsePair(XmlTokenReader token, AttributeParser parser, StyleTarget element)
		{
			int index = 0;
			CoordinatePair value = CoordinatePair.ParsePair(token.CurrentValue, ref index);
			if(value != null)
			{
				element.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
			}
		}

		/// <summary>
		/// Unlike ParsePair, reads both values with ArgumentReader, the reader used for path
		/// values. PresetShape.FindShape runs on the element before anything is read. If either
		/// value is missing, the attribute is reported invalid and nothing is added.
		/// </summary>
		static void ParseMeasuredPair(XmlTokenReader token, AttributeParser parser, StyleTarget element)
		{
			PresetShape.FindShape(element);
			ParsedValue x, y;
			int index = 0;
			x = ArgumentReader.ReadArgument(token.CurrentValue, ref index);
			if(x == null)
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
				return;
			}
			token.CurrentValue.SkipChar(',',ref index);
			y = ArgumentReader.ReadArgument(token.CurrentValue, ref index);
			if(y == null)
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
				return;
			}
			element.Attributes.Add(token.CurrentName, new CoordinatePair(x,y));
		}

		/// <summary>
		/// Reads pairs until one fails. Because a failed ParsePair restores index, index ends after
		/// the last complete pair. "1,2,3,4,5" yields two pairs and leaves the 5 unread. With no
		/// pairs the result is null, not an empty list.
		/// </summary>
		public static ValueList ParsePairs(CssString text, ref int index)
		{
			ArrayList list = new ArrayList();
			for(CoordinatePair p = ParsePair(text, ref index); p != null ; p = ParsePair(text, ref index))
			{
				list.Add(p);
				text.SkipChar(',',ref index);
			}
			return list.Count != 0 ? new ValueList(list) : null;
		}
		/// <summary>
		/// Adds the pair list under the attribute name, or reports the value invalid when no pair
		/// was read.
		/// </summary>
		static void ParsePairs(XmlTokenReader token, AttributeParser parser, StyleTarget element) 
		{
			int index = 0;
			ValueList value = ParsePairs(token.CurrentValue, ref index);
			if(value != null)
			{
				element.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
			}
		}
		#endregion

		/// <summary>
		/// Each wraps one private overload above, giving the matching parse as a ParseHandler.
		/// </summary>
		public static readonly ParserBase.ParseHandler PairHandler = new ParserBase.ParseHandler(ParsePair);
		public static readonly ParserBase.ParseHandler MeasurePairHandler = new ParserBase.ParseHandler(ParseMeasuredPair);
		public static readonly ParserBase.ParseHandler PairsHandler = new ParserBase.ParseHandler(ParsePairs);

		#region object override

		/// <summary>
		/// Writes "X,Y", the layout ParsePair accepts.
		/// </summary>
		public override string ToString() 
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(X.ToString());
			sb.Append(',');
			sb.Append(Y.ToString());
			return sb.ToString();
		}
		#endregion
	}
	#endregion 

	#region BooleanLookup
	/// <summary>
	/// Maps ten boolean spellings to two shared KeywordValue objects whose ids are TrueId and
	/// FalseId.
	/// </summary>
	internal class BooleanLookup
	{
		#region import fields
		public const int TrueId = 2;
		public const int FalseId = 3;
		#endregion

		static readonly System.Collections.Hashtable keywords;

		#region static constructor
		static BooleanLookup()
		{
			keywords = new System.Collections.Hashtable(10);
			KeywordValue ztrue = new KeywordValue(TrueId, "true");
			KeywordValue zfalse= new KeywordValue(FalseId, "false");
			// Each spelling is a CssString key, and every key points at one of the same two
			// instances.
			keywords[(CssString)"true"]  = ztrue; keywords[(CssString)"false"]  = zfalse;
			keywords[(CssString)"True"]  = ztrue; keywords[(CssString)"False"]  = zfalse;
			keywords[(CssString)"t"]     = ztrue; keywords[(CssString)"f"]      = zfalse;
			keywords[(CssString)"T"]     = ztrue; keywords[(CssString)"F"]      = zfalse;
			keywords[(CssString)"1"]	  = ztrue; keywords[(CssString)"0"]      = zfalse;
		}
		#endregion

		public static readonly ParserBase.ParseHandler Handler = new ParserBase.ParseHandler(Parse);
		/// <summary>
		/// Looks the value up through CssParser.TryApplyNamed and reports it invalid when no
		/// keyword is applied.
		/// </summary>
		static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget element)
		{
			if(!CssParser.TryApplyNamed(keywords, token, parser, element))
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
			}
		}

		#region public methods
		/// <summary>
		/// Inline variant: reads one identifier and checks it against the same ten spellings. The
		/// match is case-sensitive, so "TRUE" returns false. value stays false on any failure.
		/// </summary>
		public static bool Parse(CssString text, ref int index, out bool value)
		{
			value = false;
			StringBuilder result = CssParser.ParseIdentifier(text, ref index);
			if(result == null)
			{
				return false;
			}

			switch(result.ToString())
			{
				case "1":
				case "true":
				case "True":
				case "t":
				case "T":
					value = true;
					return true;

				case "0":
				case "false":
				case "False":
				case "f":
				case "F":
					value = false;
					return true;
			}

			return false;
		}
		#endregion
	}
	#endregion 

	#region TextAnchorLookup
	/// <summary>
	/// Ten text anchor names, each mapped to its own KeywordValue with an id from 2 to 11.
	/// </summary>
	internal class TextAnchorLookup
	{
		#region import fields
		public const int Top = 2;
		public const int Middle = 3;
		public const int Bottom = 4;
		public const int TopCenter = 5;
		public const int MiddleCenter = 6;
		public const int BottomCenter = 7;
		public const int TopBaseline = 8;
		public const int BottomBaseline = 9;
		public const int TopCenterBaseline = 10;
		public const int BottomCenterBaseline = 11;
		#endregion

		static readonly System.Collections.Hashtable keywords;

		#region static constructor
		static TextAnchorLookup()
		{
			keywords = new System.Collections.Hashtable(10);

			keywords[(CssString)"top"]  = new KeywordValue(Top, "top");
			keywords[(CssString)"middle"]  = new KeywordValue(Middle, "middle");
			keywords[(CssString)"bottom"]  = new KeywordValue(Bottom, "bottom");
			keywords[(CssString)"top-center"]  = new KeywordValue(TopCenter, "top-center");
			keywords[(CssString)"middle-center"]  = new KeywordValue(MiddleCenter, "middle-center");
			keywords[(CssString)"bottom-center"]  = new KeywordValue(BottomCenter, "bottom-center");
			keywords[(CssString)"top-baseline"]  = new KeywordValue(TopBaseline, "top-baseline");
			keywords[(CssString)"bottom-baseline"]  = new KeywordValue(BottomBaseline, "bottom-baseline");
			keywords[(CssString)"top-center-baseline"]  = new KeywordValue(TopCenterBaseline, "top-center-baseline");
			keywords[(CssString)"bottom-center-baseline"]  = new KeywordValue(BottomCenterBaseline, "bottom-center-baseline");
		}
		#endregion

		public static readonly ParserBase.ParseHandler Handler = new ParserBase.ParseHandler(Parse);
		static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget element)
		{
			if(!CssParser.TryApplyNamed(keywords, token, parser, element))
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
			}
		}
	}
	#endregion 

	#region TextSpacingLookup
	/// <summary>
	/// Same lookup pattern with two keywords, ids 2 and 3.
	/// </summary>
	internal class TextSpacingLookup
	{
		#region import fields
		public const int Tightening = 2;
		public const int Tracking = 3;
		#endregion

		static readonly System.Collections.Hashtable keywords;

		#region static constructor
		static TextSpacingLookup()
		{
			keywords = new System.Collections.Hashtable(2);

			keywords[(CssString)"tightening"]  = new KeywordValue(Tightening, "tightening");
			keywords[(CssString)"tracking"]  = new KeywordValue(Tracking, "tracking");
		}
		#endregion

		public static readonly ParserBase.ParseHandler Handler = new ParserBase.ParseHandler(Parse);
		static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget element)
		{
			if(!CssParser.TryApplyNamed(keywords, token, parser, element))
			{
				AttributeParser.ReportInvalidValue(token, parser, element);
			}
		}
	}
	#endregion 
}
