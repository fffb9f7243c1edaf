/*
 * Walks a tree of SVG nodes and either emits drawing operations onto a page's content element or,
 * while measuring is set, only computes bounding boxes. Paint prepares the page, viewport and
 * document render mode, then PaintSvg and PaintItems dispatch each node by type to the shape,
 * text, use, image, anchor, symbol and container painters, which recurse back into PaintItems. The
 * painters share state that is pushed and restored around each nested element: the transform and
 * opacity stacks, the viewport, em and ex sizes, the glyph buffer and index, and the measuring,
 * localBounds and inClipPath flags. Pattern, mask, marker and symbol contents are rendered into
 * SvgTile pages and then used as pattern colors, regions or forms. GetContentSize measures the
 * root without painting when the root does not give its size directly.
 */
namespace App.Rendering
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Globalization;

    using App.Core;
    using App.Drawing.Document.Loaders;
    using Reader.Unicode;
    using Reader.Drawing;
    using App.Drawing.Document;
    using Toolkit.Drawing.Images;
    using Reader.Drawing.Colors;
    using App.Drawing.Charting;
    using global::Xml.Layout.Spans;

	internal class SvgPainter
	{
		/// <summary>
		/// WriteNumber uses these to trim trailing zeros and then a trailing decimal point from
		/// fixed-point text.
		/// </summary>
		private static char[] ZeroChars ={'0'};
        private static char[] PointChars ={'.'};

        /// <summary>
        /// Codes compared against SvgNode.Type in PaintItems and PaintClipContents; PaintUse also
        /// checks SvgElementType and SymbolElementType to decide whether a referenced node sets up
        /// its own viewport.
        /// </summary>
        private const int SvgElementType = 1;
        private const int TextElementType = 5;
        private const int ImageElementType = 12;
        private const int ShapeElementType = 14;
        private const int AnchorElementType = 18;
        private const int UseElementType = 21;
        private const int SymbolElementType = 22;
        private const int ImportElementType = 26;

        /// <summary>
        /// Codes matched against SvgShapeElement.ShapeType in DrawShapeGeometry; any other value
        /// draws nothing and yields an empty box.
        /// </summary>
        private const int RectShape = 1;
        private const int CircleShape = 2;
        private const int LineShape = 3;
        private const int PolylineShape = 4;
        private const int PolygonShape = 5;
        private const int EllipseShape = 6;
        private const int PathShape = 7;

        /// <summary>
        /// Distance of a cubic Bézier control point from the arc end, as a fraction of the radius,
        /// used to approximate each quarter of an ellipse or rounded corner; KappaComplement gives
        /// the same control point measured from the corner of the bounding rectangle.
        /// </summary>
        private const double Kappa = 0.552;
        private const double KappaComplement = 1 - Kappa;

#region Attributes

		#region define Attributes

        
        /// <summary>
        /// Base for resolving relative image and import hrefs; it is also handed to every SvgTile
        /// so tile contents resolve links the same way. Set through BaseURI.
        /// </summary>
        private System.Uri baseUri = null;
        
		/// <summary>
		/// Text pen position. PaintText resets both to zero for each text element,
		/// ApplyTextPosition and text anchoring move them, and PaintTextRun advances them.
		/// PaintTextOnPath reuses currentX as the distance along the path.
		/// </summary>
		private double currentX = 0;	//current x
		private double currentY = 0;	//current y
		/// <summary>
		/// Font-relative units handed to every length conversion. PaintContainer sets emSize from a
		/// group's font size and exSize to half of it, so a 12-unit group font gives an ex of 6.
		/// </summary>
		private double exSize = 0;	//ex size
		private double emSize = 8;	//font size
		
        /// <summary>
        /// When true, the draw methods skip all page output and only return bounds. It starts true,
        /// so GetContentSize can measure before any Paint call. MeasureBounds forces it on
        /// temporarily and puts the previous value back.
        /// </summary>
        private bool measuring = true;	// true == calculate length, false == paint

		/// <summary>
		/// When true, shape, image and use bounds are returned in the element's own coordinates
		/// instead of being mapped through TransformBounds. PaintUse and PaintSymbol turn it on
		/// while measuring what they reference.
		/// </summary>
		private bool localBounds = false;

		/// <summary>
		/// Each painted element pushes its SvgOpacity before its colors are resolved.
		/// GetStrokeOpacity and GetFillOpacity read only the top entry, so nested opacities are not
		/// multiplied together, and each push needs a matching PopOpacity.
		/// </summary>
		private System.Collections.ArrayList opacityStack = new ArrayList();
		/// <summary>
		/// Matrices pushed by elements in nesting order. TransformBounds combines every entry after
		/// the first to map measured boxes into the outer user space, and CreatePatternColor
		/// combines all of them. Each method that adds an entry also removes it before returning.
		/// </summary>
		private System.Collections.ArrayList transformStack = new ArrayList();

        private SvgRootElement root = null;
        private SvgOptions options = null;
        /// <summary>
        /// Replaced with the current root's id table by PaintSvg(IEnumerator); FindById looks use
        /// references up here.
        /// </summary>
        private Hashtable idTable = new Hashtable();
	
        /// <summary>
        /// Current viewport box. Percentage lengths resolve against its width, height or diagonal.
        /// It is replaced while nested svg elements, viewBoxes and object-bounding-box clip paths
        /// are active, and saved and restored around each of them.
        /// </summary>
        private BoundingBox viewport;

        private XpsDrawingContext drawingContext = null;
        private PageBase page = null;

		/// <summary>
		/// True only while PaintClipPath runs. PaintPath then draws nothing, text uses the hidden
		/// render mode, and shapes and text skip their own Save/Restore, so the geometry they build
		/// stays in place for the clip operation that ApplyClip issues afterwards.
		/// </summary>
		private bool inClipPath = false;
		/// <summary>
		/// Index of the next unpainted character in the glyph buffer that PaintText builds for a
		/// whole text element. Each run advances it by its character count, so runs must be visited
		/// in document order. MeasureTextWidth advances it too, which is why its callers save the
		/// index and restore or reset it.
		/// </summary>
		private int glyphIndex = 0;
		private CharacterBuffer glyphs;
        Recorder resolver = null;
        /// <summary>
        /// Fixes the decimal separator to '.' for WriteNumber, whatever the current culture is.
        /// </summary>
        NumberFormatInfo numberFormat = new NumberFormatInfo();
        /// <summary>
        /// Cleared by GetContentSize while it measures, so PaintItems skips text elements during
        /// that measurement.
        /// </summary>
        private bool paintText = true;

        public SvgRootElement CurrentNode
        {
            get{return root;}
        }

        public Recorder ResourceResolver
        {
            get{return resolver;}
        }

#endregion

#endregion

#region Constructors

        /// <summary>
        /// Only stores the root, the recorder and the drawing context. Page, viewport and options
        /// are assigned by the Paint overloads, so any painting depends on Paint having run first.
        /// </summary>
        public SvgPainter(SvgRootElement rootElement, Recorder recorder, XpsDrawingContext context)
        {
            numberFormat.NumberDecimalSeparator = ".";

            drawingContext = context;
            root = rootElement;
            resolver = recorder;
        }

#endregion

#region Painting

		//color
		private void ApplyPaintAttributes(SvgPaint paint, BoundingBox bounds)
		{
			// The viewport diagonal is the reference length for percentage dash lengths and stroke
			// widths. For a 300 by 400 viewport it is 500, so a 1% stroke width resolves to 5.
			double diagonal = System.Math.Sqrt(viewport.Width* viewport.Width + viewport.Height* viewport.Height);
			page.ContentElement.SetLineCap(paint.StrokeLineCap.Cap).SetLineJoin(paint.StrokeLineJoin.Join).SetMiterLimit(paint.StrokeMiterLimit.Value);
			// The array has one more slot than the dash list, and that last slot holds the dash
			// offset. For example, dashes 5 and 3 with offset 2 become [5, 3, 2]. An empty dash
			// list gives a one-slot array, and then SetDash is not called at all.
			double[] dashes = new double[paint.StrokeDashArray.GetCount() + 1];
			if (dashes.Length > 1)
			{
				IEnumerator dashEnumerator = paint.StrokeDashArray.GetEnumerator();
				int i = 0;
				while(dashEnumerator.MoveNext())
				{
					dashes[i ++] = (dashEnumerator.Current as SvgLengthAttribute).ToDouble(emSize, exSize, diagonal);
				}
				dashes[i] = paint.StrokeDashOffset.GetValue();
				page.ContentElement.SetDash(dashes);
			}

            // A null color means none or an unresolved paint server; the line width and stroke
            // color already set on the content element are then left unchanged.
            IColor color = ResolveColor(paint.Stroke, bounds, GetStrokeOpacity());
			if ( color != null && !paint.Stroke.IsNone )
			{
				page.ContentElement.SetLineWidth(paint.StrokeWidth.ToDouble(emSize, exSize, diagonal)).SetStrokeColor(color);
			}

            color = ResolveColor(paint.Fill, bounds, GetFillOpacity());
			if (color != null && !paint.Fill.IsNone )
			{
				page.ContentElement.SetFillColor(color);
			}
		}

		//Color
		private IColor ResolveColor(SvgPaintAttribute paint, BoundingBox bounds, double opacity)
		{
			// Plain colors are converted through the page resources with the given opacity. A
			// reference is looked up by id among root.Definitions with '#' removed, and an unknown
			// id yields null.
			if ( paint.IsNone )
				return null;
			if ( paint.GetColor() == null && !paint.IsReference )
				return null;
			if ( !paint.IsReference && !paint.IsNone )
				return paint.GetColor().ToColor(page.Resources, opacity);
			

			SvgNode server = FindPaintServer(paint.GetReference().Value.Replace("#", ""), root.Definitions);
			if (server == null) 
				return null;

			// Every paint server that is not a pattern is treated as a gradient.
			if (server is SvgPatternElement)
				return CreatePatternColor(server as SvgPatternElement, bounds, opacity);
			return CreateGradientColor(server as SvgGradientElement, bounds, opacity);
		}

		/// <summary>
		/// Resolves the pattern's attributes along its href chain, converts its tile rectangle to
		/// user space, builds the matrix that places the tile, and renders the pattern contents
		/// into an SvgTile page wrapped as a pattern color.
		/// </summary>
		private IColor CreatePatternColor(SvgPatternElement pattern, BoundingBox bounds, double opacity)
		{
			double x = 0;
			double y = 0;
			double width = 0;
			double height = 0;
			SvgLengthAttribute xAttribute = pattern.X;
			SvgLengthAttribute yAttribute = pattern.Y;
			SvgSizeAttribute widthAttribute = pattern.Width;
			SvgSizeAttribute heightAttribute = pattern.Height;
			SvgUnitsAttribute patternUnits = pattern.PatternUnits;
			SvgUnitsAttribute contentUnits = pattern.PatternContentUnits;
			SvgTransformAttribute patternTransform = pattern.PatternTransform;

			// The specified list records which attribute groups this pattern sets itself, so
			// values inherited from referenced patterns fill only the gaps. The keys are only used
			// inside this method.
			if (pattern.Href.Link.Value.Length != 0)
			{
				ArrayList specified = new ArrayList(8);
				if (!pattern.IsDefaultX)
					specified.Add("x");
				if (!pattern.IsDefaultY)
					specified.Add("y");
				if (!pattern.IsDefaultWidth)
					specified.Add("width");
				if (!pattern.IsDefaultHeight)
					specified.Add("height");
				if (!pattern.IsDefaultPatternUnits)
					specified.Add("patUnits");
				if (!pattern.IsDefaultContentUnits)
					specified.Add("patContUnits");
				if (!pattern.IsDefaultTransform)
					specified.Add("patTrm");
				if (!pattern.IsDefaultContents)
					specified.Add("cont");

				string href = pattern.Href.Link.Value.Replace("#", "");
				// Follows href links until one is empty, cannot be found among root.Definitions or
				// was followed already, so patterns that refer to each other end the loop.
				ArrayList followed = new ArrayList();
				while (href != null && href.Length != 0 && !followed.Contains(href))
				{
					followed.Add(href);
					SvgPatternElement basePattern = null;

					foreach(SvgNode definition in root.Definitions)
					{
						if ( definition is SvgPatternElement )
						{
							SvgPatternElement candidate = definition as SvgPatternElement;
							if ( candidate.Core.Id.Value == href)
							{
								basePattern = candidate;
								break;
							}
						}
					}

					// The next href is read from the pattern just found, so the chain continues
					// from it. When no pattern has the id, href becomes null and the loop ends.
					href = basePattern != null ? basePattern.Href.Link.Value.Replace("#", "") : null;
					if (basePattern != null)
					{
						if (!basePattern.IsDefaultX && !specified.Contains("x"))
						{
							xAttribute = basePattern.X;
							specified.Add("x");							
						}
						if (!basePattern.IsDefaultY && !specified.Contains("y"))
						{
							yAttribute = basePattern.Y;
							specified.Add("y");							
						}
						if (!basePattern.IsDefaultWidth && !specified.Contains("width"))
						{
							widthAttribute = basePattern.Width;
							specified.Add("width");							
						}
						if (!basePattern.IsDefaultHeight && !specified.Contains("height"))
						{
							heightAttribute = basePattern.Height;
							specified.Add("height");							
						}
						if (!basePattern.IsDefaultPatternUnits && !specified.Contains("patUnits"))
						{
							patternUnits = basePattern.PatternUnits;
							specified.Add("patUnits");							
						}
						if (!basePattern.IsDefaultContentUnits && !specified.Contains("patContUnits"))
						{
							contentUnits = basePattern.PatternContentUnits;
							specified.Add("patContUnits");							
						}
						if (!basePattern.IsDefaultTransform && !specified.Contains("patTrm"))
						{
							patternTransform = basePattern.PatternTransform;
							specified.Add("patTrm");							
						}
						if (!basePattern.IsDefaultContents && !specified.Contains("cont"))
						{
							// Inherited contents are written into this pattern element itself, so
							// the SvgTile built below sees them.
							pattern.SetContents(basePattern.Contents);
							specified.Add("cont");							
						}
					}
				}
			}

			// Raw attribute values; the unit handling that follows depends on patternUnits.
			x = xAttribute.Value;
			y = yAttribute.Value;
			width = widthAttribute.Value;
			height = heightAttribute.Value;

			// In object-bounding-box units the values are fractions of the bounds (percentages are
			// divided by 100 first), the position offset by the bounds origin. For example x 0.5
			// across bounds of width 200 at Left 10 gives 110, width 0.5 gives 100.
			if (patternUnits.Value == 1)
			{
				// A percentage such as 50 becomes 0.5 and is then multiplied by the bounds size,
				// so 50% and 0.5 give the same result.
				if (xAttribute.IsPercentage)
					x /= 100;
				x = x * bounds.Width + bounds.Left;
				if (yAttribute.IsPercentage)
					y /= 100;
				y = y* bounds.Height + bounds.Bottom;
				if (widthAttribute.IsPercentage)
					width /= 100;
				width = width * bounds.Width;
				if (heightAttribute.IsPercentage)
					height /= 100;
				height = height* bounds.Height;
			}
			else
			{
				// In user-space units only percentages are converted, against the viewport. For
				// example, x of 25% in a 400-wide viewport gives 100.
				if (xAttribute.IsPercentage)
					x = x / 100 * viewport.Width;
				if (yAttribute.IsPercentage)
					y = y / 100 * viewport.Height;
				if (widthAttribute.IsPercentage)
					width = width / 100 * viewport.Width;
				if (heightAttribute.IsPercentage)
					height = height / 100 * viewport.Height;
			}

			AffineTransform contentTransform = new AffineTransform();
			{
				// Starts from the product of every matrix on the transform stack, so the tile
				// follows the element's current user space, including the root flip.
				AffineTransform transform = new AffineTransform(1,0,0,1,0,0);
				foreach(AffineTransform item in transformStack)
					transform.Multiply(item);

				// With a viewBox, the content is scaled so the viewBox fills the tile and is
				// shifted by the negated viewBox origin. For example, a tile width of 20 over a
				// viewBox width of 10 at left 0 gives an x scale of 2. This branch does not
				// translate to x and y.
				if ( (BoundingBox)null != pattern.ViewBox)
				{
					contentTransform =
						new AffineTransform(
						width/(pattern.ViewBox.Width - pattern.ViewBox.Left),
						0,
						0,
						height/(pattern.ViewBox.Height - pattern.ViewBox.Bottom),
						0,0);
					transform.Multiply(new AffineTransform(1,0,0,1,-pattern.ViewBox.Left,-pattern.ViewBox.Bottom));
				}
				else
				{
					// Without a viewBox, any content-units value other than zero scales the
					// content by the object bounds size, and the tile is then moved to x, y.
					if (contentUnits.Value != 0)
						contentTransform =
							new AffineTransform(
							bounds.Width,
							0,
							0,
							bounds.Height,
							0,0);
					transform.Multiply(new AffineTransform(1,0,0,1,x,y));
				}

				// The pattern's own transform is multiplied in last, after the viewBox or x, y
				// placement.
				if ( patternTransform != null )
					transform.Multiply(patternTransform.Matrix);

				// The tile is in pattern space, which the transform moves to x, y.
				bounds = new BoundingBox(0, 0, width, height);
				// The tile renders the pattern contents onto a separate page of the same document.
				// The pattern color combines that page, the placement transform and the opacity.
				SvgTile tile = new SvgTile(root, pattern, page.ContentElement.Parent.Document, bounds, transform, baseUri);
                tile.ContentTransform = contentTransform;
                return new PatternColorSpace(new PatternColorSpace.PatternKind(tile.Page, transform), opacity);
			}
		}

		private IColor CreateGradientColor(SvgGradientElement gradient, BoundingBox bounds, double opacity)
		{
			// Gradient resolution, including href lookups through root.Definitions and the current
			// transform stack, is left to SvgGradientBuilder; this method only returns its color.
			return
				new SvgGradientBuilder(
				gradient,
				bounds,
				viewport,
				root.Definitions,
				transformStack,
				1,1).Color;
		}

		private void ApplyMask(SvgMaskElement mask, BoundingBox bounds)
		{
			// Masks are only painted. While measuring they neither draw nor change the returned
			// bounds.
			if ( measuring )
				return;

            // Each mask length is resolved against the object bounds in its own direction before
            // any units-specific scaling.
            double x = mask.X.ToDouble(emSize, exSize, bounds, SvgLengthAttribute.LengthDirection.X);
            double y = mask.Y.ToDouble(emSize, exSize, bounds, SvgLengthAttribute.LengthDirection.Y);
            double width = mask.Width.ToDouble(emSize, exSize, bounds, SvgLengthAttribute.LengthDirection.Width);
            double height = mask.Height.ToDouble(emSize, exSize, bounds, SvgLengthAttribute.LengthDirection.Height);

			// In object-bounding-box units, non-percentage values are treated as fractions of the
			// bounds. For example, x 0.1 over bounds 200 wide at left 10 gives 30.
			if (mask.MaskUnits.Value == 1)
			{
				if (!mask.X.IsPercentage)
					x = x * bounds.Width + bounds.Left;
				if (!mask.Y.IsPercentage)
					y = y * bounds.Height + bounds.Bottom;
				if (!mask.Width.IsPercentage)
					width = width * bounds.Width + bounds.Left;
				if (!mask.Height.IsPercentage)
					height = height * bounds.Height + bounds.Bottom;
			}

			AffineTransform transform = new AffineTransform();
			// Any content-units value other than zero maps mask contents into the bounds by
			// translating to x, y and scaling by the bounds size.
			if (mask.MaskContentUnits.Value != 0 )
			{
				transform = new AffineTransform(1,0,0,1,
				x,y);
				transform.Multiply(new AffineTransform(bounds.Width,0,0,bounds.Height,0,0));
			}


			// The mask contents are rendered into a tile page, which is drawn as a region covering
			// the whole current viewport.
			SvgTile tile = new SvgTile(root, mask, page.ContentElement.Parent.Document, bounds, transform, baseUri);
			page.ContentElement.DrawRegion(
				new PageRegion(tile.Page, viewport));
		}
		
		private void ApplyMaskReference(string maskId, BoundingBox bounds)
		{
			// Nothing happens while measuring. Ids that are missing from the root's id table, or
			// that name something other than a mask, are ignored.
			if ( measuring )
				return;

			maskId = maskId.Replace("#", "");
			Hashtable ids = root.GetIdTable();
			SvgMaskElement mask = null;
			if ( ids.ContainsKey(maskId))
				mask = ids[maskId] as SvgMaskElement;
			if ( mask != null )
				ApplyMask(mask, bounds);
		}

		/// <summary>
		/// Depth-first search through groups and paintable children for the first non-empty
		/// clip-rule. An empty result from one group lets the search continue with the next item,
		/// and the method returns "" when nothing sets a rule.
		/// </summary>
		private string FindClipRule(IEnumerator items)
		{
			string rule = "";
			while(items.MoveNext())
			{
				if ( items.Current is SvgGroupElement )
				{
					rule = FindClipRule(
						(items.Current as SvgGroupElement).Contents);
				}
				else if ( items.Current is SvgShapeElement )
					rule = (items.Current as SvgShapeElement).Clip.ClipRule.Value;
				else if ( items.Current is SvgImageElement )
					rule = (items.Current as SvgImageElement).Clip.ClipRule.Value;
				else if ( items.Current is SvgAnchorElement )
					rule = (items.Current as SvgAnchorElement).Clip.ClipRule.Value;
				else if ( items.Current is SvgTextElement )
					rule = (items.Current as SvgTextElement).Clip.ClipRule.Value;
				if ( rule.Length != 0 )
					return rule;
			}
			return rule;
		}

        /// <summary>
        /// Makes two passes over the same enumerator, so the enumerator must support Reset. Text
        /// children are painted first, then shapes and the contents of use elements. The result is
        /// true only when at least one shape was painted, directly or inside a use; a clip path
        /// holding only text returns false, and ApplyClip then issues no clip operation.
        /// </summary>
        private bool PaintClipContents(System.Collections.IEnumerator items)
		{
			bool painted = false;
			IEnumerator enumerator = items;

			while(enumerator.MoveNext())
			{
				int type = (enumerator.Current as SvgNode).Type;
				if ( type == TextElementType )
					PaintText(enumerator.Current as SvgTextElement);
			}

			enumerator.Reset();

			while(enumerator.MoveNext())
			{
				int type = (enumerator.Current as SvgNode).Type;
				switch(type)
				{
					case ShapeElementType:
					{
						PaintShape(enumerator.Current as SvgShapeElement);
						painted = true;
						break;
					}
					case UseElementType:
						painted |=  PaintClipContents((enumerator.Current as SvgUseElement).Contents.GetEnumerator());
						break;
					default:
						break;
				}
			}
			return painted;
		}

		private bool PaintClipPath(SvgClipPathElement clipPath)
		{
			// The flag stays set only while the clip contents are painted, so ordinary painting
			// after the clip is unaffected.
			inClipPath = true;
			bool painted = PaintClipContents(clipPath.Contents);
			inClipPath = false;
			return painted;
		}

		private void ApplyClip(SvgClipAttribute clip, BoundingBox bounds)
		{
			// Elements without a clip path keep the current clip state.
			if (clip.ClipPath == null)
				return;
			
			BoundingBox savedViewport = viewport;

			// In object-bounding-box units, the viewport becomes the unit square and the content
			// transform scales and offsets by the bounds. For example, with bounds 100 by 50 at
			// (10, 20), clip point (0.5, 0.5) lands at (60, 45).
			if (clip.ClipPath.Units.Value == 1 && bounds != (BoundingBox)null)
			{
				viewport = new BoundingBox(0,0,1,1);
				page.ContentElement.Concat(new AffineTransform(
					bounds.Width,0,0,bounds.Height,
					bounds.Left,bounds.Bottom));
			}

			// Rule precedence: the clip-rule on the clipPath element, then the clip-rule of the
			// referencing element, then the first rule found among the clip path's children. Only
			// "evenodd" selects even-odd clipping; anything else clips with nonzero winding.
			if (PaintClipPath(clip.ClipPath))
			{
				string rule = clip.ClipPath.Clip.ClipRule.Value;
				if (rule == null || rule.Length == 0)
				{
					if (clip.ClipRule.Value.Length == 0)										
						rule = FindClipRule(clip.ClipPath.Contents);
					else
						rule = clip.ClipRule.Value;
				}

				page.ContentElement.DrawPath(
                    rule == "evenodd" ?
					PageOptions2.ClipEvenOdd : PageOptions2.ClipNonZero);
			}

			// Undoes the bounding-box mapping by concatenating the reciprocal scale and then the
			// negated offset, and puts the saved viewport back.
			if (clip.ClipPath.Units.Value == 1 && bounds != (BoundingBox)null)
			{
				viewport = savedViewport;
				
				page.ContentElement.Concat(
					new AffineTransform(1/bounds.Width,0,0,1/bounds.Height,0,0));
				page.ContentElement.Concat(
					new AffineTransform(1,0,0,1,-bounds.Left,-bounds.Bottom));
			}
		}

		/// <summary>
		/// Runs PaintItems with measuring forced on and returns the union of the boxes it reports,
		/// using the lowest Left and Bottom and the highest Right and Top. For example, (0,0,10,10)
		/// and (5,-2,20,8) give (0,-2,20,10). With no boxes it returns a default BoundingBox. The
		/// caller's measuring value is restored before the union is computed.
		/// </summary>
		private BoundingBox MeasureBounds(System.Collections.IEnumerator items)
		{
			bool wasMeasuring = measuring;
			measuring = true;
			ArrayList boundsList = PaintItems(items);
			measuring = wasMeasuring;
			if ( boundsList.Count ==0)
				return new BoundingBox();

			// The first box seeds the extremes and is then removed, so the loop only compares the
			// remaining boxes.
			double right = (boundsList[0]as BoundingBox).Right;
			double bottom = (boundsList[0]as BoundingBox).Bottom;
			double left = (boundsList[0]as BoundingBox).Left;
			double top = (boundsList[0]as BoundingBox).Top;
			boundsList.RemoveAt(0);

			foreach(BoundingBox box in boundsList)
			{
				if (box.Right > right)
					right = box.Right;
				if (box.Left < left)
					left = box.Left;
				if (box.Bottom < bottom)
					bottom = box.Bottom;
				if (box.Top > top)
					top = box.Top;
			}
			return new BoundingBox(left, bottom, right, top);
		}

		/// <summary>
		/// Searches groups recursively, and definitions elements directly, for a reference element
		/// with the given id, and returns its href link text. When nothing matches it returns "".
		/// </summary>
		private string FindReference(string id, IEnumerator items)
		{
			string reference = "";
			bool found = false;
			while(items.MoveNext() && !found)
			{
				if ( items.Current is SvgGroupElement )
				{
					reference = 
						FindReference(id, 
						(items.Current as SvgGroupElement).Contents);
                    if (reference.Length != 0) return reference;
				}

				if ( items.Current is SvgDefinitionsElement )
				{
					IEnumerator definitions = 
						(items.Current as SvgDefinitionsElement).Contents;
					while(definitions.MoveNext())
					{
						if ( items.Current is SvgGroupElement )
						{
							reference = 
								FindReference(id, 
								(items.Current as SvgGroupElement).Contents);
							if (reference.Length != 0) return reference;
						}

						if ( definitions.Current is SvgReferenceElement && (definitions.Current as SvgReferenceElement).Core.Id.Value == id)
						{
							reference = (definitions.Current as SvgReferenceElement).GetHref().Link.Value;
							found = true;
						    return reference;
						}
					}
				}
			}
			return reference;
		}

        /// <summary>
        /// Linear search of the definitions for the first gradient or pattern whose id matches
        /// exactly; other node kinds are passed over and null is returned when nothing matches.
        /// </summary>
        private SvgNode FindPaintServer(string id, System.Collections.ArrayList definitions)
		{
            foreach (object item in definitions)
			{
                SvgNode node = (SvgNode)item;
				if ( node is SvgGradientElement )
				{
                    SvgGradientElement gradient = (SvgGradientElement)node;
					if ( id == gradient.Core.Id.Value)
					{
						return gradient;
					}
				}

				if ( node is SvgPatternElement )
				{
                    SvgPatternElement pattern = (SvgPatternElement)node;
					if ( id == pattern.Core.Id.Value)
					{
						return pattern;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Combines every transform-stack entry except the first, which is the base matrix PaintSvg
		/// or GetContentSize adds, and maps the box through the product. With fewer than two
		/// entries the box is returned unchanged.
		/// </summary>
		private BoundingBox TransformBounds(BoundingBox box)
		{
			if ( transformStack.Count < 2 )
				return box;

			AffineTransform transform = new AffineTransform();
			for(int i = 1; i < transformStack.Count; i ++)
			{
				transform = transform.Multiply(transformStack[i]as AffineTransform);
			}

			return transform.Transform(box);
		}

		/// <summary>
		/// The matrix is always recorded, but it is only concatenated onto the page while painting.
		/// Callers remove the stack entry themselves; the page-side change is undone by their
		/// Restore.
		/// </summary>
		private void PushTransform(AffineTransform transform)
		{
			transformStack.Add(transform);
			if ( !measuring )
				page.ContentElement.Concat(transform);
		}

		private void PushOpacity(SvgOpacity opacity)
		{
			opacityStack.Add(opacity);
		}

		private void PopOpacity()
		{
			// The caller must have pushed an entry; with an empty stack ArrayList.RemoveAt throws.
			opacityStack.RemoveAt(opacityStack.Count - 1);
		}

		private double GetStrokeOpacity()
		{
			// Reads only the innermost opacity, so an outer group's opacity is not combined with
			// it. An empty stack makes this throw.
			return ((SvgOpacity)opacityStack[opacityStack.Count - 1]).Stroke.GetValue();
		}

		private double GetFillOpacity()
		{
			return ((SvgOpacity)opacityStack[opacityStack.Count - 1]).Fill.GetValue();
		}

		/// <summary>
		/// Dispatches on the shape type. Whether the chosen draw method emits path operations
		/// depends on measuring; every branch returns the shape's bounds.
		/// </summary>
		private BoundingBox DrawShapeGeometry(SvgShapeElement shape)
		{
            BoundingBox bounds = new BoundingBox();
			switch(shape.ShapeType)
			{
				case CircleShape:
					bounds = DrawCircle(shape);
					break;
				case RectShape:
					bounds = DrawRectangle(shape);
					break;
				case EllipseShape:
					bounds = DrawEllipse(shape);
					break;
				case LineShape:
					bounds = DrawLine(shape);
					break;
				case PolygonShape:
					bounds = DrawPolygon(shape);
					break;
				case PolylineShape:
					bounds = DrawPolyline(shape);
					break;
				case PathShape:
					bounds = DrawPath(shape as SvgPathElement);
					break;
			}
			return bounds;
		}
		
		private BoundingBox PaintShape(SvgShapeElement shape)
		{
			// Hidden shapes (any visibility other than 0, display mode 16, or not rendered)
			// neither draw nor contribute a box other than an empty default one.
			if ( shape.Display.Visibility.Value != 0 || shape.Display.Mode.Value == 16 || !shape.IsRendered)
				return new BoundingBox();

			if ( measuring )
			{
				// While measuring, local bounds are returned as they are. Otherwise the shape's
				// own transform is pushed only long enough to map its geometry box, then removed.
				if ( localBounds )
					return DrawShapeGeometry(shape);
				else
				{
					// The shape's own transform counts, as it does when the shape is painted.
					PushTransform(shape.Transform.Matrix);
					BoundingBox measured = TransformBounds(DrawShapeGeometry(shape));
					transformStack.RemoveAt(transformStack.Count - 1);
					return measured;
				}
			}

			// Inside a clip path there is no Save/Restore, so the shape's transform and geometry
			// affect the clip that ApplyClip sets afterwards.
			if ( !inClipPath )
				page.ContentElement.Save();

			PushTransform(shape.Transform.Matrix);

			//calculate length
			bool wasMeasuring = measuring;
			// The geometry is measured first so that clip, mask and paint servers receive the
			// shape's object bounds before anything is drawn.
			measuring = true;
			BoundingBox bounds = DrawShapeGeometry(shape);
			measuring = wasMeasuring;

			ApplyClip(shape.Clip, bounds);

			if ( !shape.Masking.Mask.IsNone)
				ApplyMaskReference(shape.Masking.Mask.Value, bounds);

			PushOpacity(shape.Opacity);
			// Colors and dashes must be set before the second DrawShapeGeometry call, because that
			// call issues the path paint.
			ApplyPaintAttributes(shape.Color, bounds);

			// The opacity can be popped at once because the resolved colors already carry it.
			PopOpacity();

			// This second call emits the path. Its box is mapped into the outer space unless local
			// bounds were requested.
			bounds = DrawShapeGeometry(shape);
			if (!localBounds)
				bounds = TransformBounds(bounds);

			// The stack entry is removed before Restore so the transform stack and the page state
			// unwind together.
			transformStack.RemoveAt(transformStack.Count - 1);

			if ( !inClipPath )
				page.ContentElement.Restore();
			return bounds;
		}

		/// <summary>
		/// Maps the paint onto DrawPath flags: a stroke adds Printable, a nonzero fill (FillRule 0)
		/// adds Selectable, and any other fill rule adds Selectable and Archived. Inside a clip
		/// path nothing is drawn, so the built path is left for the clip operation.
		/// </summary>
		private void PaintPath(SvgPaint paint)
		{
            if (inClipPath)
                return;

			PageOptions2 mode = PageOptions2.None;
			if ( paint.HasStroke() )
				mode |= PageOptions2.Printable;
			if ( paint.HasFill() )
			{
				if ( paint.FillRule.Value == 0)
					mode |= PageOptions2.Selectable;
				else
					mode |= PageOptions2.Selectable | PageOptions2.Archived;
			}
			page.ContentElement.DrawPath(mode);
		}

		/// <summary>
		/// Radii come from rx when it is nonzero, otherwise from ry; a nonzero ry then overrides
		/// the vertical radius. For example, rx 5 with ry 0 gives 5 and 5. Each radius is capped at
		/// half the matching side, so rx 30 on a width of 40 becomes 20. Values are raw attribute
		/// values, not unit-converted.
		/// </summary>
		private void AppendRoundedRectangle(SvgRectElement rect)
		{
			double rx = 0;
			double ry = 0;
			if ( rect.GetRx().GetValue() != 0)
			{
				rx = ry = rect.GetRx().GetValue();
			}
			else
			{
				rx = ry = rect.GetRy().GetValue();
			}
			if ( rect.GetRy().GetValue() != 0)
			{
				ry = rect.GetRy().GetValue();
			}

			double x = rect.GetX().GetValue();
			double y = rect.GetY().GetValue();
			double width = rect.GetWidth().GetValue();
			double height = rect.GetHeight().GetValue();

			if ( rx * 2 > width )
				rx = width/2;
			if ( ry * 2 > height )
				ry = height/2;

			// The outline starts on the right edge at y + ry and goes around through four corner
			// curves joined by straight edges, ending where it began.
			page.ContentElement.MoveTo(
				x + width, y + ry).CurveTo(
				x + width, y + ry * KappaComplement,
				x + width - rx * KappaComplement,
				y,
				x + width - rx, 
				y).LineTo(
				x + rx, y).CurveTo(
				x + rx * KappaComplement, y, 
				x, y + ry * KappaComplement, 
				x, y + ry).LineTo(
				x, y + height - ry).CurveTo(
				x, y + height - ry * KappaComplement, x + rx * Kappa,
				y + height, x + rx, 
				y + height).LineTo(x + width - rx, 
				y + height).CurveTo(x + width - rx * KappaComplement, y + height,
				x + width, y + height - ry * Kappa, x + width, y + height - ry).LineTo(
				x + width, y + ry);
		}

		private BoundingBox DrawRectangle(SvgShapeElement shape)
		{
			SvgRectElement rect = shape as SvgRectElement;
			if ( !measuring )
			{
				// A rounded outline is used when either radius resolves to a nonzero value against
				// the viewport; otherwise the plain rectangle from GetBounds is used.
				if ( rect.GetRx().ToDouble(emSize, exSize, viewport.Width ) != 0 || rect.GetRy().ToDouble(emSize, exSize, viewport.Height ) != 0)			
					AppendRoundedRectangle(rect);
				else 
					page.ContentElement.Rectangle(rect.GetBounds(emSize, exSize, viewport ));

				// With a fill, a stroke and a nonzero stroke width, the path is filled and
				// stroked, then the same geometry is appended again and stroked once more with
				// Printable. Other combinations go through PaintPath.
				if ( shape.Color.HasFill() && shape.Color.HasStroke() && shape.Color.StrokeWidth.Value != 0)
				{
					page.ContentElement.DrawPath(
						shape.Color.FillRule.Value == 0 ? 
						PageOptions2.FillAndStroke : PageOptions2.EvenOddFillAndStroke);
					if ( rect.GetRx().ToDouble(emSize, exSize, viewport.Width ) != 0 || rect.GetRy().ToDouble(emSize, exSize, viewport.Height ) != 0)			
						AppendRoundedRectangle(rect);
					else 
						page.ContentElement.Rectangle(rect.GetBounds(emSize, exSize, viewport ));
					
					page.ContentElement.DrawPath(PageOptions2.Printable);
				}
				else
					PaintPath(shape.Color);
			}

			// The box comes from GetBounds in both modes, so measuring and painting report the
			// same bounds.
			return rect.GetBounds(emSize, exSize, viewport );
		}

		private BoundingBox DrawCircle(SvgShapeElement shape)
		{
			SvgCircleElement circle = shape as SvgCircleElement;
			if ( !measuring )
			{
				// A percentage radius resolves against the viewport diagonal divided by the square
				// root of 2. A 300 by 400 viewport gives about 353.6, so r of 10% is about 35.4.
				page.ContentElement.Circle(
					circle.GetCx().ToDouble(emSize, exSize, viewport.Width ),
					circle.GetCy().ToDouble(emSize, exSize, viewport.Height ),
					circle.GetR().ToDouble(
						emSize, 
						exSize,
						System.Math.Sqrt(viewport.Width * viewport.Width + 
						viewport.Height * viewport.Height)/System.Math.Sqrt(2)));

				// Same double pass as for rectangles: fill and stroke first, then the circle
				// appended again and stroked with Printable.
				if ( shape.Color.HasFill() && shape.Color.HasStroke() && shape.Color.StrokeWidth.Value != 0)
				{
					page.ContentElement.DrawPath(
						shape.Color.FillRule.Value == 0 ? 
							PageOptions2.FillAndStroke : PageOptions2.EvenOddFillAndStroke)
					.Circle(
						circle.GetCx().ToDouble(emSize, exSize, viewport.Width ),
						circle.GetCy().ToDouble(emSize, exSize, viewport.Height ),
						circle.GetR().ToDouble(
						emSize, 
						exSize,
						System.Math.Sqrt(viewport.Width * viewport.Width + 
						viewport.Height * viewport.Height)/System.Math.Sqrt(2)))
					.DrawPath(PageOptions2.Printable);
				}
				else
					PaintPath(shape.Color);
			}

			return circle.GetBounds(emSize, exSize, viewport );
		}

		private BoundingBox DrawEllipse(SvgShapeElement shape)
		{
			SvgEllipseElement ellipse = shape as SvgEllipseElement;
            // Center and radii are resolved against viewport width for x values and height for y
            // values, whether measuring or painting.
            double cx = ellipse.GetCx().ToDouble(emSize, exSize, viewport.Width);
			double cy = ellipse.GetCy().ToDouble(emSize, exSize, viewport.Height );
			double rx = ellipse.GetRx().ToDouble(emSize, exSize, viewport.Width );
			double ry = ellipse.GetRy().ToDouble(emSize, exSize, viewport.Height );

			if ( !measuring )
			{
				// Four Bézier quarter arcs run from (cx+rx, cy) through (cx, cy+ry), (cx-rx, cy)
				// and (cx, cy-ry) back to the start, with control points offset by Kappa times the
				// radius.
				page.ContentElement.MoveTo (
					cx + rx , cy ).CurveTo (
					cx + rx , cy + ry * Kappa,
					cx + rx * Kappa,
					cy + ry,
					cx,
					cy + ry).CurveTo(
					cx - rx * Kappa,
					cy + ry,
					cx - rx ,
					cy + ry * Kappa,
					cx - rx ,
					cy).CurveTo(
					cx - rx ,
					cy - ry * Kappa,
					cx - rx * Kappa,
					cy - ry ,
					cx ,
					cy - ry).CurveTo(
					cx + rx * Kappa,
					cy - ry,
					cx + rx ,
					cy - ry * Kappa,
					cx + rx ,
					cy);

				if ( shape.Color.HasFill () && shape.Color.HasStroke () && shape.Color.StrokeWidth.Value != 0)
				{
					page.ContentElement.DrawPath(
						shape.Color.FillRule.Value == 0 ? 
							PageOptions2.FillAndStroke : PageOptions2.EvenOddFillAndStroke).MoveTo (
						cx + rx , cy ).CurveTo (
						cx + rx , cy + ry * Kappa,
						cx + rx * Kappa,
						cy + ry,
						cx,
						cy + ry).CurveTo(
						cx - rx * Kappa,
						cy + ry,
						cx - rx ,
						cy + ry * Kappa,
						cx - rx ,
						cy).CurveTo(
						cx - rx ,
						cy - ry * Kappa,
						cx - rx * Kappa,
						cy - ry ,
						cx ,
						cy - ry).CurveTo(
						cx + rx * Kappa,
						cy - ry,
						cx + rx ,
						cy - ry * Kappa,
						cx + rx ,
						cy).DrawPath (PageOptions2.Printable);
				}
				else
					PaintPath(shape.Color);
			}

			return ellipse.GetBounds(emSize, exSize, viewport );
		}

		/// <summary>
		/// The line width is set from the raw stroke width before the path is painted. Markers are
		/// placed only while painting: a start marker at the first point, oriented toward the
		/// second (position 0), and an end marker at the second point (position 2).
		/// </summary>
		public BoundingBox DrawLine(SvgShapeElement shape)
		{
			SvgLineElement line = shape as SvgLineElement;
			double x1 = line.GetX1().ToDouble(emSize, exSize, viewport.Width);
			double y1 = line.GetY1().ToDouble(emSize, exSize, viewport.Height);
			double x2 = line.GetX2().ToDouble(emSize, exSize, viewport.Width);
			double y2 = line.GetY2().ToDouble(emSize, exSize, viewport.Height);

			if ( !measuring )
			{
				page.ContentElement.MoveTo(x1, y1)				
					.LineTo(x2, y2)
					.SetLineWidth(line.Color.StrokeWidth.GetValue());
				
				PaintPath(shape.Color);

				if ( !line.Markers.Start.IsNone )
					PaintMarker(line.Markers.Start.Value, new App.Core.Point(x1,y1), 
						new App.Core.Point(x2, y2), null, 0, line.Color.StrokeWidth.GetValue());					

				if ( !line.Markers.End.IsNone )
					PaintMarker(line.Markers.End.Value, null, new App.Core.Point(x1, y1), 
						new App.Core.Point(x2, y2), 2, line.Color.StrokeWidth.GetValue());
			}

			return line.GetBounds(emSize, exSize, viewport);
		}

		/// <summary>
		/// Point coordinates are used as raw values. The box is seeded from the first point, so
		/// points (1,5) and (4,2) give (1,2,4,5); with no points the box is (0,0,0,0). The path is
		/// painted open.
		/// </summary>
		public BoundingBox DrawPolyline(SvgShapeElement shape)
		{
			SvgPolylineElement polyline = shape as SvgPolylineElement;
			double minX = 0;
			double minY = 0;
			double maxX = 0;
			double maxY = 0;

			IEnumerator points = polyline.GetPoints().GetEnumerator();

			if (points.MoveNext())
			{
				if ( !measuring )
					page.ContentElement.MoveTo(
						(points.Current as SvgPointAttribute).X.Value,
						(points.Current as SvgPointAttribute).Y.Value);

				minX = maxX = (points.Current as SvgPointAttribute).X.Value;
				minY = maxY = (points.Current as SvgPointAttribute).Y.Value;
			}
			
			while(points.MoveNext())
			{
				SvgPointAttribute point =
					points.Current as SvgPointAttribute;

				if ( !measuring )
					page.ContentElement.LineTo(
						point.X.Value,
						point.Y.Value);

				if (point.X.Value < minX)
					minX = point.X.Value;
				if (point.Y.Value < minY)
					minY = point.Y.Value;
				if (point.X.Value > maxX)
					maxX = point.X.Value;
				if (point.Y.Value > maxY)
					maxY = point.Y.Value;
			}

			if ( !measuring )
				PaintPath(shape.Color);

			return new BoundingBox(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Same bounds and drawing as a polyline, but the path returns to the first point and is
		/// closed before painting.
		/// </summary>
		public BoundingBox DrawPolygon(SvgShapeElement shape)
		{
			SvgPolygonElement polygon = shape as SvgPolygonElement;
			double minX = 0;
			double minY = 0;
			double maxY = 0;
			double maxX = 0;

			IEnumerator points = polygon.GetPoints().GetEnumerator();

			if (points.MoveNext())
			{
				if ( !measuring )
					page.ContentElement.MoveTo(
						(points.Current as 
						SvgPointAttribute).X.Value,
						(points.Current as 
						SvgPointAttribute).Y.Value);

				minX = maxX = (points.Current as 
					SvgPointAttribute).X.Value;
				minY = maxY = (points.Current as
					SvgPointAttribute).Y.Value;
			}
			
			while(points.MoveNext())
			{
				SvgPointAttribute point =
					points.Current as 
					SvgPointAttribute;

				if ( !measuring )
					page.ContentElement.LineTo(
						point.X.Value,
						point.Y.Value);

				if (point.X.Value < minX)
					minX = point.X.Value;
				if (point.Y.Value < minY)
					minY = point.Y.Value;
				if (point.X.Value > maxX)
					maxX = point.X.Value;
				if (point.Y.Value > maxY)
					maxY = point.Y.Value;
			}
			//closed
			points.Reset();
			if ( !measuring )
			{
				// An explicit segment back to the first point is added before ClosePath, using the
				// enumerator after Reset.
				if (points.MoveNext())
					page.ContentElement.LineTo(
						(points.Current as 
						SvgPointAttribute).X.Value,
						(points.Current as 
						SvgPointAttribute).Y.Value);

				page.ContentElement.ClosePath();
				PaintPath(shape.Color);
			}

			return new BoundingBox(minX, minY, maxX, maxY);
		}

		private BoundingBox DrawPath(SvgPathElement path)
		{
			string data = path.GetData().Value;
			
			// Empty path data yields a zero box and draws nothing.
			if ( data == null || data.Length == 0)
				return new BoundingBox(0,0,0,0);

			// The builder receives the page, the clip flag and the measuring flag; it provides
			// both the bounds and the vertex list used for markers.
			SvgPathBuilder builder = new SvgPathBuilder(
				path.GetData().Value,
				page,
				inClipPath,
				measuring);

			if ( !measuring )
			{	
				PaintPath(path.Color);
			}

			// Markers are only placed while painting and only when the builder produced vertices.
			if ( measuring || builder.Points.Count == 0)
				return builder.Bounds;

			// The start marker uses the first two vertices, or the first vertex twice when there
			// is only one.
			if ( !path.Markers.Start.IsNone )
				PaintMarker(path.Markers.Start.Value, 
					builder.Points[0] as App.Core.Point, 
					builder.Points[builder.Points.Count > 1 ? 1 : 0] as App.Core.Point, null, 0,
					path.Color.StrokeWidth.GetValue());

			if ( !path.Markers.End.IsNone )
				PaintMarker(path.Markers.End.Value, null, 
					builder.Points[builder.Points.Count - 2] as App.Core.Point, 
					builder.Points[builder.Points.Count - 1] as App.Core.Point,
					2,
					path.Color.StrokeWidth.GetValue());

			// A mid marker goes on each interior vertex and is given its neighbors. For vertices
			// A, B, C and D, markers are placed at B (A, B, C) and at C (B, C, D). The first two
			// vertices are removed from builder.Points for the loop, so the list is changed after
			// this point.
			if ( !path.Markers.Mid.IsNone && builder.Points.Count > 2)
			{
                App.Core.Point previous = builder.Points[0] as App.Core.Point;
                App.Core.Point current = builder.Points[1] as App.Core.Point;
				builder.Points.RemoveAt(0);
				builder.Points.RemoveAt(0);
                foreach (App.Core.Point next in builder.Points)
				{
					PaintMarker(path.Markers.Mid.Value, previous, current, next, 1,
						path.Color.StrokeWidth.GetValue());
					previous = current;
					current = next;
				}
			}
			return builder.Bounds;
		}

		/// <summary>
		/// Uses only the first entry of each list: x and y replace the pen position, and dx and dy
		/// are then added. For example, x 10 with dx 3 puts the pen at 13. Later entries are
		/// applied per glyph by AdjustGlyphPosition.
		/// </summary>
		private void ApplyTextPosition(SvgTextPositioning positioning)
		{			
			if (positioning.X .Count > 0)
				currentX = (positioning.X [0] as SvgLengthAttribute).ToDouble(
				emSize, 
				exSize, 
				viewport.Width);
			if (positioning.Y .Count > 0)
				currentY = (positioning.Y [0] as SvgLengthAttribute).ToDouble(
				emSize, 
				exSize, 
				viewport.Height);
			
			if (positioning.Dx.Count > 0)
				currentX += (positioning.Dx [0] as SvgLengthAttribute).ToDouble(
				emSize, 
				exSize, 
				viewport.Width);
			if (positioning.Dy .Count > 0)
				currentY += (positioning.Dy [0] as SvgLengthAttribute).ToDouble(
				emSize, 
				exSize, 
				viewport.Height);
		}

		private ArrayList PaintTextSpan(SvgTSpanElement span)
		{
			ArrayList boundsList = new ArrayList();
			// A span without children leaves the pen where the previous run ended.
			if (span.Children.Count > 0)
			{
				ApplyTextPosition(span);
			}

			// Anchoring only applies when the span sets its own x or y. Middle (value 1) moves the
			// pen back by half the measured width, and any other nonzero value by the full width.
			// The glyph index is saved because MeasureTextWidth advances it.
			if (span.TextStyle .Anchor.Value != 0)
			{
				if (span.X .Count > 0 || span.Y.Count > 0)
				{
					int savedIndex = glyphIndex;
					if (span.TextStyle .Anchor.Value == 1)
						currentX -= MeasureTextWidth(span) / 2;
					else
						currentX -= MeasureTextWidth(span);
					glyphIndex = savedIndex;		
				}
			}

			double baselineShift = 0;			
			
			if (!span.TextStyle .BaselineShift.IsBaseline && !span.TextStyle .BaselineShift.IsBaseline)
			{
				// The shift is computed from the metrics of the span's first glyph.
				baselineShift = GetBaselineShift(span, glyphs[glyphIndex].Font.Metrics);
			}

			// Nested spans and anchors recurse and add their boxes. Character data is painted here
			// but adds no box to the returned list.
			foreach(object child in span.Children )
			{
				if ( child is SvgTSpanElement )
				{
					boundsList.AddRange(PaintTextSpan(child as SvgTSpanElement));
				}
				else if ( child is SvgAnchorElement )
				{
					boundsList.AddRange(PaintAnchor(child as SvgAnchorElement));
				}
				else
				{
                    SvgCharacterData text = child as SvgCharacterData;
					if ( text != null )
					{				
						if (span.Transform != null)
						{
							PushTransform(span.Transform.Matrix);
						}
						PushOpacity(span.Opacity);
						// Clip and paint receive an empty box, so any object-bounding-box values
						// resolve against an empty box.
						ApplyClip(span.Clip, new BoundingBox());

						ApplyPaintAttributes(span.Color, new BoundingBox());
						PopOpacity();
						
						// The baseline shift is subtracted from y.
						PaintTextRun(text, new DoublePoint(currentX, currentY - baselineShift), span);
						
						// Only the stack entry is removed here; the page-side transform stays in
						// place until the Restore that PaintText places around each span.
						if (span.Transform != null)
						{
							transformStack.RemoveAt(transformStack.Count - 1);
						}
					}
				}
			}
			return boundsList;
		}

		private void PaintTextPath(SvgTextPathElement textPath)
		{
			// The first character of the href is dropped before the id lookup, so "#p" finds "p".
			// A missing path or empty path data paints nothing.
			if ( !textPath.Href.HasValue)
				return;			
			string pathId = 
				textPath.Href.Value.Remove(0, 1);
			SvgPathElement path = root.FindById(pathId) as SvgPathElement;
			if ( path == null || path.GetData ().Value == null ||
				path.GetData ().Value.Length == 0)
				return;
			// The path is built in measuring mode, outside any clip, only to obtain its segments;
			// nothing is drawn from it.
			SvgPathBuilder builder =	new SvgPathBuilder(
				path.GetData().Value,
				page,
				false,
				true);

			ArrayList segments = builder.GetSegments();
			if ( segments.Count == 0 )
				return;
			
			currentX = 0;
			currentY= 0;

			// A percentage start offset is taken of the total segment length. For example, 50% of
			// a 300-long path starts the text at 150.
			if ( textPath.StartOffset .GetValue() != 0 || textPath.StartOffset .IsPercentage )
			{
				if ( textPath.StartOffset .IsPercentage )
				{
					double totalLength = 0;
					foreach(PathSegment segment in segments)					
						totalLength += segment.Length ;
					currentX = 
						totalLength * textPath.StartOffset .Value/100;
				}
				else
					currentX = textPath.StartOffset .GetValue();
			}

			// After measuring for the anchor, the glyph index is reset to 0 rather than to a saved
			// value.
			if ( textPath.TextStyle .Anchor.Value != 0 )
			{
				if ( textPath.TextStyle .Anchor.Value == 1 )
					currentX -= MeasureTextWidth(textPath ) / 2;
				else
					currentX -= MeasureTextWidth(textPath );
				glyphIndex = 0;
			}

			page.ContentElement.Save();
			PushOpacity(textPath.Opacity);
			ApplyPaintAttributes(textPath.Color, new BoundingBox());
			// Character data is laid along the path directly, and tspans are handled by
			// PaintTextPathSpan on the same segments.
			for (int i = 0; i < textPath.Children.Count ; i ++)
			{
                SvgCharacterData text = textPath.Children[i] as SvgCharacterData;
				if ( text != null )
				{
					PaintTextOnPath(segments, text.CDATA, textPath);
				}
                SvgTSpanElement span = textPath.Children[i] as SvgTSpanElement;
				if ( span != null )
				{
					PaintTextPathSpan(span, segments);
				}
			}
			PopOpacity();
            page.ContentElement.Restore();
		}

	
		/// <summary>
		/// Handles a tspan inside a text path the same way as the text path itself, in its own
		/// saved state with its own opacity and paint, recursing into nested tspans. It returns
		/// true in every case.
		/// </summary>
		private bool PaintTextPathSpan(SvgTSpanElement span, ArrayList segments)
		{
			ApplyTextPosition(span );
			if ( span .TextStyle .Anchor.Value != 0 )
			{
				// MeasureTextWidth advances the glyph index, so it is restored before the span's
				// glyphs are painted.
				int savedIndex = glyphIndex;
				if ( span .TextStyle .Anchor.Value == 1 )
					currentX -= MeasureTextWidth(span ) / 2;
				else
					currentX -= MeasureTextWidth(span );
				
				glyphIndex = savedIndex;
			}
			
			page.ContentElement.Save();
			PushOpacity(span .Opacity);
			ApplyPaintAttributes(span .Color, new BoundingBox());
			for (int i = 0; i < span .Children.Count ; i ++)
			{
                SvgCharacterData text = span.Children[i] as SvgCharacterData;
				if ( text != null )
				{
					PaintTextOnPath(segments, text.CDATA, span);
				}

                SvgTSpanElement child = span.Children[i] as SvgTSpanElement;
				if ( child != null )
				{
					PaintTextPathSpan(child, segments);
				}
			}
			PopOpacity();
			page.ContentElement.Restore();

			return true;
		}

		/// <summary>
		/// Places each glyph of the run separately at its center along the path. The pen moves by
		/// half a glyph width, the segment containing that distance is found, and the glyph is
		/// rotated to the segment direction. Glyphs before the path start are skipped. The method
		/// returns false when the text runs past the last segment, and in that case the glyph index
		/// is not advanced.
		/// </summary>
		private bool PaintTextOnPath(
			ArrayList segments,
			string text,
			SvgTextPositioning positioning)
		{
			double pathPosition = 0;
			int segmentIndex = 0;
            double spaceWidth = 0;

            // The width of the first space in the run is used as the base for word spacing.
            for (int i = glyphIndex; i < glyphIndex + text.Length ; i ++)
                if ( glyphs[i].CharCode == 32)
                {
                    spaceWidth = glyphs[i].Width(false);
                    break;
                }

			for (int i = 0; i < text.Length ; i ++)
			{
                double halfWidth = glyphs[i + glyphIndex].Width (false)/2;
				currentX += halfWidth;
				// A glyph whose center lies before the path start is skipped, but the pen still
				// moves by its full width.
				if ( currentX < 0)
				{
					currentX += halfWidth;
					continue;
				}
				// Accumulates segment lengths until the pen lies within them. With segments of 100
				// and 50 and the pen at 120, pathPosition reaches 150 and the second segment is
				// used, with 30 passed to PointAt.
				while( currentX > pathPosition)
				{
					if ( segmentIndex > segments.Count - 1)
						return false;
					pathPosition += (segments[segmentIndex] as 
						PathSegment).Length;
					segmentIndex ++;
				}

				PathSegment segment = segments[segmentIndex - 1] as 
					PathSegment;				

                // PointAt receives the distance remaining to the end of the chosen segment.
                App.Core.Point point = segment.PointAt(pathPosition - currentX);
				
				// The first matrix rotates to the segment's unit direction and moves to the point.
				// The second flips y and shifts left by half a width, so the glyph is centered on
				// that point and offset by currentY.
				page.ContentElement.Save().Concat(new AffineTransform(
					(segment.End.X - segment.Start.X)/segment.Length,
					(segment.End.Y - segment.Start.Y)/segment.Length,
					-(segment.End.Y - segment.Start.Y)/segment.Length,
					(segment.End.X- segment.Start.X)/segment.Length,
					point.X,point.Y
					)).Concat(
					new AffineTransform(1,0,0,-1,-halfWidth, currentY));

                // Word spacing is the style's word spacing plus the space width; letter spacing is
                // half the style value.
                ExtentRange wordSpacing = ExtentRange.Create(
					positioning.TextStyle.WordSpacing.Value + spaceWidth,
					int.MaxValue, false);
                ExtentRange letterSpacing = ExtentRange.Create(
					positioning.TextStyle.LetterSpacing.Value/2,
					int.MaxValue, false);

                LineWriter writer = LineWriter.Create(
					page .ContentElement, 
					wordSpacing, letterSpacing, spaceWidth, 0);
                writer.Begin(BidiDirection.LeftToRight, 
                    new DoublePoint(0,0));

                CharacterBuffer.Glyph glyph = glyphs[i + glyphIndex];
				if ( glyph.IsVisible())
					writer.Append(
						glyph.CharCode,
						glyph.GlyphIndex,
						glyph.Level,
						glyph.Font,
						glyph.Size,
						glyph.Scale,
						0);
                writer.Flush();

                page.ContentElement.Restore();
                currentX += halfWidth;
			}
			glyphIndex += text.Length;
			return true;
		}

		/// <summary>
		/// Draws one character-data run from the shared glyph buffer at the given origin and
		/// returns its box. A first pass collects the tallest glyph height, the total advance
		/// width, the deepest descent and the last space width. While measuring, the method returns
		/// a box built from those values and leaves the glyph index and the pen unchanged.
		/// </summary>
		private 
            BoundingBox PaintTextRun(
			SvgCharacterData text,
			DoublePoint origin,
			SvgTextPositioning positioning)
		{
			double spaceWidth = 0;
			double lineHeight = 0;
			double width = 0;
			double descent = 0;
			
			int index;
			index = glyphIndex;			
			while(index < glyphIndex + text.CDATA.Length )
			{
				CharacterBuffer.Glyph glyph = glyphs[index];

				double glyphHeight 
					= glyph.Font.Metrics.Bounds.Height * glyph.Size;
				if ( glyphHeight > lineHeight )
					lineHeight = glyphHeight;

                if ( glyph.CharCode == 32)
                {
                    spaceWidth = glyph.Width(false);
                }

				width
					+= glyph.Width(false);

				double glyphBottom
					= glyph.Font.Metrics[glyph.GlyphIndex].Bottom * glyph.Size;
				if ( glyphBottom > descent )
					descent = glyphBottom;
				
				index ++;
			}

			
			if ( measuring )
				return new BoundingBox(
				origin.X, 
				origin.Y + descent, 
				width,
				origin.Y - lineHeight);


            ExtentRange wordSpacing = ExtentRange.Create(
				positioning.TextStyle.WordSpacing.Value + spaceWidth,
				int.MaxValue, false);
            ExtentRange letterSpacing = ExtentRange.Create(
				positioning.TextStyle.LetterSpacing.Value/2,
				int.MaxValue, false);

			page.ContentElement.Save();
			// Reverses the y direction at the run origin, as PaintTextOnPath does for each glyph,
			// so glyphs are drawn in the text's own orientation.
			page.ContentElement.Concat(
				new AffineTransform(
				1, 0, 0, -1, origin.X, origin.Y));
            LineWriter writer = LineWriter.Create(
				page .ContentElement, 
				wordSpacing, letterSpacing, spaceWidth, 
				0);
            writer.Begin(BidiDirection.LeftToRight, new DoublePoint(0, 0));

			// The render mode is chosen from fill and stroke before any glyph is appended.
			SetTextRenderMode(positioning.Color);

			index = glyphIndex;
			// Only visible glyphs are counted, so per-glyph x, y, dx and dy entries index visible
			// characters. The first visible glyph is never adjusted because ApplyTextPosition
			// already handled entry 0.
			int visibleIndex = 0;
			while(index < glyphIndex + text.CDATA.Length)
			{
				CharacterBuffer.Glyph glyph = glyphs[index];
				if ( glyph.IsVisible())
				{
                    DoublePoint center = writer.Center;
					if ( AdjustGlyphPosition(
						ref center,
						visibleIndex, 
						positioning))
						writer.SetCenter(center);

					writer.Append(
						glyph.CharCode,
						glyph.GlyphIndex,
						glyph.Level,
						glyph.Font,
						glyph.Size,
						glyph.Scale,
						0);
					visibleIndex ++;
				}
				index ++;
			}
			writer.Flush();
			page.ContentElement.Restore();
			// The writer's final center is relative to the run origin, so adding it moves the pen
			// to the end of the run. The glyph index then moves past the run.
			currentX += writer.Center.X;
			currentY += writer.Center.Y;
			glyphIndex += text.CDATA.Length;

			return new BoundingBox(origin.X, origin.Y, currentX, 
				currentY + lineHeight);
		}

		/// <summary>
		/// For glyph k above 0, an x entry sets the writer center to x[k] minus currentX, so x
		/// values 10 and 30 with currentX 10 put glyph 1 at 20. A dx entry adds dx[k] minus
		/// currentX. y and dy work the same way with currentY. Raw values are used without unit
		/// conversion. Returns true when any list had an entry for k.
		/// </summary>
		private bool AdjustGlyphPosition(ref DoublePoint position, int index, SvgTextPositioning positioning)
		{
			if ( index == 0)
				return false;
			bool changed = false;
			if ( positioning.X != null && positioning.X.Count > index )
			{
				position.X = (positioning.X[index] as 
					SvgLengthAttribute).Value - currentX;
				changed = true;
			}
			if ( positioning.Dx != null && positioning.Dx.Count > index )
			{
				position.X += (positioning.Dx[index] as 
					SvgLengthAttribute).Value - currentX;
				changed = true;
			}			
			if ( positioning.Y != null && positioning.Y.Count > index )
			{
				position.Y = (positioning.Y[index] as 
					SvgLengthAttribute).Value - currentY;				
				changed = true;
			}
			if ( positioning.Dy != null && positioning.Dy.Count > index )
			{
				position.Y += (positioning.Dy[index] as 
					SvgLengthAttribute).Value - currentY;				
				changed = true;
			}
			return changed;
		}

		/// <summary>
		/// Adds the advance widths of the glyphs under each character-data child, plus any dx entry
		/// at the same character index, and advances the glyph index past them. For example, widths
		/// 6, 6 and 4 with dx [2] give 18. Nested spans are measured recursively, but measurement
		/// stops at a span with exactly one x value and returns the width so far.
		/// </summary>
		private double MeasureTextWidth(SvgTextPositioning positioning)
		{
			double width = 0;
			foreach( object child in positioning.Children)
			{
                SvgCharacterData text = child as SvgCharacterData;
				if ( text != null)
				{
					for (int i = glyphIndex; i < glyphIndex + text.CDATA.Length; i ++)
					{
						width += glyphs[i].Width(false);
						if ( positioning.Dx != null && positioning.Dx.Count > i - glyphIndex )
						{
							width += (positioning.Dx[i - glyphIndex] as 
								SvgLengthAttribute).ToDouble(
									emSize,
									exSize,
									viewport.Width );
						}
					}	
					
					glyphIndex += text.CDATA.Length;
				}
                else
                {
                    SvgTSpanElement span = child as SvgTSpanElement;
				    if ( span != null )
				    {
                        if ( span.X .Count == 1 )
                            return width;
					    width += MeasureTextWidth(span );
				    }
                }
			}
			return width;
		}

		/// <summary>
		/// Sub shifts by minus half the metrics' TotalWidth times the font size, and super by the
		/// full product. A percentage with a suffix is parsed from its text without the last
		/// character, using the current culture; for example, "50%" with font size 12 and metrics
		/// height 1 gives 6. Without a suffix, the percentage value is applied to height times
		/// size. Any other shift returns its raw value.
		/// </summary>
		private double GetBaselineShift(SvgTextPositioning positioning, IFontMetrics metrics)
		{
			SvgBaselineShift shift = positioning.TextStyle .BaselineShift ;
            if (shift.IsSub)
                return -metrics.TotalWidth() / 2 * positioning.Font.Size.GetValue();
            else if (shift.IsSuper)
                return metrics.TotalWidth() * positioning.Font.Size.GetValue();
			else if ( shift.IsPercentage )
			{
				if ( positioning.TextStyle .BaselineShift.HasSuffix)
				{
					string text = shift.Text;
					double size = 
						Convert.ToDouble(text.Substring(0, text.Length - 1))
						* positioning.Font.Size.GetValue();
					return metrics.Bounds.Height * size
						/ 100;
				}
				return metrics.Bounds.Height * positioning.Font.Size.GetValue() *
					positioning.TextStyle .BaselineShift.Value/100;
			}
			return shift.Value;
		}

		private ArrayList PaintText(SvgTextElement text)
		{
			ArrayList boundsList = new ArrayList();
			
			// Hidden text returns an empty list and leaves the pen, the glyphs and the transform
			// stack untouched.
			if (text.Display.Visibility.Value != 0 || text.Display.Mode.Value == 16)
				return boundsList;
			
            BoundingBox emptyBounds = new BoundingBox();
			if ( !measuring )
			{
				// The element transform is pushed only while painting, so measured text boxes do
				// not include it.
				PushTransform(text.Transform.Matrix);
			}
			
			currentX = 0;
			currentY = 0;

			//x, y
			ApplyTextPosition(text);

			TextElementList elements = new TextElementList();
			elements.Add(text);

            // Shapes the whole text element, including its spans, into one glyph buffer at the
            // resolved font size. Every run, span and text path below then consumes it in document
            // order through the glyph index.
            CharacterBuffer run = new CharacterBuffer(elements, null, drawingContext, BidiDirection.LeftToRight,
                SvgTextElement.DefaultLayout, text.Font.Size.ToDouble(emSize, exSize, 0 ));

			glyphs = run;
			glyphIndex = 0;

			// Middle anchoring (value 1) moves the pen back by half the measured width, and any
			// other nonzero value by the full width. The glyph index is reset afterwards because
			// measuring advanced it.
			if (text.TextStyle .Anchor.Value != 0)
			{
				if (text.TextStyle .Anchor.Value == 1)
					currentX -= MeasureTextWidth(text) / 2;
				else
					currentX -= MeasureTextWidth(text);
				glyphIndex = 0;
			}

			double baselineShift = 0;			
			
			if (!text.TextStyle .BaselineShift.IsBaseline && !text.TextStyle .BaselineShift.IsBaseline)
			{
				// The shift is computed from the metrics of the element's first glyph.
				baselineShift = GetBaselineShift(text, glyphs[glyphIndex].Font.Metrics);
			}

			// Spans are painted in their own saved state so their transforms do not leak to later
			// siblings. Anchors add their boxes. Text paths paint but add no box. Text references
			// are skipped. Non-empty character data is painted as a run.
			foreach(object child in text.Children )
			{
				if ( child is SvgTSpanElement )
				{
					page.ContentElement.Save();
					boundsList.AddRange(PaintTextSpan(child as SvgTSpanElement));
					page.ContentElement.Restore();
				}
				else if ( child is SvgAnchorElement )
				{
					boundsList.AddRange(PaintAnchor(child as SvgAnchorElement));
				}
				else if ( child is SvgTextPathElement )
				{
					PaintTextPath(child as SvgTextPathElement);
				}
				else if ( child is SvgTextReference )
				{
				}
				else
				{
                    SvgCharacterData data = child as SvgCharacterData;
					
					if ( data != null && data.CDATA.Length != 0)
					{
						// While painting, outside a clip path, clip and colors are applied and the
						// run is drawn in a saved state. Inside a clip path only the run is drawn,
						// so its glyphs feed the clip.
						if ( !measuring )
						{
							PushOpacity(text.Opacity);
							if ( !inClipPath )
							{
								ApplyClip(text.Clip, emptyBounds);
								ApplyPaintAttributes(text.Color, emptyBounds);
								page.ContentElement.Save();
							}
							boundsList.Add(
								PaintTextRun(data, new DoublePoint(currentX, currentY - baselineShift), text));

							PopOpacity();

							if ( !inClipPath )
								page.ContentElement.Restore();
						}
						else
						{
							boundsList.Add(						
								PaintTextRun(data, new DoublePoint(currentX, currentY - baselineShift), text));
						}
					}
				}
			}
			
			// Removes the entry pushed at the start, which only happens while painting.
			if ( !measuring )
			{
				transformStack.RemoveAt(transformStack.Count - 1);
			}
			return boundsList;
		}

		/// <summary>
		/// Inside a clip path text is hidden. Otherwise fill alone gives Selectable, stroke alone
		/// Printable, both give the two combined, and neither gives None, matching the flag use in
		/// PaintPath.
		/// </summary>
		private void SetTextRenderMode(SvgPaint paint)
		{
			if (inClipPath)
			{
				page.ContentElement.SetTextRenderMode(
					PageOptions2.Hidden);
				return;
			}
			bool hasStroke = paint.HasStroke();
			bool hasFill = paint.HasFill();
			if ( !hasStroke )
			{
				if (hasFill)
				{
					page.ContentElement.SetTextRenderMode(
						PageOptions2.Selectable);
					return;
				}
			}
			else
			{
				if (!hasFill)
				{
					page.ContentElement.SetTextRenderMode(
						PageOptions2.Printable);
					return;
				}
			}	
			if ( hasStroke )
			{
				if ( hasFill)
				{
					page.ContentElement.SetTextRenderMode(
						PageOptions2.Printable |
						PageOptions2.Selectable);
					return;
				}
			}
			page.ContentElement.SetTextRenderMode(PageOptions2.None);
		}

		private void PaintTextDecoration(int decoration, string text, 
			IFontMetrics metrics, 
			double fontSize, double x, double y,
			SvgPaint Color)
		{
			if ( decoration == 0)
				return;

            double length = 0;
			if ( length <= 0 )
				return;
			
			double right = x + length;

			if (decoration == 3)
			{
				y -= metrics.Bounds.Height * fontSize * 0.32;
			}
			else if (decoration == 1)
			{
				y += 2;
			}
			else
			{
				y -= metrics.Bounds.Height * 0.75 * fontSize;
			}
			ApplyPaintAttributes(Color, 
				new BoundingBox(x, y, 
				right, 
				y + Color.StrokeWidth.Value * 2));

			page.ContentElement.MoveTo(x, y)
				.LineTo(right, y)
				.SetLineWidth(fontSize/18);
			PaintPath(Color);
		}
        /// <summary>
        /// Registers the element's id and bounds with the page, only while painting and only for a
        /// non-empty id.
        /// </summary>
        private void RegisterAnchor(SvgNamedElement target, BoundingBox bounds)
		{
			if ( measuring || target.Id == null || target.Id.Value.Length == 0 )
				return;
			page .RegisterPosition(target .Id.Value, bounds);
		}

		private ArrayList PaintAnchor(SvgAnchorElement anchor )
		{
			// While measuring, an anchor is transparent: it reports its children's boxes.
			if ( measuring )
				return PaintItems(anchor.Contents);

			// Children are painted in a saved state with the anchor's opacity on top of the stack.
			// The state is restored before the opacity is popped.
			page.ContentElement.Save();
			PushOpacity(anchor.Opacity);
			ArrayList boundsList = PaintItems(anchor.Contents);
			page.ContentElement.Restore();
			PopOpacity();

            // Each child box becomes a link area. An href starting with '#' becomes an id target
            // with the '#' removed; anything else is treated as a URI.
            foreach (BoundingBox bounds in boundsList)
			{
				if ( anchor.Href.Value.IndexOf('#') == 0)
					page.Output.Pages.Add(page.CreateIdElement(
						bounds, 
						anchor.Href.Value.Remove(0, 1)));
				else
                    page.Output.Pages.Add(page.CreateUriElement(
						bounds, 
						anchor.Href.Value));
			}

			return boundsList;
		}

		/// <summary>
		/// Places one marker at a vertex. Position 0 uses previous (start), 1 uses current (mid),
		/// and 2 uses next (end). Unknown ids, ids that name other elements, and markers with zero
		/// width or height draw nothing.
		/// </summary>
		private void PaintMarker(string markerId,
            App.Core.Point previous,
            App.Core.Point current,
            App.Core.Point next,
			int position,
			double strokeWidth)
		{
			if ( measuring )
				return;

            markerId = markerId.Replace("#", "");

            SvgMarkerElement marker;
            System.Collections.Hashtable ids = root.GetIdTable();
            if (ids.ContainsKey(markerId) &&
              ids[markerId] is SvgMarkerElement)
              marker = ids[markerId] as SvgMarkerElement;
            else
              return;

            if ( marker.MarkerWidth .GetValue() == 0 || 
				marker.MarkerHeight.GetValue() == 0)
				return;
			
			double angle = 
				marker.Orient.Angle.Value;
			bool autoOrient = marker.Orient.IsAuto;

			double x, y;
			if ( position == 0 )
			{
				x = previous.X;
				y = previous.Y; 
			}
			else if ( position == 1)
			{
				x = current.X;
				y = current.Y;
			}
			else
			{
				x = next.X;
				y = next.Y;
			}

			// With auto orientation the angle comes from the segment slope, starting from the
			// marker's orient angle value. At the start it is atan of previous to current, so
			// (0,0) to (10,10) gives about 0.785. A vertical start segment adds or subtracts about
			// a quarter turn. Mid and end markers use current to next, and add about half a turn
			// when next.X is not greater than current.X.
			if ( autoOrient )
			{
				if ( position == 0)
				{
					if ( current.X - previous.X != 0 )
						angle =
							System.Math.Atan((current.Y - previous.Y)/
							(current.X - previous.X));
					else if ( previous.Y > current.Y )
						angle -= 1.57077;
					else
						angle += 1.57077;
				}
				else
				{
					if ( next.X - current.X > 0)
					{
						if ( current.X != next.X )
							angle =
								System.Math.Atan((current.Y - next.Y)/
								(current.X - next.X));
						else if ( position != 1 )
						{
							if ( current.Y > next.Y )
								angle -= 1.57077;
							else
								angle += 1.57077;
						}
					}
					else if ( current.X != next.X )
						angle =
							3.14154 + 
							System.Math.Atan((current.Y - next.Y)/
							(current.X - next.X));
					else if ( position != 1 )
					{
						if ( current.Y > next.Y )
							angle -= 1.57077;
						else	
							angle += 1.57077;
					}
					
					// Mid markers also turn by half the interior angle, found with the law of
					// cosines. At the corner (0,0), (10,0), (10,10) the sides are 14.14, 10 and
					// 10, the corner is a quarter turn, and since previous.X is not greater than
					// next.X the angle grows by about 0.785.
					if ( position == 1 )
					{
						double previousToNext = 
							GetLength(previous, next);
						double currentToNext = 
							GetLength(current, next);
						double previousToCurrent = 
							GetLength(previous, current);

						double corner = 
							System.Math.Acos(
							(-previousToNext * previousToNext + currentToNext * currentToNext + previousToCurrent * previousToCurrent)/
							(2 * currentToNext * previousToCurrent));

						if ( previous.X > next.X  )
						{
							angle -= corner/2;
						}
						else
						{
							angle += corner/2;
						}
					}
				}
			}

			// The marker is placed in order: translate to the vertex, rotate, shift by the
			// reference point, then scale to the stroke width. With a viewBox, both reference
			// coordinates are scaled by markerHeight over the viewBox height, so height 6 over 3
			// with refX and refY of 1.5 shifts by -3 and -3.
			page.ContentElement.Save();
			page.ContentElement.Concat(new AffineTransform(1,0,0,1,x,y));
			if ( angle != 0)
			{
				page.ContentElement.Concat(
					new AffineTransform(Math.Cos(angle),Math.Sin(angle),
					-Math.Sin(angle),Math.Cos(angle),0,0));
			}
			if ( marker.ViewBox .Box.Width != 0 && marker.ViewBox .Box.Height != 0)
				page.ContentElement.Concat(
					new AffineTransform(1,0,0,1,
					-marker.MarkerHeight.GetValue()/marker.ViewBox .Box.Height  * marker.RefX.GetValue(),
					-marker.MarkerHeight.GetValue()/marker.ViewBox .Box.Height  * marker.RefY.GetValue()));
			else
				page.ContentElement.Concat(new AffineTransform(1,0,0,1,
					-marker.RefX.GetValue(),
					-marker.RefY.GetValue() ));
			// With MarkerUnits 0 the content is scaled by the stroke width. When Overflow is 1 it
			// is first shifted by (1 - strokeWidth) times half the marker size, so stroke 3 and
			// width 4 shift x by -4.
			if (marker.MarkerUnits.Value == 0)
			{
				if ( marker.Overflow.Value == 1)
				{
					page.ContentElement.Concat(
						new AffineTransform(1,0,0,1,
						(-strokeWidth + 1)*marker.MarkerWidth.GetValue()/2,
						(-strokeWidth + 1)*marker.MarkerHeight.GetValue()/2	));
				}
				page.ContentElement.Concat(new AffineTransform(strokeWidth,0,0,strokeWidth,0,0));
			}
			PaintMarkerContent(marker);
			page.ContentElement.Restore();
		}

        /// <summary>
        /// Euclidean distance; (0,0) to (3,4) gives 5.
        /// </summary>
        private double GetLength(App.Core.Point from, App.Core.Point to)
		{
			return System.Math.Sqrt(
				System.Math.Abs(from.X - 
				to.X) * System.Math.Abs(
				from.X - to.X)
				+ System.Math.Abs(from.Y - 
				to.Y) * System.Math.Abs(
				from.Y - to.Y));
		}

		/// <summary>
		/// With a viewBox, the content is scaled so the viewBox fills the marker size. Overflow 1
		/// uses the marker's own box as tile bounds; anything else uses the measured content
		/// bounds. The tile is drawn as a form under the current page transform.
		/// </summary>
		private void PaintMarkerContent(SvgMarkerElement marker)
		{
			if ( measuring)
				return;
			
			AffineTransform transform = new AffineTransform();
			if ( marker.ViewBox .Box.Width != 0 && marker.ViewBox .Box.Height != 0)
				transform = new AffineTransform(
					marker.MarkerWidth .GetValue()/marker.ViewBox .Box.Width ,
					0,0,
					marker.MarkerHeight.GetValue()/marker.ViewBox .Box.Height ,0,0);
			BoundingBox bounds = new BoundingBox();
			if ( marker.Overflow.Value == 1)
				bounds = new BoundingBox(0,0,marker.MarkerWidth.GetValue(), marker.MarkerHeight.GetValue());
			else
				bounds = MeasureBounds(marker.Contents);

			SvgTile tile = new SvgTile(
				root, marker,
				page.ContentElement.Parent.Document,
				bounds, transform, baseUri);

			page.ContentElement.Parent.DrawForm(tile.Page, bounds, page.ContentElement.CurrentTransform);
		}

		/// <summary>
		/// Bounds come from the viewBox, or, when there is none, from measuring the contents in
		/// local coordinates; with Overflow 1 those are moved to the origin, so (5,5,25,15) becomes
		/// (0,0,20,10). The symbol is only drawn while painting and when the caller had localBounds
		/// set, as PaintUse does. Otherwise only its bounds are reported.
		/// </summary>
		private BoundingBox PaintSymbol(SvgSymbolElement symbol)
        {
            BoundingBox bounds = symbol.ViewBox.Box;

            bool wasLocal = localBounds;
            localBounds = true;

            if (symbol.ViewBox.IsEmpty)
            {
                bounds = MeasureBounds(symbol.Contents);
                if (symbol.Overflow.Value == 1)
                    bounds = new BoundingBox(0, 0, bounds.Width, bounds.Height);
                else
                    bounds = new BoundingBox(
                        bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
            }
            localBounds = wasLocal;
            if (measuring || !localBounds)
                return bounds;

			SvgTile tile = 
				new SvgTile(
				root, symbol,
				page.ContentElement.Parent.Document,
				bounds, new AffineTransform(), baseUri);

            page.ContentElement.Parent.DrawForm(tile.Page, bounds, page.ContentElement.CurrentTransform);

            return bounds;
		}

		private void ImportDefinitions(SvgImportElement import)
		{
			// An import without a source does nothing.
			if ( import.Source == null || import.Source.Length == 0 )
				return;

            // The source is resolved relative to the base URI when one is set, and is parsed as a
            // separate root element with the same options and resource resolver.
            XmlSource source = baseUri == (System.Uri)null ? null :
                XmlSource.Parse(
                    baseUri.ToString(), 
                    (XmlSource)null, 0, 0 );
            source = XmlSource.Parse(
                import.Source, 
                source, 0, 0 );
				
			source.ReadText(null);
			
			SvgRootElement imported = new SvgRootElement(
				source.ReadText(null),
				options,
				root.ResourceResolver);
			
			Hashtable ids = imported.GetIdTable();
			if ( ids == null )
				return;

			// Every id of the imported document is added to the current root's id table, so later
			// marker, mask and use lookups can reach imported elements.
			foreach(string key in ids.Keys)
			{
				root.AddId(key, ids[key]);
			}
		}


        /// <summary>
        /// The image transform is pushed before the bounds are computed, inside the saved state
        /// while painting. Every exit path while measuring or painting must remove it again.
        /// </summary>
        private 
            BoundingBox PaintImage(SvgImageElement image)
		{
			if ( !measuring )
				page.ContentElement.Save();
			if ( image.Transform != null )
			{
				PushTransform(image.Transform.Matrix);
			}
			
			// The image box is built from raw x, y, width and height values, without unit
			// conversion.
			double x 		= image.GetX().GetValue();
			double y 	= image.GetY().GetValue();
			
			BoundingBox bounds = new
				BoundingBox(x,
				y,
                x + image.GetWidth().GetValue(),
				y + image.GetHeight().GetValue());

			// While measuring, only the box is returned, mapped into the outer space unless local
			// bounds were requested, and the pushed transform is removed first.
			if ( measuring )
			{
				if ( !localBounds )
					bounds = TransformBounds(bounds);
				if ( image.Transform != null )
				{
					transformStack.RemoveAt(transformStack.Count - 1);
				}
				return bounds;
			}

			// Clip, opacity and mask are all set up with the image box as the object bounds.
			ApplyClip(image.Clip, bounds);

			PushOpacity(image.Opacity);

			if ( !image.Masking.Mask.IsNone)
				ApplyMaskReference(image.Masking.Mask.Value, bounds);
			
			{
                // The href is resolved relative to the base URI when one is set, and the element's
                // line number and position are passed along with it.
                XmlSource source = baseUri == (System.Uri)null ? null :
                    XmlSource.Parse(
                        baseUri.ToString(), (XmlSource)null, 
                        image.LineNumber, image.LinePosition);
                source = XmlSource.Parse(
                    image.Href.Value, source, 
                    image.LineNumber, image.LinePosition);
				if ( source != null )
				{
					// The image element is attached to the source before the drawing context loads
					// it.
					source.Tag = image;
					App.Drawing.Document.Image picture = 
						drawingContext.LoadImage(source, page.ContentElement.Parent.Document);

					// Moves the origin to the top-left corner of the box and flips y. For bounds
					// (10,20,110,70) the origin lands at (10,70).
					page.ContentElement.Concat(new AffineTransform(
						1,0,0,-1,bounds.Left,bounds.Bottom + bounds.Height));

                    BoundingBox imageBounds = new BoundingBox(0,0,
						bounds.Width, bounds.Height);
					
					// Paint attributes are applied against the image-local box that starts at the
					// origin.
					ApplyPaintAttributes(image.Color, imageBounds);
					
					(picture.Children[0] as App.Drawing.Document.Image.Page).Paint(
						page.ContentElement.Parent,
						imageBounds,
						page.ContentElement,ResourceResolver );
				}

				// The opacity, the transform entry and the saved state are unwound here, whether
				// or not the source could be resolved.
				PopOpacity();

				if ( image.Transform != null )
				{
					transformStack.RemoveAt(transformStack.Count - 1);
				}
				page.ContentElement.Restore();
			}

			return bounds;
		}

		/// <summary>
		/// Fits the viewBox into the viewport. Meet uses the smaller of the two ratios and slice
		/// the larger; for a 200 by 100 viewport and a 50 by 50 box the ratios are 4 and 2, so meet
		/// scales by 2 and slice by 4. The resulting matrix is pushed onto the transform stack even
		/// while measuring, and callers remove it.
		/// </summary>
		private void ApplyViewBox(SvgAspectRatio aspectRatio, SvgViewBox viewBox)	//viewBox
		{
            BoundingBox box = viewBox.Box;

			if ( box.Width == 0 || box.Height == 0 )
				return;

			double scale = 1;
			if ( aspectRatio.Slice )
			{
				if ( viewport.Width/box.Width >= viewport.Height/box.Height)
					scale = viewport.Width/box.Width ;
				else
					scale = viewport.Height/box.Height ;
			}
			else
			{
				if ( viewport.Width/box.Width <= viewport.Height/box.Height)
					scale = viewport.Width/box.Width ;
				else
					scale = viewport.Height/box.Height;
			}

            AffineTransform transform;		
	
			// Value 0 stretches each axis on its own. Values 1 to 9 align minimum, middle or
			// maximum in x, cycling fastest, then in y. With the meet example above and value 5,
			// the scaled width of 100 is centered with an x offset of 50. Any other value uses the
			// identity.
			switch(aspectRatio.Value)
			{
				case 0:
					transform = new AffineTransform(
						viewport.Width/box.Width,0,
						0,viewport.Height/box.Height,
						-box.Left, -box.Bottom);
					break;
				case 1:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale, -box.Bottom *scale);
					break;
				case 2:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale + (-box.Width * scale + viewport.Width)/2,
						-box.Bottom *scale);
					break;
				case 3:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale - box.Width * scale + viewport.Width,
						-box.Bottom *scale);
					break;
				case 4:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale,
						-box.Bottom *scale + (-box.Height * scale + viewport.Height)/2);
					break;
				case 5:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale + (-box.Width * scale + viewport.Width)/2,
						-box.Bottom *scale + (-box.Height * scale + viewport.Height)/2);
					break;
				case 6:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale - box.Width * scale + viewport.Width,
						-box.Bottom *scale + (-box.Height * scale + viewport.Height)/2);
					break;
				case 7:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale,
						-box.Bottom *scale - box.Height * scale + viewport.Height);
					break;
				case 8:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale + (-box.Width * scale + viewport.Width)/2,
						-box.Bottom *scale - box.Height * scale + viewport.Height);
					break;
				case 9:
					transform = new AffineTransform(
						scale,0,
						0,scale,
						-box.Left * scale - box.Width * scale + viewport.Width,
						-box.Bottom *scale - box.Height * scale + viewport.Height);
					break;
				default:
					transform = new AffineTransform(1,0,
						0,
						1,
						0,0);
					break;
			}

			transformStack.Add(transform);

			if ( !measuring )
				page.ContentElement.Concat(transform);
		}

		/// <summary>
		/// Strips every '#' and looks the id up in the table loaded by PaintSvg; an unknown id
		/// gives null.
		/// </summary>
		public object FindById(string id)
		{
			id = id.Replace("#", "");
			return idTable[id];
		}

		private BoundingBox PaintUse(SvgUseElement use)
		{
			// A use with visibility value 1 or display mode 16 paints nothing and reports an empty
			// box.
			if (use.Display.Visibility.Value == 1 || use.Display.Mode.Value == 16)
				return new BoundingBox();
			
			if ( !measuring )
				page.ContentElement.Save();
			
			if ( use.Transform != null )
			{
				PushTransform(use.Transform.Matrix);
			}

			// The referenced node is measured in its own coordinates. An unresolved href adds a
			// null entry, which PaintItems skips, so the box is then a default one.
			bool wasLocal = localBounds;
			localBounds = true;
            ArrayList referenced = new ArrayList();
			if ( use.Href != null && use.Href.Value.Length != 0)
				referenced .Add(FindById(use.Href.Value));

            BoundingBox bounds = MeasureBounds(referenced.GetEnumerator());

			IEnumerator enumerator = referenced.GetEnumerator(); 
			// Referenced svg and symbol elements set up their own viewport: their content is
			// shifted by the measured origin and may be scaled to the use's width and height.
			bool isViewport = false;
			if ( enumerator.MoveNext() )
			{
                SvgNode node = enumerator.Current as SvgNode;
                if ( node != null )
                {
                    if ( node .Type == SvgElementType ||
                        node .Type == SymbolElementType )
                        isViewport = true;
                }
            }

			if ( !measuring )
			{
				// The mask is applied against the current viewport rather than the referenced
				// bounds.
				if ( !use.Masking.Mask.IsNone)
					ApplyMaskReference(use.Masking.Mask.Value, viewport);

				//x, y
				double x = 0;
				double y = 0;

				if ( use.X != null && use.Y != null)
				{
					x += use.X.GetValue();
					y += use.Y.GetValue();
				}
				if ( isViewport )
				{
					x -= bounds.Left;
					y -= bounds.Bottom;
				}
				
				//w, h
				double scaleX = 1;
				double scaleY = 1;

                // Scaling only happens for viewport-type references with a positive width and
                // height on the use and a non-empty measured box. For example, a use width of 100
                // over a measured width of 50 gives scaleX 2.
                if ( use.Width != null && use.Height != null)
                {
                    if ( isViewport && use.Width.GetValue() > 0 && use.Height.GetValue() > 0
                        && (BoundingBox)null != bounds && 
                        0 != bounds.Width && 0 != bounds.Height)
                    {
                        scaleX = use.Width.GetValue()/bounds.Width;
                        scaleY = use.Height.GetValue()/bounds.Height;
                    }
                }
				page.ContentElement.Concat(new AffineTransform(scaleX,0,0,scaleY,
					x,y));
								
				// The reference is painted in the saved state opened above, so the use's placement
				// does not leak to siblings.
				PaintItems(referenced.GetEnumerator());				
				page.ContentElement.Restore();
			}

			// The bounds are mapped into the outer space unless the caller itself asked for local
			// bounds, and then the use transform is removed.
			localBounds = wasLocal;
            if (!localBounds)
                bounds = TransformBounds(bounds);
			
			if ( use.Transform != null )
			{
				transformStack.RemoveAt(transformStack.Count - 1);
			}

			return bounds;
		}

        /// <summary>
        /// Paints a group or transform group. Hidden groups paint nothing and report no boxes. A
        /// group's font size sets em, with ex as half of it. While painting, a group also pushes
        /// its opacity and applies its mask over the viewport. A clip path on the group is applied
        /// against the measured bounds of the group's contents.
        /// </summary>
        private ArrayList PaintContainer(SvgContainer container)
		{
			SvgGroupElement group = null;
			bool transformed = false;
			if ( container is SvgGroupElement)
			{
				group = container as SvgGroupElement;
				
				if ( group.Display.Visibility.Value != 0 || group.Display.Mode.Value == 16)
					return new ArrayList();
				
				emSize = group.Font.Size.GetValue();
				exSize = emSize/2;
			}

			if ( !measuring )
				page.ContentElement.Save();

			BoundingBox clipBounds;
			if ( container is SvgGroupElement)
			{
				group = container as SvgGroupElement;
				if ( group.Transform != null )
				{
					PushTransform(group.Transform.Matrix);
					transformed = true;
				}

				if ( !measuring )
				{

					PushOpacity(group.Opacity);

					if ( !group.Masking.Mask.IsNone)
						ApplyMaskReference(group.Masking.Mask.Value, viewport);

					if ( group.Clip.ClipPath != null )
					{
						clipBounds = MeasureBounds(container.Contents);
						ApplyClip(group.Clip, clipBounds);
					}
				}
			}
            else if (container is SvgTransformGroup && 
                ((SvgTransformGroup)container).Transform != null)
            {
                PushTransform(((SvgTransformGroup)container).Transform.Matrix);
                transformed = true;
            }

			double savedExSize = exSize;
			double savedEmSize = emSize;
			ArrayList boundsList = PaintItems(container.Contents);
			emSize = savedEmSize;
			exSize = savedExSize;
			
			// The opacity is popped only for groups, matching the push above, and only while
			// painting.
			if ( !measuring )
			{
				if ( container is SvgGroupElement)
					PopOpacity();

				page.ContentElement.Restore();
			}

			if ( transformed )
				transformStack.RemoveAt(transformStack.Count - 1);

			return boundsList;
		}

        /// <summary>
        /// Dispatches each child by kind and collects the boxes they report. Null entries are
        /// skipped. Containers flagged as groups go to PaintContainer. Nested root elements are
        /// painted only while painting, with the viewport restored afterwards. Other nodes are
        /// dispatched on their type code; shapes, uses, images and symbols add one box each, while
        /// text and anchors add lists.
        /// </summary>
        private ArrayList PaintItems(System.Collections.IEnumerator items)
		{
            IEnumerator enumerator = items;
			ArrayList boundsList = new ArrayList();
			while(enumerator.MoveNext())
			{
				if ( enumerator.Current != null )
				{
                    if ( enumerator.Current is SvgContainer && (enumerator.Current as SvgContainer).IsGroup == true)
					{
						boundsList.AddRange(PaintContainer((enumerator.Current as SvgContainer)));
					}
					else if (enumerator.Current is SvgRootElement)
					{
						if ( !measuring )
						{
							measuring = false;
                            BoundingBox savedViewport = viewport;
							PaintSvg(enumerator.Current as SvgRootElement);
							viewport = savedViewport;
						}
					}
					else
					{
						int type = 
							 (enumerator.Current as SvgNode).Type;
						switch(type)
						{
							case SvgElementType:
								// While painting, an SvgElementType node leads to PaintSvg over
								// the current root's children.
								if (!measuring)
									PaintSvg(root.GetChildren());
								break;
							case TextElementType:
								// Text gets its own saved state only while painting outside a clip
								// path. The continue skips the matching Restore in exactly the
								// cases where no Save was made, including when paintText is false.
								if ( !inClipPath && !measuring )
								{
									page.ContentElement.Save();
								}
								if ( paintText )
									boundsList.AddRange(
										PaintText(enumerator.Current as SvgTextElement));
                                if ( inClipPath || measuring )
                                    continue;
								page.ContentElement.Restore();
								break;
							case ShapeElementType:
								boundsList.Add(PaintShape(enumerator.Current as SvgShapeElement));
								break;
							case UseElementType:
								boundsList.Add(PaintUse(enumerator.Current as SvgUseElement));
								break;
							case ImageElementType:
								boundsList.Add(PaintImage(enumerator.Current as SvgImageElement));
								break;
							case AnchorElementType:
                                boundsList.AddRange(PaintAnchor(enumerator.Current as SvgAnchorElement));
								break;
							case SymbolElementType:
								boundsList.Add(PaintSymbol(enumerator.Current as SvgSymbolElement));
								break;
							case ImportElementType:
                                // Imports are processed in both modes, so their ids become
                                // available before later siblings are drawn.
                                ImportDefinitions(enumerator.Current as SvgImportElement);
								break;
						}
					}
				}
			}
			return boundsList;
		}

        /// <summary>
        /// Paints a nested svg element. The root is swapped and the viewport recomputed from x, y,
        /// width and height, with percentages taken of the parent viewport; x of 25% in a parent
        /// 400 wide at left 0 gives 100. Root, viewport, opacity, any viewBox entry and the page
        /// state are all restored at the end.
        /// </summary>
        private void PaintSvg(SvgRootElement nested)
		{			
			page.ContentElement.Save();

            BoundingBox parentViewport = viewport;
			SvgRootElement parentRoot = root;
			root = nested;

			PushOpacity(root.Opacity);

			double x = 0;
			double y = 0;
			double w = 0;
			double h = 0;

			if ( root.GetX().IsPercentage)
				x = parentViewport.Left + parentViewport.Width * root.GetX().Value /100;
			else
				x = root.GetX().GetValue();
			if ( root.GetY().IsPercentage)
				y = parentViewport.Bottom + parentViewport.Height * root.GetY().Value /100;
			else
				y = root.GetY().GetValue();
			if ( root.GetWidth().IsPercentage)
				w = parentViewport.Width * root.GetWidth().Value /100;
			else
				w = root.GetWidth().GetValue();
			if ( root.GetHeight().IsPercentage)
				h = parentViewport.Height * root.GetHeight().Value /100;
			else
				h = root.GetHeight().GetValue();
	
			viewport = new BoundingBox(
				x,
				y,
				x + w,
				y + h);


			// The viewport rectangle is drawn with the Locked option, then the origin moves to the
			// viewport corner.
			page.ContentElement.Rectangle(viewport).DrawPath(PageOptions2.Locked )
				.Concat(new AffineTransform(1,0,0,1,
				viewport.Left,viewport.Bottom));

			if ( !measuring && !root.Masking.Mask.IsNone)
				ApplyMaskReference(root.Masking.Mask.Value, viewport);

			// After a viewBox is applied, the viewport becomes the viewBox, so children resolve
			// percentages against it.
			if ( !root.ViewBox.IsEmpty)
			{
				ApplyViewBox(root.PreserveAspectRatio, root.ViewBox);				
				viewport = root.ViewBox.Box;
			}

			PaintItems(root.GetChildren());
			
			PopOpacity();
			if ( !root.ViewBox.IsEmpty )
				transformStack.RemoveAt(transformStack.Count - 1);

			page.ContentElement.Restore();
			viewport = parentViewport;
			root = parentRoot;
		}

        /// <summary>
        /// Paints the top-level root. The root's id table becomes the lookup table for FindById,
        /// and a y flip about the viewport top is pushed so user y grows downward. With the top at
        /// 800, user y 0 maps to 800 and y 100 to 700. The flip and any viewBox entry stay on the
        /// transform stack here; the page state is undone by Paint's Restore.
        /// </summary>
        private void PaintSvg(IEnumerator children)
		{
			idTable = root.GetIdTable();
			
			PushOpacity(root.Opacity);

			AffineTransform flip = new AffineTransform(1, 0, 0, -1, viewport.Left, viewport.Top);
			transformStack.Add(flip);

            page.ContentElement.Concat(flip);
			if ( !root.ViewBox.IsEmpty)
			{
				ApplyViewBox(root.PreserveAspectRatio, root.ViewBox);				
                viewport = root.ViewBox.Box;
			}

			if ( !root.Masking.Mask.IsNone)
				ApplyMaskReference(root.Masking.Mask.Value, viewport);

			PaintItems(children);

			PopOpacity();
		}

        /// <summary>
        /// Returns the root's size without painting. Absolute width and height are used as they
        /// are. Percentages with a viewBox are taken of the default size, so 50% of a default width
        /// of 600 gives 300. Without a viewBox, or without width and height and no viewBox, the
        /// children are measured with text skipped, and the right and top edges are used, which
        /// gives extent from the origin rather than width. A root with a viewBox but not both sizes
        /// reports the viewBox size.
        /// </summary>
        public void GetContentSize(out double width, out double height)
		{
            // An identity base entry is pushed so TransformBounds, which skips the first entry,
            // maps measured boxes through the real transforms only. It is removed before
            // returning.
            transformStack.Add(new AffineTransform());

			width = 0;
			height = 0;

			if ( root != null )
			{
				if (root.HasWidth && root.HasHeight)
				{
					if (!root.GetWidth().IsPercentage &&
						!root.GetHeight().IsPercentage)
					{
						width = root.GetWidth().GetValue();
						height = root.GetHeight().GetValue();
					}
                    else if (!root.ViewBox.IsEmpty)
                    {
                        width = root.GetWidth().GetValue() / 100 * root.DefaultWidth;
                        height = root.GetHeight().GetValue() / 100 * root.DefaultHeight;
                    }
					else
					{
						options = root.Options;
						viewport  = new BoundingBox();
						paintText = false;

						BoundingBox bounds = MeasureBounds(root.GetChildren());
						paintText = true;

                        if ((BoundingBox)null != bounds)
						{
							width = bounds.Right;
							height = bounds.Top;
						}
					}
				}
				else if ( root.ViewBox.IsEmpty ) 
				{
					options = root.Options;
					viewport = new BoundingBox();
					paintText = false;
					
					BoundingBox bounds = MeasureBounds(root.GetChildren());
					paintText = true;

					if ((BoundingBox)null != bounds)
					{
						width = bounds.Right;
						height = bounds.Top;
					}
				}
                else
                {
                    width = root.ViewBox.Box.Width;
                    height = root.ViewBox.Box.Height;
                }
			}

            transformStack.RemoveAt(transformStack.Count - 1);
		}

        /// <summary>
        /// Treats values closer than 0.0001 as equal, so 100 and 100.00005 compare as 0.
        /// </summary>
        private int Compare(double first, double second)
		{
			double difference = System.Math.Abs(first - second);
			if (difference < 0.0001)
				return 0;
			if ( first > second )
				return 1;
			else
				return -1;
		}

        internal System.Uri BaseURI
        {
            get
            {
                return baseUri;
            }
            set
            {
                baseUri = value;
            }
        }

        /// <summary>
        /// Writes a number as ASCII text followed by a space. Fixed ten-decimal text has trailing
        /// zeros and then a trailing point trimmed, so 2.5 becomes "2.5" and 3 becomes "3". Each
        /// character is written as one byte.
        /// </summary>
        private void WriteNumber(System.IO.Stream stream, double value)
		{
			string text = value.ToString("F10", numberFormat);
			if (text.IndexOf(".") != -1)
				text = text.TrimEnd(ZeroChars);
			text = text.TrimEnd(PointChars);
			byte[] bytes = new byte[text.Length];
			for (int i = 0; i < text.Length; i ++)
			{
				bytes[i] = (byte)text[i];
			}
			stream.Write(bytes, 0, bytes.Length);
			stream.WriteByte((byte)' ');
		}

        /// <summary>
        /// Paints the whole root into the target page within the given bounds. The document's
        /// render mode is set to 8 for the duration and restored afterwards, and the page is begun
        /// and finished around the painting.
        /// </summary>
        public void Paint(PageBase target, 
            BoundingBox bounds)
		{
			object state = target.BeginPage (bounds);
			int savedMode = target.Page.Document.RenderMode ; 
			target.Page.Document.RenderMode = 8;
			page = target;
			viewport = bounds;

			// The viewport rectangle is drawn with the Locked option inside a saved state that
			// stays open until the end of painting.
			page.ContentElement.Save().Rectangle(viewport).DrawPath(PageOptions2.Locked );

			options = root.Options;

            BoundingBox contentBounds;
            // When width and height are percentages that the root does not set itself, the content
            // box is the viewBox if present, otherwise the measured children; otherwise it comes
            // from x, y, width and height.
            if ( root.GetWidth().IsPercentage && 
                    root.GetHeight().IsPercentage &&
                    !root.HasWidth && !root.HasHeight)
            {
                if ( root.ViewBox != null )
                    contentBounds = root.ViewBox.Box;
                else
                    contentBounds = MeasureBounds(root.GetChildren());
            }
            else
            {
                double x 		= root.GetX().GetValue();
			    double y 	= root.GetY().GetValue();
			
                contentBounds = new
                    BoundingBox(x,
				    y,
                    x + root.GetWidth().GetValue(),
				    y + root.GetHeight().GetValue());
            }

            // When the content size differs from the target by more than the tolerance on either
            // axis, the content is scaled to fill the target and the viewport becomes the content
            // box. A 200 by 100 target over 100 by 100 content scales x by 2 and y by 1. A
            // zero-width or zero-height content box is not scaled.
            if (Compare(viewport.Height, contentBounds.Height) != 0 || 
                Compare(viewport.Width, contentBounds.Width) != 0)
            {   //viewBox
                if ( contentBounds.Width != 0 && contentBounds.Height != 0)
                {
                    page.ContentElement.Concat(new AffineTransform(
                        viewport.Width/contentBounds.Width,0,
                        0,viewport.Height/contentBounds.Height,
                        viewport.Left, viewport.Bottom));
                    viewport = contentBounds;
                }
            }

			// Measuring is switched off only after the content box has been determined, since that
			// step may itself measure.
			measuring = false;
			
			PaintSvg(root.GetChildren());

			page.ContentElement.Restore();

			target.Page.Document.RenderMode = savedMode;
			target.FinishPage (state);
		}

        /// <summary>
        /// Paints only the contents of a container node into the target, without the flip, viewport
        /// rectangle, render-mode change or content scaling of the other overload. A node that is
        /// not a container paints nothing.
        /// </summary>
        public void Paint(PageBase target, SvgNode node, 
            BoundingBox bounds)
		{
			object state = target.BeginPage (bounds);
			measuring = false;
			page = target;
			options = root.Options;
			viewport = bounds;

			SvgContainer container = node as SvgContainer;
			if ( container != null )
			{
				PaintItems(container.Contents);
			}
			target.FinishPage (state);
		}

#endregion
	}
}
