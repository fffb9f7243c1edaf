/*
 * Converts an HTML body element into XSL-FO. Body attributes and inline style are first gathered
 * into a hashtable. Every child node up to the closing body tag is then converted into a string
 * buffer through a second FoWriter. Only after that is the page layout written to the outer
 * writer, because the page area is reduced by the areas recorded after each div and table child.
 * The buffered content is then pasted inside nested flow blocks that carry the body's margins,
 * fonts, colour and alignment. contentStack is shared with the element processors and lists, in
 * order, the kinds of element already written.
 */
using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;
    using Core.Xml;

    /// <summary>
    /// Holds only the static WriteBody entry point and keeps no state between calls.
    /// </summary>
    internal class BodyWriter
    {
        /// <summary>
        /// Process the body element
        /// </summary>
        /// <param name="reader">XmlReader with the body content</param>
        /// <param name="xmlWriter">Property wise XmlWriter</param>

        public static void WriteBody(XmlReader reader, FoWriter xmlWriter)
        {
            // Registers the body tag with the outer writer before any attribute or content is
            // handled.
            xmlWriter.BreakPoint(reader.Name);

            //write the layout of the page

            string div = "";
            // divlist collects the buffer writer's CurrentDocument, taken right after each div or
            // table child returns; these values are later subtracted one by one from the page
            // area.
            ArrayList divlist = new ArrayList();

            //Add the atributes to the hashtable

            string attr = null;
            // bodyattr maps FO property names to values. HTML presentational attributes are
            // renamed on the way in: bgcolor becomes background-color, background becomes
            // background-image and text becomes color. The keys added directly in this block are
            // all distinct, so none of these Add calls meets a duplicate key.
            Hashtable bodyattr = new Hashtable();

            attr = reader.GetAttribute("bgcolor");

            if (attr != null)
            {
                bodyattr.Add("background-color", attr);
            }

            attr = reader.GetAttribute("background");

            if (attr != null)
            {
                bodyattr.Add("background-image", attr);
            }

            attr = reader.GetAttribute("text");

            if (attr != null)
            {
                bodyattr.Add("color", attr);
            }

            attr = reader.GetAttribute("link");

            if (attr != null)
            {
                // The link colour is stored on the outer writer rather than in bodyattr, so it
                // never becomes a region-body attribute.
                xmlWriter.LinkColor = attr;
            }

            attr = reader.GetAttribute("id");

            if (attr != null)
            {
                bodyattr.Add("id", attr);
            }

            attr = reader.GetAttribute("lang");

            if (attr != null)
            {
                // Hyphens become spaces, e.g. en-US is stored under language as "en US".
                attr = attr.Replace("-", " ");
                bodyattr.Add("language", attr);
            }

            attr = reader.GetAttribute("dir");

            if (attr != null)
            {
                bodyattr.Add("dir", attr);
            }

            attr = reader.GetAttribute("xml:lang");

            if (attr != null)
            {
                bodyattr.Add("xml:lang", attr);
            }

            attr = reader.GetAttribute("style");

            if (attr != null)
            {
                // The object is discarded at once; the constructor is called only for its work on
                // the writer and on bodyattr.
                new StyleParser(xmlWriter, attr, bodyattr);
            }

            AttributeApplier.Process(reader, xmlWriter, bodyattr);
            // Children are written to an in-memory buffer instead of the outer writer. The layout
            // master set must come first in the output, yet it depends on areas that are only
            // known once the children have been converted.
            System.IO.StringWriter bodyWriter = new System.IO.StringWriter();
            // The buffer writer takes the outer writer's pixel conversion flag and convertor, so
            // lengths in the buffered content are converted the same way.
            FoWriter bodyXmlWriter = new FoWriter(bodyWriter, xmlWriter.ConvertPixels, xmlWriter.PixelConvertor);

            bodyXmlWriter.OtherEncoding(xmlWriter);

            // Decides whether the buffered content is written at all. Whatever is converted sets
            // it; an empty body leaves it false.
            bool contentFlag = false;
            // Each processor receives this list. A tag is appended only after its processor
            // returns, so a processor sees only the preceding siblings, most recent last.
            // LineBreakConverter reads the last entry.
            ArrayList contentStack = new ArrayList();
            // Makes sure the reader sits on the body element itself, not an attribute, before
            // IsEmptyElement is tested.
            reader.MoveToElement();

            // A self-closing body skips conversion entirely, which leaves contentFlag false and
            // the buffer empty; the page layout below is still written.
            if (!reader.IsEmptyElement)
            {
                // Page initialisation and the first WriteText run only for a body that has
                // children to read.
                bodyXmlWriter.InitializePage(reader);

                //write the text in body

                bodyXmlWriter.WriteText(reader);

                // Reads every node after the body start tag; the loop ends at the closing body tag
                // or at the end of input.
                while (reader.Read())
                {
                    // Checked first so that a closing body tag met at the top of an iteration
                    // never reaches WriteText or the switch.
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("body"))
                    {
                        break;
                    }

                    // WriteText's result for the current node is kept as PrevBreakPoint, and
                    // CurrentTag is updated, before any processor runs for that node.
                    bodyXmlWriter.PrevBreakPoint = bodyXmlWriter.WriteText(reader);
                    bodyXmlWriter.CurrentTag = reader.Name;

                    // ReadString consumes the text and leaves the reader on the markup that
                    // follows. The same iteration can therefore continue on a child start tag or
                    // on the closing body tag, which is why the end check is repeated and the
                    // switch is not in an else branch. Example: for "Hi<p>x</p>", the text Hi is
                    // written and the switch then dispatches the p.
                    if (XmlNodeType.CDATA == reader.NodeType || (XmlNodeType.Text == reader.NodeType))
                    {
                        bodyXmlWriter.WriteString(reader.ReadString());
                        contentFlag = true;
                        contentStack.Add("text");
                    }
                    // An entity reference becomes an inline with linefeeds preserved, holding the
                    // text that EntityResolver returns for the entity name.
                    if (XmlNodeType.EntityReference == reader.NodeType)
                    {
                        bodyXmlWriter.WriteStartElement("fo:inline");
                        bodyXmlWriter.WriteAttributeString("linefeed-treatment", "preserve");
                        bodyXmlWriter.WriteString(EntityResolver.Replace(reader.Name));
                        bodyXmlWriter.WriteEndElement();
                        contentFlag = true;
                        contentStack.Add("text");
                    }

                    //loop untill body ends

                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("body"))
                    {
                        break;
                    }
                    
                    //Technique for determining the child element of body
                    //and break accordingly.

                    switch (reader.LocalName.ToLower())
                    {
                        // Matching uses the lower-cased local name, so <P> and <p> take the same
                        // path. Every case runs its processor, sets contentFlag and then records
                        // the tag, in that order.
                        case "p":
                            ParagraphElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("p");
                            break;
                        case "pre":
                            PreElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("pre");
                            break;
                        case "div":
                            DivElement.Process(reader, bodyXmlWriter, contentStack);
                            // For div, the buffer writer's CurrentDocument is read after the
                            // processor has finished, and divlist gets one entry per div.
                            div = bodyXmlWriter.CurrentDocument;
                            divlist.Add(div);
                            contentFlag = true;
                            contentStack.Add("div");
                            break;
                        case "blockquote":
                            BlockquoteElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("blockquote");
                            break;
                        case "address":
                            AddressElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("address");
                            break;
                        case "hr":
                            HorizontalRuleElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("hr");
                            break;
                        case "table":
                            TableElement.Process(reader, bodyXmlWriter, contentStack);
                            // Tables are recorded in divlist the same way as div, so their areas
                            // are also taken off the page area.
                            div = bodyXmlWriter.CurrentDocument;
                            divlist.Add(div);
                            contentFlag = true;
                            contentStack.Add("table");
                            break;
                        case "h1":
                            // All six heading levels share one processor, which is told the level
                            // through the tag name.
                            HeadingElement.Process(reader, bodyXmlWriter, "h1", contentStack);
                            contentFlag = true;
                            contentStack.Add("h1");
                            break;
                        case "h2":
                            HeadingElement.Process(reader, bodyXmlWriter, "h2", contentStack);
                            contentFlag = true;
                            contentStack.Add("h2");
                            break;
                        case "h3":
                            HeadingElement.Process(reader, bodyXmlWriter, "h3", contentStack);
                            contentFlag = true;
                            contentStack.Add("h3");
                            break;
                        case "h4":
                            HeadingElement.Process(reader, bodyXmlWriter, "h4", contentStack);
                            contentFlag = true;
                            contentStack.Add("h4");
                            break;
                        case "h5":
                            HeadingElement.Process(reader, bodyXmlWriter, "h5", contentStack);
                            contentFlag = true;
                            contentStack.Add("h5");
                            break;
                        case "h6":
                            HeadingElement.Process(reader, bodyXmlWriter, "h6", contentStack);
                            contentFlag = true;
                            contentStack.Add("h6");
                            break;
                        case "abbr":
                            AbbrElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("abbr");
                            break;
                        case "acronym":
                            AcronymElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("acronym");
                            break;
                        case "br":
                            // br goes to LineBreakConverter, which checks the last contentStack
                            // entry before this br is appended.
                            LineBreakConverter.WriteLineBreak(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("br");
                            break;
                        case "cite":
                            CiteElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("cite");
                            break;
                        case "code":
                            CodeElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("code");
                            break;
                        case "dfn":
                            DfnElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("dfn");
                            break;
                        case "em":
                            EmElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("em");
                            break;
                        case "kbd":
                            KbdElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("kbd");
                            break;
                        case "q":
                            QElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("q");
                            break;
                        case "samp":
                            SampElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("samp");
                            break;
                        case "span":
                            SpanElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("span");
                            break;
                        case "strong":
                            StrongElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("strong");
                            break;
                        case "var":
                            VarElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("var");
                            break;
                        case "b":
                            BoldElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("b");
                            break;
                        case "big":
                            BigElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("big");
                            break;
                        case "i":
                            ItalicElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("i");
                            break;
                        case "small":
                            SmallElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("small");
                            break;
                        case "sub":
                            SubElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("sub");
                            break;
                        case "sup":
                            SupElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("sup");
                            break;
                        case "tt":
                            TeletypeElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("tt");
                            break;
                        case "del":
                            DelElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("del");
                            break;
                        case "ins":
                            InsElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("ins");
                            break;
                        case "bdo":
                            BdoElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("bdo");
                            break;
                        case "img":
                            ImageElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("img");
                            break;
                        case "a":
                            AnchorElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("a");
                            break;
                        case "ol":
                            OrderedListElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("ol");
                            break;
                        case "ul":
                            UnorderedListElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("ul");
                            break;
                        case "dl":
                            DefinitionListElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("dl");
                            break;
                        case "li":
                            // A li found directly inside body is wrapped in its own fo:list-block,
                            // so each such stray item gets a separate list block around it.
                            bodyXmlWriter.WriteStartElement("fo:list-block");
                            ListItemElement.Process(reader, bodyXmlWriter, true, 0, contentStack);
                            bodyXmlWriter.WriteEndElement();
                            contentFlag = true;
                            contentStack.Add("li");
                            break;
                        case "script":
                            // The script processor is not given contentStack, though the tag is
                            // still recorded in it.
                            ScriptElement.Process(reader, bodyXmlWriter);
                            contentFlag = true;
                            contentStack.Add("script");
                            break;
                        case "font":
                            FontElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("font");
                            break;
                        case "form":
                            FormElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("form");
                            break;

                        case "label":
                            LabelElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("label");
                            break;

                        case "input":
                            // addBrowse starts false for every input and is set through the ref
                            // parameter. When it is set, an inline with a light grey outset border
                            // and the text "Browse..." is written right after the input.
                            bool addBrowse = false;
                            InputElement.Process(reader, bodyXmlWriter, ref addBrowse);
                            if (addBrowse)
                            {
                                bodyXmlWriter.WriteStartElement("fo:inline");
                                bodyXmlWriter.WriteAttributeString("margin-left", "2pt");
                                bodyXmlWriter.WriteAttributeString("margin-right", "2pt");
                                bodyXmlWriter.WriteAttributeString("background", "lightgrey");
                                bodyXmlWriter.WriteAttributeString("border", "1pt lightgrey outset");
                                bodyXmlWriter.WriteString("Browse...");
                                bodyXmlWriter.WriteEndElement();
                            }
                            contentFlag = true;
                            contentStack.Add("input");
                            break;
                        case "textarea":
                            TextareaElement.Process(reader, bodyXmlWriter, contentStack);
                            contentFlag = true;
                            contentStack.Add("textarea");
                            break;
                        // Names not listed write nothing here and leave contentFlag unchanged.
                        default:
                            break;
                    }
                }

                // Closes the buffered document; this runs only when the body was not self-closing.
                bodyXmlWriter.EndFoDocument();

            }

            // Perform the keys which are not defined in HTML.

            Hashtable keys = new Hashtable();

            // keys is a copy of bodyattr taken before KeysParse runs. The margin and font values
            // written later come from this copy, so later removals from bodyattr (color,
            // text-align, bgcolor) do not affect them.
            foreach (string appKeys in bodyattr.Keys)
            {
                keys.Add(appKeys, bodyattr[appKeys]);
            }

            // The object is discarded; the constructor is called only for its work on bodyattr.
            new KeysParse(bodyattr);

            // Without div or table children, the page area is the outer writer's area as parsed by
            // XmlValueAttribute.
            Core.Xml.XmlValueAttribute myattr = new Core.Xml.XmlValueAttribute(null, xmlWriter.area);
            if (divlist.Count > 0)
            {
                string appAreaQuadrant = xmlWriter.area;
                // Each recorded document is subtracted in order from the running value. With two
                // divs d1 and d2, the result is SubtractArea(SubtractArea(area, d1), d2).
                for (int i = 0; i < divlist.Count; i++)
                {
                    appAreaQuadrant = bodyXmlWriter.SubtractArea(appAreaQuadrant, divlist[i] as string);
                }
                myattr = new Core.Xml.XmlValueAttribute(null, appAreaQuadrant);
            }

            // The area is rewritten in the form produced by XmlValueAttribute before any padding
            // is appended.
            xmlWriter.area = myattr.ToString();

            if (bodyattr.Contains("padding-left"))
            {
                // Padding joins the area expression only when its text contains none of em, ex or
                // %. Example: area "500pt" with padding-left "10px" becomes "500pt + 10px".
                if (bodyattr["padding-left"].ToString().IndexOf("em") == -1 && bodyattr["padding-left"].ToString().IndexOf("ex") == -1 && bodyattr["padding-left"].ToString().IndexOf("%") == -1)
                {
                    xmlWriter.area += " + " + bodyattr["padding-left"];
                }
            }

            if (bodyattr.Contains("padding-right"))
            {
                // Right padding follows the same rule, so both sides can add a term, e.g. "500pt +
                // 10px + 5px".
                if (bodyattr["padding-right"].ToString().IndexOf("em") == -1 && bodyattr["padding-right"].ToString().IndexOf("ex") == -1 && bodyattr["padding-right"].ToString().IndexOf("%") == -1)
                {
                    xmlWriter.area += " + " + bodyattr["padding-right"];
                }
            }

            // Pixels are converted by plain text replacement: each px unit becomes pt multiplied
            // by 0.7443, so "10px" turns into "10pt*0.7443". Both strings are then reparsed by
            // XmlValueAttribute.
            xmlWriter.area = xmlWriter.area.Replace("px", "pt*0.7443");
            xmlWriter.areaq = xmlWriter.areaq.Replace("px", "pt*0.7443");

            myattr = new Core.Xml.XmlValueAttribute(null, xmlWriter.area);
            xmlWriter.area = myattr.ToString();
            Core.Xml.XmlValueAttribute myqattr = new Core.Xml.XmlValueAttribute(null, xmlWriter.areaq);
            xmlWriter.areaq = myqattr.ToString();

            // Any comma left in the reparsed strings is turned into a dot, e.g. "7,443pt" becomes
            // "7.443pt".
            xmlWriter.area = xmlWriter.area.Replace(",", ".");
            xmlWriter.areaq = xmlWriter.areaq.Replace(",", ".");
            // The computed area goes to Area here. The next lines overwrite area and areaq with
            // the configured page width and height in points, and those are the values that
            // page-width and page-height receive.
            xmlWriter.Area(xmlWriter.area);
            NumericAttribute myPixel = new NumericAttribute(xmlWriter.Settings.Page.Width, NumericAttribute.LengthKind.Point);
            xmlWriter.area = myPixel.ToString();
            NumericAttribute myrPixel = new NumericAttribute(xmlWriter.Settings.Page.Height, NumericAttribute.LengthKind.Point);
            xmlWriter.areaq = myrPixel.ToString();

            // The layout master set defines one simple page master named "only", whose region-body
            // carries the body properties; the page-sequence-master refers to it as a repeatable
            // master.
            xmlWriter.WriteStartElement("fo:layout-master-set");
            xmlWriter.WriteStartElement("fo:simple-page-master");
            xmlWriter.WriteAttributeString("page-width", xmlWriter.area);
            xmlWriter.WriteAttributeString("page-height", xmlWriter.areaq);
            xmlWriter.WriteAttributeString("master-name", "only");
            xmlWriter.WriteStartElement("fo:region-body");

            // When both keys exist, the explicit background-color wins and bgcolor is dropped.
            // Otherwise bgcolor's value is copied to background-color and bgcolor itself stays in
            // the table.
            if (bodyattr.Contains("bgcolor"))
            {
                if (!bodyattr.Contains("background-color"))
                {
                    bodyattr.Add("background-color", bodyattr["bgcolor"]);
                }
                else
                {
                    bodyattr.Remove("bgcolor");
                }
            }
            // Every remaining entry becomes a region-body attribute, in Hashtable enumeration
            // order rather than insertion order. text-align and color are skipped because they go
            // on the content blocks below.
            foreach (String appKey in bodyattr.Keys)
            {
                if(appKey!="text-align" && appKey!="color")
                    xmlWriter.WriteAttributeString(appKey, bodyattr[appKey] as string);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("fo:page-sequence-master");
            xmlWriter.WriteAttributeString("master-name", "all-pages");
            xmlWriter.WriteStartElement("fo:repeatable-page-master-reference");
            xmlWriter.WriteAttributeString("master-reference", "only");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            // The page sequence refers to the single page master and takes its title from the
            // outer writer.
            xmlWriter.WriteStartElement("fo:page-sequence");
            xmlWriter.WriteAttributeString("master-reference", "only");

            xmlWriter.WriteStartElement("fo:title");

            xmlWriter.WriteString(xmlWriter.Title);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("fo:flow");
            xmlWriter.WriteAttributeString("flow-name", "xsl-region-body");


            // An empty block with 0.01pt bottom padding is written ahead of the content block.
            xmlWriter.WriteStartElement("fo:block");
            xmlWriter.WriteAttributeString("padding-bottom", "0.01pt");
            xmlWriter.WriteEndElement();
            // Opens the main content block. Each side margin comes from keys when present and
            // otherwise from the page crop setting in points. A margin shorthand, when present, is
            // written in addition to the four sides.
            xmlWriter.WriteStartElement("fo:block");

            if (keys.Contains("margin"))
            {
                xmlWriter.WriteAttributeString("margin", keys["margin"] as string);
            }

            if (keys.Contains("margin-top"))
            {
                xmlWriter.WriteAttributeString("margin-top", keys["margin-top"] as string);
            }
            else
            {
                xmlWriter.WriteAttributeString("margin-top", new NumericAttribute(xmlWriter.Settings.Page.CropTop, NumericAttribute.LengthKind.Point).ToString());
            }

            if (keys.Contains("margin-left"))
            {
                xmlWriter.WriteAttributeString("margin-left", keys["margin-left"] as string);
            }
            else
            {
                xmlWriter.WriteAttributeString("margin-left", new NumericAttribute(xmlWriter.Settings.Page.CropLeft, NumericAttribute.LengthKind.Point).ToString());
            }

            if (keys.Contains("margin-right"))
            {
                xmlWriter.WriteAttributeString("margin-right", keys["margin-right"] as string);
            }
            else
            {
                xmlWriter.WriteAttributeString("margin-right", new NumericAttribute(xmlWriter.Settings.Page.CropRight, NumericAttribute.LengthKind.Point).ToString());
            }

            if (keys.Contains("margin-bottom"))
            {
                xmlWriter.WriteAttributeString("margin-bottom", keys["margin-bottom"] as string);
            }
            else
            {
                xmlWriter.WriteAttributeString("margin-bottom", new NumericAttribute(xmlWriter.Settings.Page.CropBottom, NumericAttribute.LengthKind.Point).ToString());
            }
            // Font properties are copied from keys only when present; with none set, the block
            // inherits the defaults.
            if (keys.Contains("font"))
            {
                xmlWriter.WriteAttributeString("font", keys["font"] as string);
            }
            if (keys.Contains("font-family"))
            {
                xmlWriter.WriteAttributeString("font-family", keys["font-family"] as string);
            }
            if (keys.Contains("font-style"))
            {
                xmlWriter.WriteAttributeString("font-style", keys["font-style"] as string);
            }
            if (keys.Contains("font-weight"))
            {
                xmlWriter.WriteAttributeString("font-weight", keys["font-weight"] as string);
            }
            if (keys.Contains("font-size"))
            {
                xmlWriter.WriteAttributeString("font-size", keys["font-size"] as string);
            }
            if (keys.Contains("font-variant"))
            {
                xmlWriter.WriteAttributeString("font-variant", keys["font-variant"] as string);
            }
            if (keys.Contains("font-stretch"))
            {
                xmlWriter.WriteAttributeString("font-stretch", keys["font-stretch"] as string);
            }
            // Colour is written on this block and then removed from bodyattr; it was kept off the
            // region-body above.
            if (bodyattr.Contains("color"))
            {
                xmlWriter.WriteAttributeString("color", bodyattr["color"] as string);
                bodyattr.Remove("color");
            }

            // text-align opens an extra nested block around the content so the alignment applies
            // to it; alignBlock records that this block must be closed after the content.
            bool alignBlock = bodyattr.Contains("text-align");
            if (alignBlock)
            {
                xmlWriter.WriteStartElement("fo:block");
                xmlWriter.WriteAttributeString("text-align", bodyattr["text-align"] as string);
                bodyattr.Remove("text-align");
            }
            // The buffered FO is written raw, without escaping, only when some child was
            // converted. EndBlock is then given the buffer writer.
            if (contentFlag)
            {
                xmlWriter.WriteRaw(bodyWriter.ToString());
                xmlWriter.EndBlock(bodyXmlWriter);
            }
            if (alignBlock)
            {
                xmlWriter.WriteEndElement();
            }

            // Closes the content block, the flow and the page sequence, in that order; the layout
            // master set was closed earlier.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.EndBlock();
        }
    }
}
