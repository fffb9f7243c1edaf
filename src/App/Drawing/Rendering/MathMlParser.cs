/*
 * Parses a MathML stream into a tree of ElementBase items under the math root. It also holds state
 * that the elements share while they are built: the display mode, an inherited font state,
 * per-font character counts and an entity table. The stream constructor positions the reader,
 * seeds the font state from the host element, then runs ReadBody. ReadBody collects the top-level
 * children into the list that the Init override creates. The static Get helper resolves attributes
 * along the parent chain and is used when seeding the font state.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.IO;
using Core.Xml;
using App.Core;

namespace App.Drawing.Rendering
{
	internal class MathMlParser : XmlLoader
	{
		protected MathDisplay DisplayMode;
		protected ArrayList Children;

		private 
            MathAttributeSet fontState;
		/// <summary>
		/// Maps a MathFontSpec to an inner Hashtable from character code (as int) to occurrence
		/// count. CountChar fills it.
		/// </summary>
		private Hashtable charCounts = new Hashtable();

		private EntityTable entityTable = new EntityTable();

		public MathMlParser(MathMlEntityReader reader, object settings, Recorder recorder) : base(reader, settings, recorder)
		{
		}

		public MathMlParser(XmlSource source, object settings, Recorder recorder) : this(source.OpenStream(recorder), settings, recorder, source.Tag as IXmlElement)
		{
		}

		public MathMlParser(string path, object settings, Recorder recorder) : base(path, settings, recorder)
		{
		}

		public MathMlParser(Stream stream, object settings, Recorder recorder, IXmlElement element) : base(settings, recorder)
		{
			// CurrentStream is set only for seekable streams and is cleared on every exit below.
			// The position reset lets a stream that has already been read be parsed from its
			// start.
			if(stream.CanSeek)
				CurrentStream = stream;
			
			try
			{
				if(stream.CanSeek)
					stream.Position = 0;
				MathMlEntityReader reader = new MathMlEntityReader(stream);
				Reader = reader;

                // The font state must exist before ReadBody. Token elements built during the read
                // take their base size from Parser.FontState.FontSize.Value.
                InitFontState(element);

                ReadBody(reader);
				CurrentStream = null;
			}
			catch(XmlException e)
			{
				CurrentStream = null;
				// What was read of a document that is not well-formed is dropped with it.
				Children.Clear();
				Log.Messages.Add(new App.Core.Error("Parsing failed: incorrect XML file " + e.Message, "Dalronia.Xml", ErrorContext.Create(this)));
			}
			catch(Exception e)
			{
				CurrentStream = null;
				throw e;
			}
		}

		public MathMlSettings Root
		{
			get
			{
				return Context as MathMlSettings;
			}
		}

        protected override void ReadBody(XmlReader reader)
        {
            // Skips to the first element node. A root not named "math" is only logged, and parsing
            // continues with it.
            reader.MoveToContent();

            if (XmlNodeType.Element != reader.NodeType)
            {
                while (reader.Read())
                {
                    if (XmlNodeType.Element == reader.NodeType)
                    {
                        break;
                    }
                }
            }

            MathMlEntityReader mathReader = reader as MathMlEntityReader;

            if (!mathReader.LocalName.Equals("math"))
            {
                Log.Messages.Add(new App.Core.Error("Invalid root element", null));
            }

            if (mathReader.HasAttributes)
            {
                // The mode value is used only when no display attribute was seen. If the root has
                // no attributes at all, DisplayMode stays null and the Display getter creates a
                // default one later.
                string mode = "";

                while (mathReader.MoveToNextAttribute())
                {
                    switch (mathReader.Name)
                    {
                        case "display":
                            DisplayMode = new MathDisplay(this, mathReader.Value);
                            break;
                        case "mode":
                            mode = mathReader.Value;
                            break;
                    }
                }

                if (DisplayMode == null)
                {
                    DisplayMode = new MathDisplay(this, mode);
                }
            }

            // Reading stops at the closing math tag or at the end of input. Whitespace nodes are
            // skipped, and nodes for which ElementBase.Create returns null are dropped.
            while (mathReader.Read() && (mathReader.NodeType != XmlNodeType.EndElement || !mathReader.LocalName.Equals("math")))
            {
                if (mathReader.NodeType != System.Xml.XmlNodeType.Whitespace)
                {
                    ElementBase element = ElementBase.Create(mathReader, this);

                    if (element != null)
                    {
                        Children.Add(element);
                    }
                }
            }

            // Zero or several top-level items are wrapped in one MathRow, so Contents ends up with
            // exactly one item. For example, <mi>x</mi><mo>+</mo><mn>1</mn> becomes a single row
            // holding those three.
            if (Children.Count != 1)
            {
                MathRow row = new MathRow(this);
                row.Contents = Children;
                Children = new ArrayList();
                Children.Add(row);
            }
        }

        protected override void Init()
        {
            Children = new ArrayList();
        }

		public MathDisplay Display
		{
			get
			{
				if(DisplayMode == null)
				{
					DisplayMode = new MathDisplay(this);
				}

				return DisplayMode;
			}
			set
			{
				DisplayMode = value;
			}
		}

		public ArrayList Contents
		{
			get
			{
				return Children;
			}
		}

		/// <summary>
		/// The lookup runs in this order. A name with a MemberName is looked up in its container
		/// attribute on this element only; otherwise the element's own attributes are checked. A
		/// miss climbs to the parent when inherit is set. When nothing is found, defaultValue is
		/// returned. Recursion ends at an element with no parent.
		/// </summary>
		public static IXmlAttribute Get(IXmlElement element, QualifiedName name, bool inherit, IXmlAttribute defaultValue)
		{
			IXmlAttribute value = null;

			if(name.MemberName != null)
			{
				IXmlAttributeCollection collection = Get(element, name.ContainerName, false, null) as IXmlAttributeCollection;
				
				if(collection != null)
				{
					value = collection[name.MemberName];
				}
			}
			else if(element.Attributes != null)
			{
				value = element.Attributes[name];
			}
			
			if(value == null)
			{
				if(inherit && element.Parent != null)
				{
					value = Get(element.Parent, name, true, defaultValue);
				}
			}

			// A found attribute whose Type is 0 defers to the parent's lookup, and that lookup
			// keeps the caller's inherit flag.
			if(value != null && value.Type == 0 && element.Parent != null)
			{
				value = Get(element.Parent, name, inherit, defaultValue);
			}
			
			if(value == null)
			{
				return defaultValue;
			}

			return value;
		}

		/// <summary>
		/// The first occurrence of a character under a font stores 1, and each later one adds 1.
		/// Counting 'x' twice makes counts[(int)'x'] equal 2.
		/// </summary>
		public void CountChar(char ch, MathFontSpec font)
		{
			Hashtable counts = charCounts[font] as Hashtable;

			if(counts == null)
			{
				counts = new Hashtable();
				charCounts[font] = counts;
			}

			if (counts.ContainsKey((int)ch))
			{
				counts[(int)ch] = (int)counts[(int)ch] + 1;
			}
			else 
			{
				counts.Add((int)ch, 1);
			}
			
		}

		/// <summary>
		/// If no element in the chain has an attribute collection, the font state keeps its
		/// defaults.
		/// </summary>
		private void InitFontState(IXmlElement element)
		{
			fontState = new MathAttributeSet(this);

			// An element without attributes has no collection: the names are those of the nearest
			// ancestor that has one.
			IXmlElement named = element;
			while(named != null && named.Attributes == null)
				named = named.Parent;
			if(named != null)
			{
				NameDictionary names = named.Attributes.Names;
				// The font size is read from the element itself only, not inherited. Style,
				// weight, family and color are inherited through Get.
				NumericAttribute sizeAttribute = element.Attributes == null ? null : element.Attributes[names["font-size"]] as NumericAttribute;

				double size = sizeAttribute == null ? double.NaN : sizeAttribute.Measure();

				// FontSize is replaced only when Measure gives a number. A missing attribute
				// leaves it unchanged.
				if(!double.IsNaN(size))
				{
					FontState.FontSize = new FontSizeAttr(this, sizeAttribute.Measure(), true);
				}

				FontState.FontStyle = new FontStyle2(this, Get(element, names["font-style"], true, null));
				FontState.FontWeight = new FontWeight(this, Get(element, names["font-weight"], true, null));
				FontState.FontFamily = new FontFamilyAttr(this, Get(element, names["font-family"], true, null));
				FontState.Color = new ColorAttr(this, Get(element, names["color"], true, null));
			}
		}


		/// <summary>
		/// Returns null for a font that was never counted.
		/// </summary>
		public Hashtable GetCharCounts(MathFontSpec font)
		{
			return charCounts[font] as Hashtable;
		}

		public MathAttributeSet FontState
		{
			get
			{
				return fontState;
			}
		}

		public EntityTable Dictionary
		{
			get
			{
				return entityTable;
			}
		}

		public MathMlEntityReader XmlReader
		{
			get
			{
				return Reader as MathMlEntityReader;
			}
		}
	}
}
