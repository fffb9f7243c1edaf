/*
 * Converts an HTML table into an FO table in a single pass over the reader. Because the column
 * count is known only after every row is read, the table start, caption, header, footer and body
 * rows are each written to their own StringWriter through FoWriter parts. WriteRows and WriteRow
 * return how many columns their widest row spans, and Process keeps the largest. Process then
 * writes that many fo:table-column elements, pastes header, footer and body into the table buffer,
 * and finally copies the caption and the table into the outer writer.
 */
using System;

namespace Conversion.Html
{
    using System.IO;
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the TABLE element: an fo:table of fixed layout with a column for each column of
    /// its widest row; thead, tfoot and tbody become header, footer and body (rows outside them
    /// go to a body), td and th cells spanning their colspan and rowspan, th in bold and centred.
    /// The caption is a centred block before the table. With a border attribute the table and
    /// its cells have borders; cellpadding pads the cells.
    /// </summary>
    internal class TableElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            string border = reader.GetAttribute("border");
            // An empty border attribute means a border of 1 and "0" means none; any other value,
            // or null when the attribute is absent, is kept as it is.
            if (border == "0" || border == "")
            {
                border = border == "" ? "1" : null;
            }
            string padding = reader.GetAttribute("cellpadding");
            // Without cellpadding the cells are padded by ToLength of "1".
            padding = xmlWriter.ToLength(padding == null ? "1" : padding);
            // Cells get a border only when the table has one.
            string cellBorder = border == null ? null : xmlWriter.ToLength("1") + " solid #808080";

            // The columns are known only after the rows are read: the table is written into a
            // buffer of its own, the rows into others.
            StringWriter captionText = new StringWriter();
            StringWriter tableText = new StringWriter();
            StringWriter headerText = new StringWriter();
            StringWriter footerText = new StringWriter();
            StringWriter bodyText = new StringWriter();
            FoWriter caption = Part(captionText, xmlWriter);
            FoWriter table = Part(tableText, xmlWriter);
            // The table start goes into the table buffer rather than xmlWriter, so the columns can
            // be added after it once the rows have been read.
            ContentWriter.WriteStart(reader, table, "fo:table", "table-layout", "fixed", "width", "100%", "border-collapse", "separate",
                "border", border == null ? null : xmlWriter.ToLength(border) + " outset #808080", "margin-top", "0.5em", "margin-bottom", "0.5em");
            // The width is read now, while the reader still stands on the table element, and is
            // applied through SetWidth only after the table is written.
            string width = AttributeApplier.GetWidth(reader, table);
            // The row parts copy their settings from the table part.
            FoWriter header = Part(headerText, table);
            FoWriter footer = Part(footerText, table);
            FoWriter body = Part(bodyText, table);
            int columns = 0;
            bool rowGroup = false;
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (ContentWriter.ReadChildElement(reader, depth))
                {
                    string name = reader.LocalName.ToLower();
                    // Any child other than tr closes the body group opened for loose rows, so a
                    // thead, tbody or caption never ends up inside it. For example, tr, tr, tbody,
                    // tr gives three bodies: the first two rows, the tbody, and the last row.
                    if (name != "tr" && rowGroup)
                    {
                        body.WriteEndElement();
                        rowGroup = false;
                    }
                    switch (name)
                    {
                        case "caption":
                            ContentWriter.WriteBlock(reader, caption, contentStack, "text-align", "center");
                            break;
                        case "thead":
                            // The table takes the widest row of all its groups.
                            columns = Math.Max(columns, WriteRows(reader, header, "fo:table-header", padding, cellBorder, contentStack));
                            break;
                        case "tfoot":
                            columns = Math.Max(columns, WriteRows(reader, footer, "fo:table-footer", padding, cellBorder, contentStack));
                            break;
                        case "tbody":
                            columns = Math.Max(columns, WriteRows(reader, body, "fo:table-body", padding, cellBorder, contentStack));
                            break;
                        case "tr":
                            if (!rowGroup)
                            {
                                body.WriteStartElement("fo:table-body");
                                rowGroup = true;
                            }
                            columns = Math.Max(columns, WriteRow(reader, body, padding, cellBorder, contentStack));
                            break;
                        default:
                            // Other children, such as col or colgroup, are skipped together with
                            // their content.
                            ContentWriter.SkipContent(reader);
                            break;
                    }
                }
            }
            // This closes the loose body when the last child was a tr.
            if (rowGroup)
            {
                body.WriteEndElement();
            }
            // Each column has equal proportional width. A row's count is only the sum of its
            // cells' colspans, so cells spanning down from rows above are not counted. For
            // example, td colspan="2" plus one td gives three columns.
            for (int i = 0; i < columns; i++)
            {
                table.WriteStartElement("fo:table-column");
                table.WriteAttributeString("column-width", "proportional-column-width(1)");
                table.WriteEndElement();
            }
            // Flushing pushes everything written so far into the StringWriters before their text
            // is read.
            header.Flush();
            footer.Flush();
            body.Flush();
            // XSL-FO requires the header, then the footer, then the bodies inside fo:table,
            // whatever order the HTML gave them in.
            table.WriteRaw(headerText.ToString());
            table.WriteRaw(footerText.ToString());
            // A table holds at least one body, though it be empty.
            table.WriteRaw(bodyText.ToString().Length == 0 ? "<fo:table-body/>" : bodyText.ToString());
            ContentWriter.WriteEnd(table);
            table.EndBlock(header);
            table.EndBlock(footer);
            table.EndBlock(body);
            caption.Flush();
            table.Flush();
            // The caption goes before the table, as a block of its own.
            xmlWriter.WriteRaw(captionText.ToString());
            xmlWriter.WriteRaw(tableText.ToString());
            xmlWriter.EndBlock(caption);
            xmlWriter.EndBlock(table);
            xmlWriter.SetWidth(width);
        }

        private static FoWriter Part(StringWriter text, FoWriter xmlWriter)
        {
            // A part uses the outer writer's pixel conversion and, through OtherEncoding, its
            // encoding.
            FoWriter part = new FoWriter(text, xmlWriter.ConvertPixels, xmlWriter.PixelConvertor);
            part.OtherEncoding(xmlWriter);
            return part;
        }

        /// <summary>
        /// A row group and its rows; gives the number of columns of its widest row.
        /// </summary>
        private static int WriteRows(XmlReader reader, FoWriter xmlWriter, string element, string padding, string border, ArrayList contentStack)
        {
            // Gives 0 when the group has no tr.
            int columns = 0;
            ContentWriter.WriteStart(reader, xmlWriter, element);
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (ContentWriter.ReadChildElement(reader, depth))
                {
                    // Only tr children are written; anything else in the group is skipped with its
                    // content.
                    if (reader.LocalName.ToLower() == "tr")
                    {
                        columns = Math.Max(columns, WriteRow(reader, xmlWriter, padding, border, contentStack));
                    }
                    else
                    {
                        ContentWriter.SkipContent(reader);
                    }
                }
            }
            ContentWriter.WriteEnd(xmlWriter);
            return columns;
        }

        /// <summary>
        /// A row and its cells; gives the number of columns the cells span.
        /// </summary>
        private static int WriteRow(XmlReader reader, FoWriter xmlWriter, string padding, string border, ArrayList contentStack)
        {
            int columns = 0;
            ContentWriter.WriteStart(reader, xmlWriter, "fo:table-row");
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (ContentWriter.ReadChildElement(reader, depth))
                {
                    string name = reader.LocalName.ToLower();
                    // Content that is not a cell is skipped.
                    if (name != "td" && name != "th")
                    {
                        ContentWriter.SkipContent(reader);
                        continue;
                    }
                    int span = GetSpan(reader.GetAttribute("colspan"));
                    int rows = GetSpan(reader.GetAttribute("rowspan"));
                    // The row's count adds each cell's colspan. Rowspan does not change the count
                    // of this row.
                    columns += span;
                    bool head = name == "th";
                    // A span of 1 gives no spanning attribute.
                    ContentWriter.WriteStart(reader, xmlWriter, "fo:table-cell", "number-columns-spanned", span > 1 ? span.ToString() : null,
                        "number-rows-spanned", rows > 1 ? rows.ToString() : null, "padding", padding, "border", border,
                        "font-weight", head ? "bold" : null, "text-align", head ? "center" : null);
                    // The cell's content is wrapped in an fo:block.
                    xmlWriter.WriteStartElement("fo:block");
                    ContentWriter.WriteContent(reader, xmlWriter, contentStack);
                    xmlWriter.WriteEndElement();
                    ContentWriter.WriteEnd(xmlWriter);
                    // The cell's name is added to contentStack only after the cell has been
                    // written.
                    contentStack.Add(name);
                }
            }
            ContentWriter.WriteEnd(xmlWriter);
            return columns;
        }

        private static int GetSpan(string text)
        {
            int span;
            // A missing, unreadable, zero or negative span counts as 1. For example, "3" gives 3,
            // while "0", "-2", "x" and null each give 1.
            return int.TryParse(text, out span) && span > 0 ? span : 1;
        }
    }
}
