/*
 * Builds the geometry of a page from a simple-page-master: the page box, the content box inside
 * the page margins, and one rectangle per named region. PageLayout2 is a base whose members all
 * return null or do nothing. SimplePageLayout computes everything in its constructor and
 * afterwards only answers lookups. The constructor resolves width and height through
 * ResolvePageLength and subtracts the master's margins. It then makes two passes over the region
 * children: the first sizes each region from the inner area, the second trims before/after and
 * start/end regions against each other. PageRegion records each result with its source element.
 */
using System;
using System.Collections;
using Core.Xml;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Spans;
using AppCore = App.Core;
using XmlParsing = Xml.Parsing;

namespace App.Xml.Formatting.PageLayout
{
	using LengthValue = global::Core.Xml.NumericAttribute;

	/// <summary>
	/// Base layout with no geometry: callers get null areas, null region keys and no regions.
	/// </summary>
	internal class PageLayout2
	{
		public virtual PageRegion GetRegion(QualifiedName regionName)
		{
			return null;
		}
		public virtual void AddRegions(ArrayList regions)
		{
		}
		public virtual FormattingContext OuterArea
		{
			get
			{
				return null;
			}
		}
		public virtual FormattingContext InnerArea
		{
			get
			{
				return null;
			}
		}
		public virtual ICollection RegionKeys
		{
			get
			{
				return null;
			}
		}

		#region PageLayout2.SimplePageLayout
		public class SimplePageLayout : PageLayout2
		{
			private FormattingContext outerArea;
			private FormattingContext innerArea;

			private PageMaster pageMaster;
			/// <summary>
			/// Region name to PageRegion, filled once at the end of the constructor.
			/// </summary>
			private IDictionary regions = new Hashtable();

			/// <summary>
			/// Value provider passed to every length evaluation. GetValue reports the element
			/// currently being measured, so Current is moved to each region before that region's
			/// attributes are applied.
			/// </summary>
			private class CurrentHolder : XmlParsing.ValueProvider
			{
				private FoElement currentElement;
				public CurrentHolder()
				{
				}
				public FoElement Current
				{
					get
					{
						return currentElement;
					}
					set
					{
						currentElement = value;
					}
				}
				public override object GetValue()
				{
					if (currentElement != null)
						return ElementInfo.Create(currentElement);
					return null;
				}
			}
			public SimplePageLayout(PageMaster master, FoSettings settings, FormattingContext pageSize, AppCore.Recorder recorder)
			{
				CurrentHolder holder = new CurrentHolder();
				if (settings != null)
					holder.FontSize = settings.Font.Size;
				holder.Current = master;

				Hashtable areas = new Hashtable();

				// simple-page-master
				pageMaster = master;

				// page-size
				IXmlAttribute width = null;
				IXmlAttribute height = null;

				// Size source priority is the master's own page-width/page-height, then the preset
				// page, then the settings, then 21 by 27.9 cm. Only the first source present is
				// handed to ResolvePageLength, which falls back further if that source does not
				// measure.
				if (master != null)
				{
					width = master[FoNames.PageWidth];
					height = master[FoNames.PageHeight];
				}
				else if (pageSize != null)
				{
					width = new LengthValue(pageSize.Width, LengthValue.LengthKind.Point);
					height = new LengthValue(pageSize.Height, LengthValue.LengthKind.Point);
				}
				else if (settings != null)
				{
					width = new LengthValue(settings.Page.Width, LengthValue.LengthKind.Point);
					height = new LengthValue(settings.Page.Height, LengthValue.LengthKind.Point);
				}
				else
				{
					width = new LengthValue(21d, LengthValue.LengthKind.Centimeter);
					height = new LengthValue(27.9, LengthValue.LengthKind.Centimeter);
				}

				double pageWidth = ResolvePageLength(width, holder, pageSize, settings, true, master, recorder);
				double pageHeight = ResolvePageLength(height, holder, pageSize, settings, false, master, recorder);

				// Origin at the page's top-left corner: left 0, right pageWidth, bottom
				// pageHeight, top 0; direction comes from the preset page or defaults to
				// left-to-right.
				outerArea = FormattingContext.Create(0d, pageWidth, pageHeight, 0d, pageSize == null ? AppCore.BidiDirection.LeftToRight : pageSize.Direction);
				// Starts equal to the page box and then shrinks by each margin; every region
				// begins from its own clone of it.
				innerArea = outerArea.Clone();

				// page margin
				RegionSet margins = new RegionSet(outerArea.Direction, master);
				// Master margins receive the settings' crop value for their side as the third
				// argument, or 0 with no settings; the region-body margins below always pass 0.
				margins.Left.Resolve(holder, pageWidth, settings == null ? 0d : settings.Page.CropLeft, recorder);
				margins.Right.Resolve(holder, pageWidth, settings == null ? 0d : settings.Page.CropRight, recorder);
				margins.Top.Resolve(holder, pageHeight, settings == null ? 0d : settings.Page.CropTop, recorder);
				margins.Bottom.Resolve(holder, pageHeight, settings == null ? 0d : settings.Page.CropBottom, recorder);
				innerArea.Left -= margins.Left.Length;
				innerArea.Right -= margins.Right.Length;
				innerArea.Top -= margins.Top.Length;
				innerArea.Bottom -= margins.Bottom.Length;

				// Kept across the loop because the second pass needs all four. NaN in beforeExtent
				// or afterExtent later marks a region whose precedence attribute has Type 2.
				double beforeExtent = 0d;
				double afterExtent = 0d;
				double startExtent = 0d;
				double endExtent = 0d;
				Hashtable elements = new Hashtable();

				if (master != null && master.Contents != null)
				{
					foreach (FoElement region in master.Contents)
					{
						QualifiedName regionName = (region[FoNames.RegionName] as MasterReference).Key;

						// A separate clone per region, so edits here reach neither innerArea nor
						// the other regions.
						FormattingContext area = innerArea.Clone();

						holder.Current = region;

						switch (region.Name.Name)
						{
							case "region-body":
								RegionSet regionMargins = new RegionSet(outerArea.Direction, region);
								regionMargins.Left.Resolve(holder, pageWidth, 0d, recorder);
								regionMargins.Right.Resolve(holder, pageWidth, 0d, recorder);
								regionMargins.Bottom.Resolve(holder, pageHeight, 0d, recorder);
								regionMargins.Top.Resolve(holder, pageHeight, 0d, recorder);
								area.Left -= regionMargins.Left.Length;
								area.Right -= regionMargins.Right.Length;
								area.Top -= regionMargins.Top.Length;
								area.Bottom -= regionMargins.Bottom.Length;
								break;

							case "region-before":
								// Measured against the page's reference length. An unmeasurable
								// extent adds a warning, counts as 0 and leaves the area's edges
								// as they were.
								beforeExtent = region[FoNames.Extent].Apply(holder, outerArea.ReferenceLength).Measure();
								if (double.IsNaN(beforeExtent))
								{
									recorder.Messages.Add(new AppCore.Warning("Invalid extent specified.", "FO", ElementInfo.Create(region)));
									beforeExtent = 0d;
								}
								else
								{
									area.After = -area.Before + beforeExtent;
								}
								// Replaces the measured extent with NaN as a flag for the second
								// pass; this also happens after an invalid extent was reset to 0.
								if (region[FoNames.Precedence].Type == 2)
									beforeExtent = double.NaN;
								break;

							case "region-after":
								afterExtent = region[FoNames.Extent].Apply(holder, outerArea.ReferenceLength).Measure();
								if (double.IsNaN(afterExtent))
								{
									recorder.Messages.Add(new AppCore.Warning("Invalid extent specified.", "FO", ElementInfo.Create(region)));
									afterExtent = 0d;
								}
								else
								{
									area.Before = -area.After + afterExtent;
								}
								if (region[FoNames.Precedence].Type == 2)
									afterExtent = double.NaN;
								break;

							case "region-start":
								startExtent = region[FoNames.Extent].Apply(holder, outerArea.ReferenceLength).Measure();
								if (double.IsNaN(startExtent))
								{
									recorder.Messages.Add(new AppCore.Warning("Invalid extent specified.", "FO", ElementInfo.Create(region)));
									startExtent = 0d;
								}
								else
								{
									area.End = -area.Start + startExtent;
								}
								break;

							case "region-end":
								endExtent = region[FoNames.Extent].Apply(holder, outerArea.ReferenceLength).Measure();
								if (double.IsNaN(endExtent))
								{
									recorder.Messages.Add(new AppCore.Warning("Invalid extent specified.", "FO", ElementInfo.Create(region)));
									endExtent = 0d;
								}
								else
								{
									area.Start = -area.End + endExtent;
								}
								break;

							default:
								break;
						}

						// A later region with the same name replaces the earlier one in both
						// tables.
						areas[regionName] = area;
						elements[regionName] = region;
					}

					//region-start/end 的相對位置
					foreach (FoElement region in master.Contents)
					{
						// Second pass, run only after all extents are known, because a start
						// region may come before the before region in document order. Example: a
						// before extent of 2 with precedence Type 2 turns beforeExtent into NaN.
						// The before region then loses the start and end extents on its sides, and
						// start/end regions keep their full height. Without that precedence, the
						// start and end regions lose 2 on their before side instead.
						QualifiedName regionName = (region[FoNames.RegionName] as MasterReference).Key;

						FormattingContext area = areas[regionName] as FormattingContext;
						switch (region.Name.Name)
						{
							case "region-before":
								if (double.IsNaN(beforeExtent))
								{
									area.Start -= startExtent;
									area.End -= endExtent;
								}
								break;
							case "region-after":
								if (double.IsNaN(afterExtent))
								{
									area.Start -= startExtent;
									area.End -= endExtent;
								}
								break;
							case "region-start":
							case "region-end":
								if (!double.IsNaN(beforeExtent))
									area.Before -= beforeExtent;
								if (!double.IsNaN(afterExtent))
									area.After -= afterExtent;
								break;

							default:
								break;
						}
					}
				}

				foreach (DictionaryEntry entry in areas)
				{
					regions[entry.Key] = new PageRegion(entry.Key as QualifiedName, entry.Value
					 as FormattingContext, outerArea, elements[entry.Key] as FoElement);
				}
			}

			/// <summary>
			/// Returns a positive measured length, trying in turn the given value, the preset page
			/// size, the settings page size and a 21 or 27.9 cm fallback. Type 2 goes straight to
			/// the fallbacks without a warning; Type 1 first warns that the length is indefinite.
			/// The last step loops once more with useDefault cleared, so the fallback length is
			/// measured like any other.
			/// </summary>
			private static double ResolvePageLength(IXmlAttribute length, CurrentHolder holder, FormattingContext pageSize, FoSettings settings, bool horizontal, FoElement master, AppCore.Recorder recorder)
			{
				string dimension = horizontal ? "page-width" : "page-height";
				bool useDefault = length.Type == 2;
				if (length.Type == 1)
				{
					recorder.Messages.Add(new AppCore.Warning("Indefinite " + dimension + " specified for paginate output", "FO", ElementInfo.Create(master)));
					useDefault = true;
				}

				while (true)
				{
					if (!useDefault)
					{
						double value = length.Apply(holder, double.NaN).Measure();
						if (!double.IsNaN(value) && value > 0d)
							return value;
						recorder.Messages.Add(new AppCore.Warning("Invalid " + dimension + " specified for paginate output", "FO", ElementInfo.Create(master)));
					}

					// A preset page size is returned as is, without the positive check applied to
					// the other sources.
					double presetLength = pageSize == null ? double.NaN : (horizontal ? pageSize.Width : pageSize.Height);
					if (!double.IsNaN(presetLength))
						return presetLength;

					// Settings sizes are wrapped as point values so they pass through the same
					// evaluation as attribute values.
					length = new LengthValue(horizontal ? settings.Page.Width : settings.Page.Height, LengthValue.LengthKind.Point);
					double settingsLength = length.Apply(holder, double.NaN).Measure();
					if (!double.IsNaN(settingsLength) && settingsLength > 0d)
						return settingsLength;
					if (length.Type != 2)
						recorder.Messages.Add(new AppCore.Warning("Invalid " + dimension + " specified for paginate output", "FO", ElementInfo.Create(master)));

					length = new LengthValue(horizontal ? 21d : 27.9, LengthValue.LengthKind.Centimeter);
					useDefault = false;
				}
			}

			public override FormattingContext OuterArea
			{
				get
				{
					return outerArea;
				}
			}

			public override FormattingContext InnerArea
			{
				get
				{
					return innerArea;
				}
			}

			public override PageRegion GetRegion(QualifiedName regionName)
			{
				// Returns null for an unknown name, since the Hashtable indexer yields null rather
				// than throwing for absent keys.
				return regions[regionName] as PageRegion;
			}

			public override ICollection RegionKeys
			{
				get
				{
					return regions.Keys;
				}
			}

			public PageMaster OwnerMaster
			{
				get
				{
					return pageMaster;
				}
			}
		}
		#endregion

	}
	/// <summary>
	/// 記錄型腹方塊的節點，與大小位置
	/// </summary>
	internal class PageRegion
	{
		private FoElement sourceElement;
		private QualifiedName name;
		private FormattingContext regionArea;
		private FormattingContext outerArea;
		
		/// <summary>
		/// Stores the values as given. The page's outer area object is shared by all regions of one
		/// layout, so a change made through one region is seen by all of them.
		/// </summary>
		public PageRegion(QualifiedName regionName, FormattingContext area, FormattingContext pageArea, FoElement element)
		{
			name = regionName;
			regionArea = area;
			outerArea = pageArea;
			sourceElement = element;
		}
		public FoElement SourceElement
		{
			get
			{
				return sourceElement;
			}
		}
		public QualifiedName Name
		{
			get
			{
				return name;
			}
		}
		public FormattingContext RegionArea
		{
			get
			{
				return regionArea;
			}
		}
		public FormattingContext OuterArea
		{
			get
			{
				return outerArea;
			}
		}
	}
}
