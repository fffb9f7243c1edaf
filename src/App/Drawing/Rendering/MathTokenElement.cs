/*
 * Base for MathML token elements. It reads their styling attributes, letting each math* attribute
 * override its older counterpart. It gathers the element's text and entity content into one
 * whitespace-normalized string, and records the positions of space characters or entities for
 * which the reader reports a width name. Kind holds one of the classification constants and is
 * exposed through KindCode.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	internal abstract class MathTokenElement : ElementBase
	{
		#region Declarations
		public const int Identifier = 1;
		public const int Number = 2;
		public const int Operator = 3;
		public const int Glyph = 4;
		public const int Space = 5;
		public const int StringLiteral = 6;
		public const int TextKind = 7;

		protected int Kind;

		private static char[] whitespaceChars = new char[]{' ', '\t', '\n', '\r'};
		/// <summary>
		/// Maps an index in accumulatedText to the name returned by GetSpaceWidth. The table is
		/// created on first use, so it stays null when nothing was recorded.
		/// </summary>
		protected Hashtable entityOffsets;
		protected string accumulatedText = "";
		#endregion

		#region
		public MathTokenElement(MathMlParser parser) : base(parser){}
		#endregion

		#region
		public MathTokenElement(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader){}

		protected override void Init()
		{
			Inheritance = InheritanceScope.Children;

			base.Init();
		}

		protected override void ReadAttributes(MathMlEntityReader reader)
		{
			if(!reader.HasAttributes) return;
			
			// After the base pass the reader is moved back to the element, so the attributes can
			// be walked again here.
			base.ReadAttributes (reader);

			reader.MoveToElement();

			bool hasMathVariant = false;
			bool hasFontStyle = false;
			bool hasFontWeight = false;
			bool hasMathColor = false;
			String colorValue = "";
			bool hasMathBackground = false;
			String backgroundValue = "";
			bool hasMathSize = false;
			String fontSizeValue = "";

			// Each math* attribute is applied at once. The older color, background and fontsize
			// values are only remembered during the loop and applied afterwards if their math*
			// counterpart was absent.
			while(reader.MoveToNextAttribute())
			{
				switch(reader.Name)
				{
					case "mathvariant":
						mathVariant = new MathVariant(Parser, reader.Value);
						hasMathVariant = true;
						break;
					case "mathsize":
						// The parser's current font size is passed in as the base for the new
						// size.
						fontSize = new FontSizeAttr(Parser, reader.Value, Parser.FontState.FontSize.Value);
						hasMathSize = true;
						break;
					case "mathcolor":
						color = new ColorAttr(Parser, reader.Value);
						hasMathColor = true;
						break;
					case "mathbackground":
						backgroundColor = new ColorAttr(Parser, reader.Value);
						hasMathBackground = true;
						break;
					case "fontsize":
						fontSizeValue = reader.Value;
						break;
					case "fontweight":
						fontWeight = new FontWeight(Parser, reader.Value);
						hasFontWeight = true;
						break;
					case "fontstyle":
						fontStyleValue = new FontStyle2(Parser, reader.Value);
						hasFontStyle = true;
						break;
					case "fontfamily":
						fontFamilyValue = new FontFamilyAttr(Parser, reader.Value);
						break;
					case "color":
						colorValue = reader.Value;
						break;
					case "background":
						backgroundValue = reader.Value;
						break;
				}
			}

			// Without mathvariant, the mere presence of fontstyle or fontweight sets the italic or
			// bold flag on MathVariant.
			if(!hasMathVariant)
			{
				if(hasFontStyle)
				{
					MathVariant.IsItalic = true;
				}
				if(hasFontWeight)
				{
					MathVariant.IsBold = true;
				}
			}
			if(!hasMathColor)
			{
				if(colorValue.Length > 0)
				{
					color = new ColorAttr(Parser, colorValue);
				}
			}
			if(!hasMathBackground)
			{
				if(backgroundValue.Length > 0)
				{
					backgroundColor = new ColorAttr(Parser, backgroundValue);
				}
			}
			if(!hasMathSize)
			{
				if(fontSizeValue.Length > 0)
				{
					// The older fontsize attribute passes an extra true flag that mathsize does
					// not.
					fontSize = new FontSizeAttr(Parser, fontSizeValue, Parser.FontState.FontSize.Value, true);
				}
			}
		}

		protected void ReadTextContent(MathMlEntityReader reader, string elementName)
		{
			// An empty element adds nothing to the text.
			reader.MoveToElement();

			if(!reader.IsEmptyElement)
			{
				while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.Equals(elementName)))
				{
					if(reader.NodeType != System.Xml.XmlNodeType.Whitespace)
					{
						if(reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
						{
							// Each text node is trimmed on its own, so whitespace at node
							// boundaries never reaches accumulatedText.
							string text = NormalizeWhitespace(reader.Value);
							int index;

							// The text is split after each reader space character, and each piece
							// is appended in turn. For example, with "a" already accumulated and
							// text "b c", the text becomes "ab " and a named space is recorded at
							// index 2. Then "c" is appended, giving "ab c".
							while(text.Length > 0 && (index = text.IndexOfAny(reader.spaceCharacters)) != -1)
							{
								accumulatedText += text.Substring(0, index + 1);
								string entityName = reader.GetSpaceWidth(text[index]);

								if(entityName != null)
								{
									if(entityOffsets == null)
									{
										entityOffsets = new Hashtable();
									}

									entityOffsets[accumulatedText.Length - 1] = entityName;
								}

								text = text.Remove(0, index + 1);
							}

							accumulatedText += text;
						}
						if(reader.NodeType == XmlNodeType.EntityReference)
						{
							string entityText = reader.ResolveEntityValue();

							// An entity that resolves to an empty string is dropped with a
							// warning.
							if(entityText.Length == 0)
							{
								Loader.Log.Messages.Add(new App.Core.Warning("Unknown entity (" + reader.Name + ")", "Dalronia.MathML", CreateContext(this)));
							}
							else
							{
								string normalized = NormalizeWhitespace(entityText);

								// Only a single-character result is checked for a width name. Its
								// offset is the length before appending, which is the index the
								// character will take.
								if(normalized.Length == 1)
								{
									string entityName = reader.GetSpaceWidth(reader.Name);

									if(entityName != null)
									{
										if(entityOffsets == null)
										{
											entityOffsets = new Hashtable();
										}

										entityOffsets[accumulatedText.Length] = entityName;
									}
								}

								accumulatedText += normalized;
							}
						}
					}
				}
			}
		}
		public int KindCode
		{
			get
			{
				return Kind;
			}
		}

		public Hashtable EntityOffsets
		{
			get
			{
				return entityOffsets;
			}
		}

		public string Text
		{
			get
			{
				return accumulatedText;
			}
			set
			{
				accumulatedText = value;
			}
		}
		#endregion

		#region
		/// <summary>
		/// Trims the four whitespace characters from both ends and collapses each inner run of them
		/// to one space. For example, "a\t\n b" becomes "a b".
		/// </summary>
		public static string NormalizeWhitespace(string text)
		{
			StringBuilder builder = new StringBuilder(text.Trim(whitespaceChars));
			
			for(int i = 0; i < builder.Length; i++)
			{
				if(IsWhiteSpace(builder[i]))
				{
					int start = i;
					builder[i] = ' ';
					i++;

					while(i < builder.Length && IsWhiteSpace(builder[i]))
					{
						i++;
					}
					
					// The rest of the run is removed, and i returns to the single space so the
					// loop resumes just after it.
					builder.Remove(start + 1, i - start - 1);

					i = start;
				}
			}

			return builder.ToString();
		}

		private static bool IsWhiteSpace(char ch)
		{
			return ch == ' ' || ch == '\t' || ch == '\n' || ch == '\r';
		}
		#endregion
	}
}
