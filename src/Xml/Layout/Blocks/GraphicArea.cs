using System;
using System.Collections;
using System.IO;
using System.Xml;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders.Images;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The area of an fo:external-graphic or fo:instream-foreign-object in its line
	/// (LineObjects): the image its src names, or the
	/// SVG, MathML or VML it holds, loaded through the document's images (ImageLoaderRegistry),
	/// drawn at its content size in a viewport of its width and height. The content size is
	/// content-width and content-height (lengths, percentages of the image's own size, or
	/// scale-to-fit the viewport), one of them alone scaling the other with it and both keeping
	/// the image's proportions within them unless scaling is non-uniform; the image's own size
	/// where neither is given. An image that cannot be loaded
	/// leaves the registry's placeholder and a warning.
	/// </summary>
	internal class GraphicArea : AreaNode
	{
		private Image.Page image;
		private double contentWidthValue;
		private double contentHeightValue;
		private double viewportWidth;
		private double viewportHeight;

		public GraphicArea(FlowNode parent, FoElement element, FormattingState state) : base(parent, element, state)
		{
		}

		private Image.Page Load()
		{
			XmlSource source;
			if(element.Name == FoNames.ExternalGraphic)
			{
				string src = FoFunctions.Text(element[FoObjectNames.Src]);
				source = src == null ? null : XmlSource.Parse(src, state.Owner);
			}
			else
				source = ForeignSource();
			if(source == null)
			{
				state.Warn("The " + element.Name.Name + " has no image; nothing is drawn.", element);
				return null;
			}
			source.Tag = element;
			Image loaded = state.Document.Resources.LoadImage(source, state.Document);
			if(loaded == null || loaded is PlaceholderImage)
				state.Warn("The image " + source.Text + " cannot be loaded; a placeholder stands in its place.", element);
			return loaded == null ? null : loaded[0];
		}

		/// <summary>
		/// The first element the instream-foreign-object holds: read again from the document's
		/// file as it is written (with its namespaces), or written out from the parsed elements
		/// for a document that is no file.
		/// </summary>
		private XmlSource ForeignSource()
		{
			string path = state.Owner.FilePath;
			XmlReader reader = path == null || !File.Exists(path) ? null : XmlSource.Create(path).CreateReader(state.Log);
			if(reader == null)
				return WrittenSource();
			try
			{
				IXmlLineInfo info = reader as IXmlLineInfo;
				while(reader.Read())
				{
					if(reader.NodeType != XmlNodeType.Element || reader.LocalName != element.Name.Name || info == null
						|| info.LineNumber != element.LineNumber || info.LinePosition != element.LinePosition)
						continue;
					if(reader.IsEmptyElement)
						return null;
					while(reader.Read() && reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement)
						;
					if(reader.NodeType != XmlNodeType.Element)
						return null;
					int line = info.LineNumber, column = info.LinePosition;
					return new XmlSource.XmlNode(reader.ReadOuterXml(), line, column, state.Owner);
				}
			}
			finally
			{
				reader.Close();
			}
			return WrittenSource();
		}

		private XmlSource WrittenSource()
		{
			foreach(FoElement child in element.Contents)
			{
				if(child is TextElement)
					continue;
				StringWriter text = new StringWriter();
				using(XmlTextWriter writer = new XmlTextWriter(text))
				{
					Hashtable prefixes = new Hashtable();
					prefixes["xlink"] = "http://www.w3.org/1999/xlink";
					Write(child, writer, null, prefixes);
				}
				return new XmlSource.XmlNode(text.ToString(), element.LineNumber, element.LinePosition, state.Owner);
			}
			return null;
		}

		/// <summary>
		/// Writes a parsed foreign element with its attributes and content in the namespace its
		/// xmlns gives, else its parent's; the root of SVG or MathML without one gets that of its
		/// language, and xlink its own.
		/// </summary>
		private static void Write(FoElement node, XmlWriter writer, string space, Hashtable prefixes)
		{
			if(node is TextElement)
			{
				writer.WriteString(((TextElement)node).Text);
				return;
			}
			prefixes = (Hashtable)prefixes.Clone();
			ArrayList names = new ArrayList();
			ArrayList values = new ArrayList();
			IEnumerable attributes = node.Attributes as IEnumerable;
			if(attributes != null)
				foreach(DictionaryEntry entry in attributes)
				{
					string name = ((Core.Xml.QualifiedName)entry.Key).Name;
					string value = FoFunctions.Text((Core.Xml.IXmlAttribute)entry.Value);
					if(value == null)
						value = entry.Value.ToString();
					if(name == "xmlns")
						space = value;
					else if(name.StartsWith("xmlns:"))
						prefixes[name.Substring(6)] = value;
					else
					{
						names.Add(name);
						values.Add(value);
					}
				}
			if(space == null)
				space = node.Name.Name == "svg" ? "http://www.w3.org/2000/svg" : node.Name.Name == "math" ? "http://www.w3.org/1998/Math/MathML" : "";
			writer.WriteStartElement(node.Name.Name, space);
			for(int i = 0; i < names.Count; i++)
			{
				string name = (string)names[i];
				int colon = name.IndexOf(':');
				if(colon < 0)
					writer.WriteAttributeString(name, (string)values[i]);
				else if(prefixes.ContainsKey(name.Substring(0, colon)))
					writer.WriteAttributeString(name.Substring(0, colon), name.Substring(colon + 1), (string)prefixes[name.Substring(0, colon)], (string)values[i]);
			}
			if(node.Contents != null)
				foreach(FoElement child in node.Contents)
					Write(child, writer, space, prefixes);
			writer.WriteEndElement();
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			if(image == null)
				image = Load();
			double ownWidth = image == null ? 0 : image.Origin.Width;
			double ownHeight = image == null ? 0 : image.Origin.Height;
			Open(context, true);
			double insets = context.Width - contentWidth;
			viewportWidth = FoFunctions.Length(element, FoObjectNames.Width, contentWidth);
			viewportHeight = FoFunctions.Length(element, FoObjectNames.Height, context.Available);
			contentWidthValue = ContentSize(FoObjectNames.ContentWidth, ownWidth, viewportWidth, contentWidth);
			contentHeightValue = ContentSize(FoObjectNames.ContentHeight, ownHeight, viewportHeight, double.NaN);
			bool uniform = element[FoObjectNames.Scaling].Type != 2;
			if(uniform && !double.IsNaN(contentWidthValue) && !double.IsNaN(contentHeightValue) && ownWidth > 0 && ownHeight > 0)
			{
				// Both given: the image keeps its proportions inside them.
				double scale = Math.Min(contentWidthValue / ownWidth, contentHeightValue / ownHeight);
				contentWidthValue = ownWidth * scale;
				contentHeightValue = ownHeight * scale;
			}
			if(double.IsNaN(contentWidthValue))
				contentWidthValue = uniform && !double.IsNaN(contentHeightValue) && ownHeight > 0 ? ownWidth * contentHeightValue / ownHeight : ownWidth;
			if(double.IsNaN(contentHeightValue))
				contentHeightValue = uniform && ownWidth > 0 ? ownHeight * contentWidthValue / ownWidth : ownHeight;
			if(double.IsNaN(viewportWidth))
				viewportWidth = contentWidthValue;
			if(double.IsNaN(viewportHeight))
				viewportHeight = contentHeightValue;
			// The area is as wide as the viewport with its padding, borders and indents.
			ContentContext own = new ContentContext(state);
			own.Width = viewportWidth + insets;
			own.Available = context.Available;
			own.HasContent = context.HasContent;
			Open(own, true);
			return Close(own, viewportHeight, FormatStatus.Complete, true);
		}

		/// <summary>
		/// A content-width or content-height: auto (NaN) for the other to scale it, a length, a
		/// percentage of the image's own size, or the viewport's size (the room where the
		/// viewport has none) to fit to, down to or up to.
		/// </summary>
		private double ContentSize(Core.Xml.QualifiedName name, double own, double viewport, double room)
		{
			int type = element[name].Type;
			double fit = double.IsNaN(viewport) ? room : viewport;
			switch(type)
			{
				case 2:
					return fit;
				case 3:
					return double.IsNaN(fit) ? double.NaN : Math.Min(own, fit);
				case 4:
					return double.IsNaN(fit) ? double.NaN : Math.Max(own, fit);
			}
			return FoFunctions.Length(element, name, own);
		}

		/// <summary>
		/// Paints the frame, then the image from the viewport's top-left corner, cut at the
		/// viewport.
		/// </summary>
		public override void ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
		{
			base.ProcessAttributes(painter, origin);
			if(image == null || painter.Area == null || painter.Area.ContentElement == null)
				return;
			DoublePoint corner = ContentOrigin(origin);
			DrawingContext canvas = painter.Area.ContentElement;
			canvas.SaveState().BeginClip().Rectangle(new BoundingBox(corner.X, corner.Y - viewportHeight, corner.X + viewportWidth, corner.Y)).EndPath(PageOptions2.Hidden);
			image.Paint(canvas.Parent, new BoundingBox(corner.X, corner.Y - contentHeightValue, corner.X + contentWidthValue, corner.Y), canvas, state.Log);
			canvas.RestoreState();
		}
	}
}
