/*
 * ProcessDocument fixes the order of the walk: resources, then pages, then placed documents, then
 * the outline, entries and named items. WriteDocument itself is left to the subclass. Each step
 * ends in an empty virtual hook, so an output format only overrides the hooks it needs. Recorded
 * page content reaches the format through ProcessPlacement, which passes each element of a
 * builder's root GraphicsState to that element's Process with this writer as argument.
 */
using System;
using System.Collections;
using App.Drawing.Document;
using App.Drawing.Document.Layout;
using App.Drawing.Charting;
using Reader.Drawing.Colors;
using Toolkit.Drawing.Images;
using Core.Drawing.Document.Alt.Graphics; using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Walks an alternate document and hands its resources and pages to the output format.
	/// </summary>
	internal abstract class DocumentWriter
	{
		protected AltDocument document;

		public DocumentWriter (AltDocument document)
		{
			this.document = document;
		}

		public abstract void WriteDocument (System.IO.Stream output);

		#region Document

		/// <summary>
		/// Optional parts are processed only when present. An outline with no items is skipped,
		/// entries are skipped when null or empty, and named items are skipped only when null.
		/// </summary>
		protected virtual void ProcessDocument ()
		{
			ProcessResources ();
			ProcessPages ();
			ProcessContainers ();

			OutlineTree outline = document.Options.GetOutline (document);
			if (outline.Items.Count > 0)
				ProcessBookmarks (outline);

			IList entries = document.Options.GetEntries (document);
			if (entries != null && entries.Count > 0)
				ProcessEntries (entries);

			IDictionary namedItems = document.Options.GetNamedItems (document);
			if (namedItems != null)
				ProcessNamedItems (namedItems);
		}

		protected virtual void ProcessContainers ()
		{
			// For every placed document, each ItemRecord in its Properties is resolved to page
			// positions, and records with no positions are skipped.
			foreach (IDocumentItem item in document.PlacedDocuments)
			{
				foreach (ItemRecord record in item.Properties.Values)
				{
					PagePosition[] positions = document.Options.GetPositions (record);
					if (positions.Length > 0)
						ProcessRecords (positions);
				}
			}
		}

		protected virtual void ProcessRecords (PagePosition[] positions)
		{
		}

		protected virtual void ProcessBookmarks (OutlineTree outline)
		{
		}

		protected virtual void ProcessEntries (IList entries)
		{
		}

		protected virtual void ProcessNamedItems (IDictionary namedItems)
		{
		}

		#endregion Document

		#region Resources

		/// <summary>
		/// Each category is visited only when it has members, in this fixed order. Content elements
		/// get a fresh grouping table on each run.
		/// </summary>
		protected virtual void ProcessResources ()
		{
			if (document.Resources.Fonts.Count > 0)
				ProcessShapeResources ();
			if (document.Resources.Images.Count > 0)
				ProcessImageResources ();
			if (document.Resources.Colors.Count > 0)
				ProcessColorSpaces ();
			if (document.Resources.Shapes.Count > 0)
				ProcessShapes ();
			if (document.Resources.ImageRefs.Count > 0)
				ProcessImageRefs ();
			if (document.Resources.ContentElements.Count > 0)
				ProcessContentElements (new Hashtable ());
		}

		protected virtual void ProcessShapeResources ()
		{
			foreach (DictionaryEntry entry in document.Resources.Fonts)
				ProcessShapeResource ((IFontFace) entry.Key, (ShapeResource) entry.Value);
		}

		protected virtual void ProcessShapeResource (IFontFace font, ShapeResource resource)
		{
		}

		protected virtual void ProcessImageResources ()
		{
			foreach (DictionaryEntry entry in document.Resources.Images)
				ProcessImageResource ((System.Drawing.Image) entry.Key, (ImageResource) entry.Value);
		}

		protected virtual void ProcessImageResource (System.Drawing.Image image, ImageResource resource)
		{
		}

		protected virtual void ProcessColorSpaces ()
		{
			Hashtable colorSpaces = new Hashtable ();

			foreach (DictionaryEntry entry in document.Resources.Colors)
			{
				// Each color is dispatched on its profile name and cast to the matching type. Keys
				// with any other profile name are passed over.
				switch (((IColor) entry.Key).Profile.Name)
				{
					case "GradientCS":
						ProcessGradient ((GradientBrush) entry.Key, (ColorResource) entry.Value);
						break;

					case "PatternCS":
						ProcessPattern ((PatternColorSpace) entry.Key, (ColorResource) entry.Value);
						break;

					case "ICCBased":
						ProcessIccColor ((IccBasedColorSpace) entry.Key, (ColorResource) entry.Value, colorSpaces);
						break;

					case "Spot":
						ProcessSpotColor ((SpotColorSpace) entry.Key, (ColorResource) entry.Value);
						break;
				}
			}

			// ICC colors can collect their spaces in colorSpaces. The map is handed on once, after
			// all colors, and only if something was added.
			if (colorSpaces.Count > 0)
				ProcessColorSpaceMap (colorSpaces);
		}

		protected virtual void ProcessGradient (GradientBrush gradient, ColorResource resource)
		{
		}

		protected virtual void ProcessPattern (PatternColorSpace pattern, ColorResource resource)
		{
		}

		protected virtual void ProcessIccColor (IccBasedColorSpace color, ColorResource resource, IDictionary colorSpaces)
		{
		}

		protected virtual void ProcessSpotColor (SpotColorSpace color, ColorResource resource)
		{
		}

		protected virtual void ProcessColorSpaceMap (IDictionary colorSpaces)
		{
		}

		protected virtual void ProcessShapes ()
		{
			// Layers and shapes are merged into one table, and a key found in both keeps the
			// Shapes value because Shapes is written second. Layers are only visited here, so they
			// are skipped when Shapes is empty, since ProcessResources calls this method only
			// then.
			ResourceTable shapes = new ResourceTable ();

			foreach (DictionaryEntry entry in document.Resources.Layers)
				shapes[entry.Key] = entry.Value;

			foreach (DictionaryEntry entry in document.Resources.Shapes)
				shapes[entry.Key] = entry.Value;

			// Group keys go to ProcessGroup, and every other key must be an AltGraphicsBuilder.
			// The value is null when it is not an ImageResource.
			foreach (DictionaryEntry entry in shapes)
			{
				if (entry.Key is AltGroup)
					ProcessGroup ((AltGroup) entry.Key, entry.Value as ImageResource);
				else
					ProcessBuilder ((AltGraphicsBuilder) entry.Key, entry.Value as ImageResource);
			}
		}

		protected virtual void ProcessGroup (AltGroup group, ImageResource resource)
		{
			ProcessPlacements (group.Layers);
		}

		protected virtual void ProcessBuilder (AltGraphicsBuilder builder, ImageResource resource)
		{
		}

		protected virtual void ProcessImageRefs ()
		{
			foreach (DictionaryEntry entry in document.Resources.ImageRefs)
				ProcessImageRef ((PageRegion) entry.Key, (ImageRefResource) entry.Value);
		}

		protected virtual void ProcessImageRef (PageRegion region, ImageRefResource resource)
		{
		}

		/// <summary>
		/// Items are grouped under each of their ChoiceGroups, so an item in two groups appears in
		/// both lists, yet every item is processed only once.
		/// </summary>
		protected virtual void ProcessContentElements (IDictionary groups)
		{
			foreach (DictionaryEntry entry in document.Resources.ContentElements)
			{
				ChoiceItem item = (ChoiceItem) entry.Key;

				if (item.Groups != null)
				{
					foreach (ChoiceGroup group in item.Groups)
					{
						ArrayList members = groups[group] as ArrayList;
						if (members == null)
							groups[group] = members = new ArrayList ();
						members.Add (item);
					}
				}

				ProcessContentElement (item, (TextResource) entry.Value);
			}
		}

		protected virtual void ProcessContentElement (ChoiceItem item, TextResource resource)
		{
		}

		#endregion Resources

		#region Pages

		protected virtual void ProcessPages ()
		{
			foreach (AltPage page in document.Children)
				ProcessPage (page);
		}

		protected virtual void ProcessPage (AltPage page)
		{
			// Layer builders are processed before the page's collected objects. Those objects are
			// sorted by their own comparison and passed on only if there are any.
			ProcessPlacements (page.Layers.GetValueList ());

			ArrayList layers = page.CollectPageObjects ();
			layers.Sort ();
			if (layers.Count > 0)
				ProcessPageChildren (page, layers);
		}

		protected virtual void ProcessPageChildren (AltPage page, IList layers)
		{
		}

		protected virtual void ProcessPlacements (IList builders)
		{
			foreach (AltGraphicsBuilder builder in builders)
				ProcessPlacement (builder);
		}

		protected virtual void ProcessPlacement (AltGraphicsBuilder builder)
		{
			// A root node without flags has its elements handed over directly, while a flagged
			// root goes through ProcessState. With the default ProcessState both paths do the
			// same, so only an override of ProcessState sees the difference.
			if (builder.currentState.Flags == 0)
			{
				foreach (IGraphicsProcessor element in builder.currentState.Elements)
					element.Process (this);
			}
			else
			{
				ProcessState (builder.currentState);
			}
		}

		/// <summary>
		/// ProcessState and the three element hooks are protected internal, so element code in this
		/// assembly can call back into the writer from its Process.
		/// </summary>
		protected internal virtual void ProcessState (GraphicsState state)
		{
			foreach (IGraphicsProcessor element in state.Elements)
				element.Process (this);
		}

		protected internal virtual void ProcessPath (PathElement path)
		{
		}

		protected internal virtual void ProcessText (GraphicsBlock text)
		{
		}

		protected internal virtual void ProcessImage (ImageElement image)
		{
		}

		#endregion Pages
	}
}
