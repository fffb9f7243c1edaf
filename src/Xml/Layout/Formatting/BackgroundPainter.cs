/*
 * Draws an element's background into a page area: first a solid fill from the background colour,
 * then an optional background image positioned and tiled inside the element's bounds.
 * PaintBackground reads the background attributes, loads the referenced image and turns the repeat
 * code into a keyword. PaintBackgroundImage then clips to the bounds and draws one copy or a tiled
 * set. The image source is resolved with the reference given to SetImageReference, and every
 * drawing call goes through whatever Area holds at that moment, so Area can be switched between
 * calls.
 */
using System;
using System.IO;
using Reader.Unicode;
using Xml.Layout.Spans;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using App.Xml.Formatting.PageLayout;
using Xml.Layout.Blocks;
using System.Xml;
using App.Core;
using Core.Xml;
using Reader.Drawing.Colors;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.Loaders.Images;
using App.Drawing.Document;

namespace Xml.Layout.Formatting {
	/// <summary>
	/// 背景の描画を行うクラスです。
	/// </summary>
	internal class BackgroundPainter {

		/// <summary>
		/// state supplies the document passed to the image loader; imageReference stays null until
		/// SetImageReference is called.
		/// </summary>
		FormattingState state;
		PageBase area;
		XmlSource imageReference;

		public BackgroundPainter( PageBase area, FormattingState state ) {
			this.area = area;
			this.state = state;
		}

		public PageBase Area {
			set { this.area = value; }
			get { return area; }
		}

		public void SetImageReference( XmlSource reference ) {
			imageReference = reference;
		}

		/// <summary>
		/// The fill is drawn before the image so the image lies on top. With no element, or one
		/// that gives neither a background colour nor a background image, nothing is drawn.
		/// </summary>
		public void PaintBackground( DoublePoint origin, FormattingContext context, FoElement element ) {
			// Transparent colour and a null image are the defaults, so an element without
			// background attributes skips both drawing steps below. The repeat and position
			// attributes are read only inside that branch, and image can only become non-null
			// there, so they are always set when the image step runs.
			IColor color = Reader.Drawing.Colors.RgbColor.Transparent;
			Image.Page image = null;
			IXmlAttribute repeat = null;
			IXmlAttribute horizontal = null;
			IXmlAttribute vertical = null;
			if ( element != null && element.Attributes != null && ( element.Attributes[ FoNames.BackgroundColor ] != null || element.Attributes[ FoNames.BackgroundImage ] != null ) ) {
				ColorValue c = element[ FoNames.BackgroundColor ] as ColorValue;
				if ( c != null ) {
					color = new Reader.Drawing.Colors.RgbColor( c.R, c.G, c.B, c.A );
				}
				StringProperty imageSource = element[ FoNames.BackgroundImage ] as StringProperty;
				if ( imageSource != null ) {
					// The background-image value is parsed with imageReference as second argument;
					// a null result or a null load leaves image null.
					XmlSource d = XmlSource.Parse( imageSource.Value, imageReference );
					if ( d != null ) {
						d.Tag = element;
						Image images = this.area.ContentElement.Parent.Document.Resources.LoadImage( d, state.Document );
						// Only the first page of the loaded image is used as the background.
						if ( images != null ) image = images[0];
					}
				}

				if ( color.Alpha == 0 && image == null ) return;
				repeat = element[ FoNames.BackgroundRepeat ];
				horizontal = element[ FoNames.BackgroundPositionHorizontal ];
				vertical = element[ FoNames.BackgroundPositionVertical ];
			}

			// The fill covers the rectangle from context.GetBounds(origin), the same box the image
			// step later clips to.
			if ( color.Alpha != 0) {
				area.ContentElement.BeginFill( color ).Rectangle( context.GetBounds( origin ) ).EndPath( PageOptions2.Selectable );
			}
			if ( image != null ) {
				double x = 0;
				double y = context.GetBounds( origin ).Top;
				string str = null;
				// A repeat code outside these four leaves str null, which matches no case in
				// PaintBackgroundImage, so the clip is set and restored without drawing anything.
				switch( repeat.Type ) {
					case 6:
						str = "no-repeat";
						break;
					case 3:
						str = "repeat";
						break;
					case 4:
						str = "repeat-x";
						break;
					case 5:
						str = "repeat-y";
						break;
				}
				// Each position attribute is evaluated against the space left beside the image
				// (box size minus image size). A NaN result is reported as a warning and replaced
				// by the centred offset; e.g. width 200 and image width 50 give a fallback x of
				// 200/2 - 50/2 = 75.
				NumericAttribute l = horizontal.Apply(null, context.Width - image.Origin.Width );
				x = l.Value;
				if ( double.IsNaN(x) ) {
					area.ContentElement.Parent.Document.Recorder.Warnings.Add( new Warning( "Invalid background-position-horizontal value", "FO", ElementInfo.Create( element ) ) );
					x = context.Width / 2 - image.Origin.Width / 2;
				}
				y = vertical.Apply(null, context.Height - image.Origin.Height ).Value;
				if ( double.IsNaN(y) ) {
					area.ContentElement.Parent.Document.Recorder.Warnings.Add( new Warning( "Invalid background-position-vertical value", "FO", ElementInfo.Create( element ) ) );
					y = context.Height / 2 - image.Origin.Height / 2;
				}
				PaintBackgroundImage( image, context.GetBounds( origin ), str, x, y );
			}
		}

		/// <summary>
		/// Returns before SaveState for a placeholder image, so nothing needs restoring; every
		/// other path sets a clip to bounds, draws, and ends at RestoreState, which removes the
		/// clip. offsetX is added to X1 and offsetY is subtracted from Y2, so a copy spans Y2 - h -
		/// y to Y2 - y.
		/// </summary>
		public void PaintBackgroundImage( Image.Page image, BoundingBox bounds,  string repeat, double offsetX, double offsetY ) {
			if ( ( image.Content is PlaceholderImage ) == true ) return;
			double x = 0;
			double y = 0;
			double w = image.Origin.Width;
			double h = image.Origin.Height;
			x = offsetX;
			y = offsetY;
			area.ContentElement.SaveState().BeginClip().Rectangle( bounds ).EndPath( PageOptions2.Hidden );
			switch ( repeat ) {
				case "no-repeat":
					BoundingBox rect = new BoundingBox( bounds.X1 + x, bounds.Y2 - h - y, bounds.X1 + x + w, bounds.Y2 - y );
					image.Paint( area.ContentElement.Parent, rect, area.ContentElement, this.area.ContentElement.Parent.Document.Recorder );
					break;
				case "repeat-x":
					if ( w < bounds.Width ) {
						// The image is painted once into a separate object sized from its origin,
						// and each tile reuses that object through DrawForm instead of painting
						// the image again.
						DocumentObject baseRV = area.Page.Document.CreatePage( image.Origin );
						image.Paint( baseRV, baseRV.Bounds, baseRV.ActiveStyle, this.area.ContentElement.Parent.Document.Recorder );
						// floor(width / w) + 1 copies run rightward from x; e.g. width 100 and w
						// 30 give 4 copies at x, x+30, x+60 and x+90, the last one clipped. When x
						// is nonzero a second run goes leftward from x so the area before the
						// offset is covered too.
						int l = (int)( bounds.Width / w ) + 1;
						double aa = 0;
						for ( int i = 0; i < l; i ++ ) {
							rect = new BoundingBox( bounds.X1 + x + aa, bounds.Y2 - h - y, bounds.X1 + x + aa + w, bounds.Y2 - y );
							area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
							if ( x != 0 ) {
								rect = new BoundingBox( bounds.X1 + x - aa, bounds.Y2 - h - y, bounds.X1 + x - aa + w, bounds.Y2 - y );
								area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
							}
							aa += w;
						}
					} else {
						// An image at least as wide as the box is painted once directly, placed as
						// for no-repeat.
						rect = new BoundingBox( bounds.X1 + x, bounds.Y2 - h - y, bounds.X1 + x + w, bounds.Y2 - y );
						image.Paint( area.ContentElement.Parent, rect, area.ContentElement, this.area.ContentElement.Parent.Document.Recorder );
					}
					break;
				case "repeat-y":
					if ( h < bounds.Height ) {
						DocumentObject baseRV = area.Page.Document.CreatePage( image.Origin );
						image.Paint( baseRV, baseRV.Bounds, baseRV.ActiveStyle, this.area.ContentElement.Parent.Document.Recorder );
						// Same scheme vertically: floor(height / h) + 1 copies move toward Y1 as
						// aa grows, and a nonzero y adds a run in the opposite direction.
						int l = (int)( bounds.Height / h ) + 1;
						double aa = 0;
						for ( int i = 0; i < l; i ++ ) {
							rect = new BoundingBox( bounds.X1 + x, bounds.Y2 - h - aa - y, bounds.X1 + x + w, bounds.Y2 - aa - y );
							area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
							if ( y != 0 ) {
								rect = new BoundingBox( bounds.X1 + x, bounds.Y2 - h + aa - y, bounds.X1 + x + w, bounds.Y2 + aa - y );
								area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
							}
							aa += h;
						}
					} else {
						rect = new BoundingBox( bounds.X1 + x, bounds.Y2 - h - y, bounds.X1 + x + w, bounds.Y2 - y );
						image.Paint( area.ContentElement.Parent, rect, area.ContentElement, this.area.ContentElement.Parent.Document.Recorder );
					}
					break;
				case "repeat":
					// Column and row counts are computed before the size check, so they are set
					// even when only one copy is drawn. Tiling is used when the image is narrower
					// or shorter than the box.
					int n = (int)( bounds.Width / w ) + 1;
					int k = (int)( bounds.Height / h ) + 1;
					// Columns are drawn in both horizontal directions as in repeat-x. When the
					// image is also shorter than the box, two inner loops add k tiles above and
					// below the column at x + aa and the one at x - aa, starting one image height
					// from that column's first tile, which is already drawn.
					if ( w < bounds.Width || h < bounds.Height ) {
						DocumentObject baseRV = area.Page.Document.CreatePage( image.Origin );
						image.Paint( baseRV, baseRV.Bounds, baseRV.ActiveStyle, this.area.ContentElement.Parent.Document.Recorder );
						double aa = 0;
						for ( int i = 0; i < n; i ++ ) {
							rect = new BoundingBox( bounds.X1 + x + aa, bounds.Y2 - h - y, bounds.X1 + x + aa + w, bounds.Y2 - y );
							area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
							if ( x != 0 ) {
								rect = new BoundingBox( bounds.X1 + x - aa, bounds.Y2 - h - y, bounds.X1 + x - aa + w, bounds.Y2 - y );
								area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
							}
							if ( h < bounds.Height) {
								double bb = 0;
								for ( int j = 0; j < k; j ++ ) {
									bb += h;
									rect = new BoundingBox( bounds.X1 + x + aa, bounds.Y2 - h - bb - y, bounds.X1 + x + aa + w, bounds.Y2 - bb - y );
									area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
									if ( y != 0 ) {
										rect = new BoundingBox( bounds.X1 + x + aa, bounds.Y2 - h + bb - y, bounds.X1 + x + aa + w, bounds.Y2 + bb - y );
										area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
									}
								}
								bb = 0;
								for ( int j = 0; j < k; j ++ ) {
									bb += h;
									rect = new BoundingBox( bounds.X1 + x - aa, bounds.Y2 - h - bb - y, bounds.X1 + x - aa + w, bounds.Y2 - bb - y );
									area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
									if ( y != 0 ) {
										rect = new BoundingBox( bounds.X1 + x - aa, bounds.Y2 - h + bb - y, bounds.X1 + x - aa + w, bounds.Y2 + bb - y );
										area.Page.DrawForm( baseRV, rect, area.ContentElement.CurrentTransform );
									}
								}
							}
							aa += w;
						}
					} else {
						// When the image covers the box in both directions a single copy is
						// painted directly.
						rect = new BoundingBox( bounds.X1 + x, bounds.Y2 - h - y, bounds.X1 + x + w, bounds.Y2 - y );
						image.Paint( area.ContentElement.Parent, rect, area.ContentElement, this.area.ContentElement.Parent.Document.Recorder );
					}
					break;	
			}
			area.ContentElement.RestoreState();
		}
        
    }
}
