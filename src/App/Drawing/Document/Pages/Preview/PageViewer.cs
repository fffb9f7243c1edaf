/*
 * A scrolling user control that shows a list of document pages as child picture boxes, either
 * stacked one above another (continuous) or one at a time. It offers zoom steps, fit modes,
 * thumbnails, link navigation, hand-drag scrolling, rubber-band zoom and printing. Mouse input is
 * caught for the whole thread by a message filter, converted to viewer coordinates and routed into
 * selection or drag state. SetPages must run first: it builds the views, thumbnails and handle map
 * that the navigation, fit and search methods index by currentPageIndex. The nested PageView holds
 * each page's transform, size and rotation, and in continuous mode adds or removes itself as it
 * moves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Collections;
using App.Drawing.Document.Pages.Preview;
using App.Core;
using App.Drawing.Document.Surface;
using Reader.Drawing;
using System.Drawing.Printing;
using Point = System.Drawing.Point;

namespace App.Drawing.Document.Pages.Preview
{
	internal partial class PageViewer : UserControl, App.Drawing.Document.Pages.Preview.INavigationController,IMessageFilter,IRenderContext
	{
		/// <summary>
		/// Vertical gap in pixels between stacked views in continuous mode; the ViewMode setter
		/// also uses it to convert scroll offsets between modes.
		/// </summary>
		private int spacing = 10;

		/// <summary>
		/// Upper bound in percent that Rotate clamps every zoom request to; the zoom steps end at
		/// this value.
		/// </summary>
		public int MaxZoom
		{
			get{return 500;}
		}

		/// <summary>
		/// Lower bound in percent for Rotate's clamp; GetPreviousZoomStep bottoms out at the same
		/// value.
		/// </summary>
		public int MinZoom
		{
			get{return 10;}
		}

		[System.ComponentModel.Browsable(true)]
		public int Spacing
		{
			get {return spacing;}
			set
			{	
				// Negative and unchanged values are ignored, so no layout pass runs for them.
				if(spacing != value && value>=0)
				{
					spacing = value;
					UpdateLayout(this,EventArgs.Empty);
				}			
			}
		}

		/// <summary>
		/// Box in pixels that every thumbnail rendered by Reset must fit inside; changing it
		/// through ThumbnailSize re-renders all thumbnails.
		/// </summary>
		private Size thumbnailSize = new Size(100 , 125);


		/// <summary>
		/// Current zoom in percent, pushed to every PageView through SetZoom; at 100 one page unit
		/// becomes one pixel.
		/// </summary>
		private int zoomLevel = 100;

		/// <summary>
		/// One PageView per entry of documentPages, in the same order, so one index refers to the
		/// same page in both lists.
		/// </summary>
		private ArrayList pageViews = new ArrayList();

		private ViewMode viewMode = ViewMode.Continuous;

		private Size lastSize = Size.Empty;

		/// <summary>
		/// Unscrolled location of each view in content coordinates, rebuilt by UpdateLayout in
		/// continuous mode; RepositionPages subtracts the scroll position from it to place the
		/// views.
		/// </summary>
		private Hashtable pageLocations = new Hashtable();
		/// <summary>
		/// Thumbnail bitmaps keyed by page.Index, filled by Reset.
		/// </summary>
		private Hashtable thumbnails = new Hashtable();

		/// <summary>
		/// Mouse state for rubber-band selection and hand dragging: set when a button is pressed
		/// and cleared when it is released.
		/// </summary>
		private bool isSelecting;
		private Rectangle selectionRect;
		private bool isDragging;
		private Point lastDragPoint;
		private ArrayList documentPages;
		private int currentPageIndex;
		private FitMode fitMode;
		/// <summary>
		/// Maps each view's window handle to the view, so that filtered messages aimed at a child
		/// window can be converted to viewer coordinates.
		/// </summary>
		private Hashtable pageViewsByHandle = new Hashtable();

		/// <summary>
		/// The viewer is its own render context until Zoom replaces it. A zoom change re-runs the
		/// layout. OnFirstPaint unhooks itself and only then hooks SizeChanged, so resizes before
		/// the first paint cause no relayout. The message filter registered here sees every message
		/// of the thread until Dispose removes it.
		/// </summary>
		public PageViewer()
		{
			InitializeComponent();
			renderContext = this;
			this.LayoutChanged += new EventHandler(this.OnPagesLayoutChanged);
			this.ZoomChanged += new EventHandler(this.UpdateLayout);
			this.PageChanged += new EventHandler(this.OnPageChanged);
			this.Paint +=new PaintEventHandler(this.OnFirstPaint);
			this.Paint +=new PaintEventHandler(this.PaintSelection);


			Application.AddMessageFilter(this);
		}
		#region Dispose and constructor
		/// <summary> 

		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Removed first, so the filter no longer routes messages to a control that is being
			// disposed.
			Application.RemoveMessageFilter(this);
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region preview public interface

		#region events
		public event EventHandler LayoutChanged;
		public event EventHandler ZoomChanged;
		public event EventHandler PageChanged;
		#endregion

		/// <summary>
		/// Returns the smallest step strictly above the current zoom: at 100 it returns 125, at 130
		/// it returns 150, and from 400 up it returns 500.
		/// </summary>
		private int GetNextZoomStep()
		{
			if(zoomLevel < 10)   return 10;
			if(zoomLevel < 25)   return 25;
			if(zoomLevel < 50)   return 50;
			if(zoomLevel < 75)   return 75;
			if(zoomLevel < 100)  return 100;
			if(zoomLevel < 125)  return 125;
			if(zoomLevel < 150)  return 150;
			if(zoomLevel < 200)  return 200;
			if(zoomLevel < 250)  return 250;
			if(zoomLevel < 300)  return 300;
			if(zoomLevel < 400)  return 400;

			return 500;
		}
		public void ZoomIn()
		{
			Rotate(GetNextZoomStep());
		}

		/// <summary>
		/// Returns the largest step strictly below the current zoom: at 125 it returns 100, at 130
		/// it returns 125, and at 25 or below it returns 10.
		/// </summary>
		private int GetPreviousZoomStep()
		{
			if(zoomLevel > 400) return 400;
			if(zoomLevel > 300) return 300;
			if(zoomLevel > 250) return 250;
			if(zoomLevel > 200) return 200;
			if(zoomLevel > 150) return 150;
			if(zoomLevel > 125) return 125;
			if(zoomLevel > 100) return 100;
			if(zoomLevel > 75)  return 75;
			if(zoomLevel > 50)  return 50;
			if(zoomLevel > 25)  return 25;
			return 10;
		}
		public void ZoomOut()
		{
			Rotate(GetPreviousZoomStep());
		}

		/// <summary>
		/// Sets the zoom percent. The value is first clamped to MinZoom..MaxZoom, so 800 becomes
		/// 500. It is then applied to every view, and ZoomChanged re-runs UpdateLayout. When there
		/// are no pages nothing is stored, so a zoom requested before SetPages is dropped.
		/// </summary>
		public void Rotate(int percent)
		{
			if(percent>MaxZoom)
				percent = MaxZoom;
			if(percent<MinZoom)
				percent = MinZoom;

			if(pageViews.Count>0 && percent != zoomLevel)
			{
				zoomLevel = percent;

				foreach(PageView view in pageViews)
					view.SetZoom(zoomLevel);

				ZoomChanged(this,new EventArgs());
			}
		}

		/// <summary>
		/// Reads and writes the zoom percent; the setter goes through Rotate's clamping and its
		/// no-pages check.
		/// </summary>
		public int Rotation
		{
			get
			{
				return zoomLevel;
			}
			set
			{
				Rotate(value);
			}
		}

		/// <summary>
		/// Compares how much the page exceeds the control in width (dx) and in height (dy). Width
		/// and height are swapped when the view's rotation flag value is odd. If the page is
		/// proportionally taller (dx &lt; dy) FitPage runs, otherwise FitHeight.
		/// </summary>
		public void FitWidth()
		{
			if(documentPages == null) return;

			SurfacePage page = (SurfacePage) documentPages[currentPageIndex];
			PageView view = (PageView) pageViews[currentPageIndex];

			double dx=0;
			double dy=0;
			if((int)view.Rotation%2 == 0)
			{
				dx = page.Bounds.Width/this.Width;
				dy = page.Bounds.Height/this.Height;
			}
			else
			{
				dx = page.Bounds.Height/this.Width;
				dy = page.Bounds.Width/this.Height;
			}

			if (dx  < dy)
				FitPage();
			else
				FitHeight();
		}

		/// <summary>
		/// Zoom percent is (control width − 20) × 100 / page width, using the page height instead
		/// for an odd rotation flag. For example, width 620 and page width 600 give 100.
		/// </summary>
		public void FitHeight()
		{
			if(documentPages == null) return;

			SurfacePage page = (SurfacePage) documentPages[currentPageIndex];
			PageView view = (PageView) pageViews[currentPageIndex];

			if((int)view.Rotation%2 == 0)
				Rotate((int)((this.Width-20)*100/page.Bounds.Width));
			else
				Rotate((int)((this.Width-20)*100/page.Bounds.Height));
		}

		/// <summary>
		/// Zoom percent is control height × 100 / page height, using the page width for an odd
		/// rotation flag. For example, an 800-unit page in a 400-pixel control gives 50.
		/// </summary>
		public void FitPage()
		{
			if(documentPages == null) return;

			SurfacePage page = (SurfacePage) documentPages[currentPageIndex];
			PageView view = (PageView) pageViews[currentPageIndex];


			if((int)view.Rotation%2 == 0)
				Rotate((int)(this.Height*100/page.Bounds.Height));
			else
				Rotate((int)(this.Height*100/page.Bounds.Width));
		}

		public void ActualSize()
		{
			Rotate(100);
		}

		public void GoToFirst()
		{
		}
		public void GoToLast()
		{
		}
		public void GoToPrevious()
		{
		}
		public void SetContinuous(bool continuous)
		{
		}
		/// <summary>
		/// A null or empty list is ignored and the old pages stay. Otherwise the old views are
		/// removed and disposed and all state is reset. Thumbnails are rendered from the new list,
		/// the views are built, handles are mapped and the zoom is applied. All views are then
		/// added in continuous mode, but only view 0 in single-page mode.
		/// </summary>
		public void SetPages(ArrayList pages)
		{
			if(pages != null && pages.Count>0)
			{
				documentPages = pages;

				// The views of the pages shown before are taken down first.
				foreach(PageView shown in pageViews)
				{
					this.Controls.Remove(shown);
					shown.Dispose();
				}
				pageViews.Clear();
				pageLocations.Clear();
				currentPageIndex = 0;
				ScrollPosition = Point.Empty;

				Reset();

				PageView view;
				foreach(SurfacePage page in pages)
				{
					// Each view gets renderContext, so the cursor changes and link openings of its
					// page objects come back through IRenderContext.
					view = new PageView(this);

					view.BackColor = Color.White;
					view.BorderStyle = BorderStyle.FixedSingle;
					view.SetPage(page , renderContext);
					pageViews.Add(view);
				}

				// Runs before the views are added to Controls; reading each view's Handle creates
				// its window so the map can be built.
				BuildHandleMap();
				for(int pagesCounter=0; pagesCounter<pageViews.Count; pagesCounter++)
				{
					((PageView)pageViews[pagesCounter]).SetZoom(zoomLevel);

					if(viewMode == ViewMode.Continuous || currentPageIndex == pagesCounter)
						this.Controls.Add((PageView)pageViews[pagesCounter]);
				}


				// Runs OnPagesLayoutChanged, whose non-null sender makes UpdateLayout place every
				// view.
				LayoutChanged(this,EventArgs.Empty);
			}
		}

		/// <summary>
		/// Requests with no pages or an out-of-range index are ignored. Continuous mode scrolls to
		/// the view's stored content location, which ScrollPosition clamps. Single-page mode swaps
		/// the shown view and raises no PageChanged.
		/// </summary>
		public void GoToPage(int pageIndex)
		{
			if(documentPages != null && pageIndex>=0 && pageIndex<documentPages.Count)
			{
				if(viewMode == ViewMode.Continuous)
				{
					PageView view = (PageView)pageViews[pageIndex];
					
					Point location = Point.Empty;
					// Before the first layout the table can be empty; the view's current location
					// is used instead.
					if(pageLocations.ContainsKey(view))
						location = (Point)(pageLocations[view]);
					else
						location = view.Location;

					ScrollPosition = location;
	
					RepositionPages(null);

					// Scrolling makes the top page the current one; a last page that cannot be
					// scrolled to the top is made the current one here
					if(currentPageIndex != pageIndex)
					{
						currentPageIndex = pageIndex;
						PageChanged(this, EventArgs.Empty);
					}
				}

				if(viewMode == ViewMode.SinglePage)
				{
					// Suspending layout makes the remove and add below lay out only once.
					this.SuspendLayout();

					PageView view = (PageView)pageViews[currentPageIndex];

					this.Controls.Remove(view);
					currentPageIndex = pageIndex;
					view = (PageView)pageViews[currentPageIndex];
					this.Controls.Add(view);
					this.ResumeLayout();
					
					UpdateLayout(this,null);
				}
			}
		}

		/// <summary>
		/// Returns null for a page that Reset has not rendered.
		/// </summary>
		public Bitmap GetThumbnail(SurfacePage page)
		{
			return thumbnails[page.Index] as Bitmap;
		}

		/// <summary>
		/// Renders one thumbnail per page through a spare PageView that has no render context. The
		/// page is scaled by its larger ratio to the box. For a 600×800 page in a 100×125 box, dx=6
		/// and dy=6.4, so the zoom is (int)(100/6.4)=15. That gives 90×120 pixels, plus one pixel
		/// each way for the frame.
		/// </summary>
		public void Reset()
		{
			if(documentPages == null) return;

			PageView view = new PageView(this);
			
			foreach(SurfacePage pg in documentPages)
			{
				double dx = pg.Bounds.Width/thumbnailSize.Width;
				double dy = pg.Bounds.Height/thumbnailSize.Height;

				if(dx<dy)
				{
					view.SetPage(pg , null);
					view.SetZoom((int)(100/dy));
					thumbnails[pg.Index] = view.RenderBitmap(true , true);
				}
				else  
				{
					view.SetPage(pg , null);
					view.SetZoom((int)(100/dx));
					thumbnails[pg.Index] = view.RenderBitmap(true , true);
				}
			}
		}

		/// <summary>
		/// Moves to the next page; on the last page nothing happens.
		/// </summary>
		public new void Refresh()
		{
			if(documentPages != null && currentPageIndex+1<documentPages.Count)
				GoToPage(currentPageIndex + 1);
		}
		/// <summary>
		/// Moves to the previous page; on the first page nothing happens.
		/// </summary>
		public void Clear()
		{
			if(currentPageIndex-1>=0)
				GoToPage(currentPageIndex - 1);
		}
		public int CurrentPage
		{
			get {return currentPageIndex;}
			// Goes through GoToPage, so an out-of-range value leaves the current page unchanged.
			set {GoToPage(value);}
		}
		public int PageCount
		{
			get
			{
				if( documentPages == null )
					return 0;

				return documentPages.Count;
			}
		}


		private SelectionMode selectionMode = SelectionMode.None;
		/// <summary>
		/// Stores the mode and sets the matching cursor: an arrow, the embedded hand, or a cross.
		/// The mode decides how the message filter treats presses and moves.
		/// </summary>
		public SelectionMode Selection
		{
			get
			{return selectionMode;}
			set
			{
				selectionMode = value;
				
				switch(value)
				{
				case SelectionMode.None:
					this.Cursor = System.Windows.Forms.Cursors.Arrow;
					break;
				case SelectionMode.Dragging:
					this.Cursor = PageViewer.ViewerCursors.Hand;
					break;
				case SelectionMode.Selecting:
					this.Cursor = System.Windows.Forms.Cursors.Cross;
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Switches the mode while keeping the offset inside the current page. For example, with
		/// 500-pixel pages, spacing 10, current page 1 and scroll Y 600, going to single page gives
		/// 600 − 500 − 10 = 90. Going back to continuous gives 90 + 500 + 10 = 600.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		public ViewMode ViewMode
		{
			get{return viewMode;}
			set
			{
				if(viewMode != value)
				{
					viewMode = value;

					Point position = ScrollPosition;

					if(value == ViewMode.SinglePage)
					{
						for(int pagesCounter=0; pagesCounter<pageViews.Count; pagesCounter++)
						{
							PageView view = (PageView)pageViews[pagesCounter];

							// Spacing is subtracted for every view after the first, including the
							// current one; heights are subtracted only for the views being taken
							// away.
							if(pagesCounter != 0)
								position.Y -= spacing;

							if(pagesCounter != currentPageIndex)
							{
								this.Controls.Remove(view);
								position.Y -= view.Height;
							}
							else
							{
								// The scroll handlers are detached while the maxima and value are
								// set, so OnScrollValueChanged does not reposition views or change
								// the current page in the middle of the switch.
								HorizontalScroll.ValueChanged -= new System.EventHandler(this.OnScrollValueChanged);
								VerticalScroll.ValueChanged -= new System.EventHandler(this.OnScrollValueChanged);
						

								HorizontalScroll.Maximum = view.Width + (VerticalScroll.Visible?VerticalScroll.Width:0);
								VerticalScroll.Maximum = view.Height + (HorizontalScroll.Visible?HorizontalScroll.Height:0);

								ScrollPosition = position;
								RepositionPages(view);

								HorizontalScroll.ValueChanged += new System.EventHandler(this.OnScrollValueChanged);
								VerticalScroll.ValueChanged += new System.EventHandler(this.OnScrollValueChanged);
							}
						}
					}
					if(value == ViewMode.Continuous)
					{
						for(int pagesCounter=0; pagesCounter<pageViews.Count; pagesCounter++)
						{
							PageView view = (PageView)pageViews[pagesCounter];

							if(pagesCounter != 0)
								position.Y += spacing;

							if(pagesCounter != currentPageIndex)
							{
								this.Controls.Add(view);
								position.Y += view.Height;
							}
							else
							{
								// Total stack height and widest view, measured the same way as in
								// UpdateLayout, so the new vertical maximum admits the restored
								// position.
								int dy=0;
								int dx=0;
								foreach(PageView other in pageViews)
								{
									if(dx != 0)
										dy += spacing;

									if(dx < other.Width)
										dx = other.Width;

									dy += other.Height;
								}

								HorizontalScroll.Maximum = dx + (VerticalScroll.Visible?VerticalScroll.Width:0);
								VerticalScroll.Maximum = dy + (HorizontalScroll.Visible?HorizontalScroll.Height:0);

								ScrollPosition = position;
							}
						}
					}
				}
			}
		}

		private Hashtable annotations;
		/// <summary>
		/// Table from a name to a PagePosition; SearchText looks names up here.
		/// </summary>
		public Hashtable Annotations
		{
			get {return annotations;}
			set {annotations = value;}
		}

		/// <summary>
		/// Scrolls to a named position; unknown names do nothing. The page is found by reference,
		/// and the top-left of the box is turned into page offsets and mapped to pixels through the
		/// view's PageTransform. In continuous mode the heights plus spacing of the views above are
		/// added: with 500-pixel views and spacing 10, a point 40 pixels into page 2 lands at 1060.
		/// </summary>
		public void SearchText(string key)
		{
			if(annotations.ContainsKey(key))
			{
				PagePosition position = (PagePosition)annotations[key];
				int pagesCounter=0;

				for(;pagesCounter<documentPages.Count; pagesCounter++)
				{
					if(object.ReferenceEquals(documentPages[pagesCounter],position.Page))
						break;
				}

				if(viewMode == ViewMode.SinglePage && position.Page!=null)
				{
					//Change page if necessary..

					if(pagesCounter != currentPageIndex)
					{
						GoToPage(pagesCounter);
						// Raised here because GoToPage raises no PageChanged in single-page mode.
						PageChanged(this,EventArgs.Empty);
					}
					
					BoundingBox box = (BoundingBox)(position.Position);
					// A box whose extents are both negative has them made positive.
					if(box.ExtentX<0 && box.ExtentY<0)
					{
						box.ExtentX = - box.ExtentX;
						box.ExtentY = - box.ExtentY;
					}

					PageView view = (PageView)pageViews[currentPageIndex];

					DoublePoint dp = view.PageTransform.Transform(new DoublePoint(box.Left - position.Page.Bounds.Left , position.Page.Bounds.Top - box.Top));

					ScrollPosition = new Point((int)(dp.X) , (int)(dp.Y));

					return;
				}

				if(viewMode == ViewMode.Continuous && position.Page!=null)
				{
					BoundingBox box = (BoundingBox)(position.Position);
					if(box.ExtentX<0 && box.ExtentY<0)
					{
						box.ExtentX = - box.ExtentX;
						box.ExtentY = - box.ExtentY;
					}

					PageView view = (PageView)pageViews[pagesCounter];

					DoublePoint dp2 = view.PageTransform.Transform(new DoublePoint(box.Left - position.Page.Bounds.Left , position.Page.Bounds.Top - box.Top));

					Point dp = new Point((int)(dp2.X) , (int)(dp2.Y));

					
					for(int i=0;i<pageViews.Count;i++)
					{
						if(object.ReferenceEquals(pageViews[i],view))
							break;
						PageView previous = (PageView)pageViews[i];
						dp.Y += previous.Height + spacing;
					}

					ScrollPosition = dp;
				
					return;
				}
			}
		}

		/// <summary>
		/// Handed to every PageView built by SetPages; setting Zoom replaces it, which affects only
		/// views built afterwards.
		/// </summary>
		private IRenderContext renderContext;

		public IRenderContext Zoom
		{
			get{return renderContext;}
			set{renderContext = value;}
		}

		/// <summary>
		/// Hands the target to Process.Start so the system opens it with its associated handler;
		/// any failure is swallowed.
		/// </summary>
		public void SelectText(string target)
		{
			try
			{
				Process.Start(target);
			}
			catch
			{
			}
		}
		#endregion
		#region links
		/// <summary>
		/// The hand shape shows the embedded hand cursor; any other value restores the cursor of
		/// the current selection mode by re-assigning Selection.
		/// </summary>
		Cursors IRenderContext.Cursor
		{
			set
			{
				if(value == Cursors.Hand)
					this.Cursor = PageViewer.ViewerCursors.Hand;
				else
					Selection = selectionMode;
			}
		}

		/// <summary>
		/// A link to a URI is opened by the system; a link to an ID goes to its named position.
		/// </summary>
		void IRenderContext.Open(PageObject link)
		{
			if(link.Properties["URI"] != null)
				SelectText((string)link.Properties["URI"]);
			else
				SearchText((string)link.Properties["ID"]);
		}
		#endregion

		/// <summary>
		/// Compares with lastSize to skip events with no real change. The null sender skips
		/// UpdateLayout's first placement pass, but its final pass still places every view.
		/// </summary>
		private void HandleSizeChanged(object sender, System.EventArgs e)
		{
			if(this.Size != lastSize)
			{
				lastSize = this.Size;
				UpdateLayout(null , e);
			}
		}

		#region first paint
		/// <summary>
		/// Runs once, when the control first has a real size, and applies AutoFit.
		/// FitMode.FitHeight calls FitPage, FitImage calls FitWidth, and FitWidth calls FitHeight.
		/// </summary>
		private void OnFirstPaint(object sender,System.Windows.Forms.PaintEventArgs e)
		{
			//don't paint again :)))
			this.Paint -= new PaintEventHandler(OnFirstPaint);
			this.SizeChanged +=new EventHandler(this.HandleSizeChanged);

			UpdateLayout(sender , e);
			if(fitMode == FitMode.FitHeight)
				FitPage();

			if(fitMode == FitMode.FitImage)
				FitWidth();

			if(fitMode == FitMode.FitWidth)
				FitHeight();
		}

		private void  OnPagesLayoutChanged(object sender, System.EventArgs e)
		{
			UpdateLayout(sender , e);
		}
		#endregion

		/// <summary>
		/// In continuous mode: remember the scroll as a fraction of the old maxima, rebuild the
		/// stacked locations, set the scroll ranges, restore the same fraction, center the stack
		/// when it fits vertically, and shift every view by the scroll. For example, Y 500 of a
		/// 2000 maximum is 0.25, which becomes 1000 when the zoom doubles the maximum to 4000.
		/// </summary>
		private void  UpdateLayout(object sender, System.EventArgs e)
		{
			if(pageViews.Count>0 && viewMode == ViewMode.Continuous)
			{
				Point dp = ScrollPosition;

				double pX = (dp.X + 0.0)/HorizontalScroll.Maximum;
				double pY = (dp.Y + 0.0)/VerticalScroll.Maximum;

				int my=0;
				int mx=0;
				pageLocations.Clear();

				foreach(PageView view in pageViews)
				{
					// mx is zero only before the first view with a width, so spacing goes between
					// views but not above the first one.
					if(mx != 0)
						my += spacing;

					if(mx < view.Width)
						mx = view.Width;

					// Views are centered horizontally: an 800-pixel control and a 600-pixel view
					// give x 100. Wider views are pinned to 0.
					int dx = (this.Width - view.Width)/2;
					pageLocations.Add(view , new Point(dx<0?0:dx , my));
					if(sender != null)
					{
						view.Location = ((Point)(pageLocations[view]));
					}

					my += view.Height;
				}

				HorizontalScroll.Minimum = 0;
				HorizontalScroll.Maximum = mx;
				HorizontalScroll.LargeChange = this.Width;
				HorizontalScroll.SmallChange = this.Width/4;

				VerticalScroll.Minimum = 0;
				VerticalScroll.Maximum = my;
				VerticalScroll.LargeChange = this.Height;
				VerticalScroll.SmallChange = this.Height/4;

				VerticalScroll.Visible =  (this.Height<my);
				HorizontalScroll.Visible =  (this.Width<mx);

				dp.X = (int)(HorizontalScroll.Maximum*pX);
				dp.Y = (int)(VerticalScroll.Maximum*pY);

				ScrollPosition = dp;

				// When everything fits, the stack is centered: a 1000-pixel control and a
				// 610-pixel stack move every view down by 195.
				if(!VerticalScroll.Visible)
				{
					my = (this.Height - my)/2;

					foreach(PageView view in pageViews)
					{
						Point dp2 = (Point)(pageLocations[view]);
						dp2.Y += my;
						pageLocations[view] = dp2;
						
						view.Location = dp2;
					}
				}

				foreach(PageView view in pageViews)
				{
					if(pageLocations.ContainsKey(view))
					{
						Point location = (Point)(pageLocations[view]);
						location.X  -= HorizontalScroll.Value;
						location.Y  -= VerticalScroll.Value;
						
						view.Location = location;
					}
				}
			}

			// In single-page mode only the current view counts; Reposition sizes the scroll bars
			// and centers it.
			if(pageViews.Count>0 && viewMode == ViewMode.SinglePage)
			{
				PageView view = (PageView)pageViews[currentPageIndex];

				VerticalScroll.Visible = (this.Height<view.Height);
				HorizontalScroll.Visible = (this.Width<view.Width);

				RepositionPages(view);
			}
		}

		/// <summary>
		/// Capture keeps moves and the release flowing here even when the pointer leaves the
		/// control.
		/// </summary>
		private void OnMouseDownAt(Point loc)
		{
			if(selectionMode == SelectionMode.Selecting)
			{
				isSelecting = true;
				selectionRect = new Rectangle(loc.X , loc.Y , 0 , 0);
			}

			if(selectionMode == SelectionMode.Dragging)
			{
				isDragging = true;
				lastDragPoint = loc;

				this.Cursor = PageViewer.ViewerCursors.GrabCursor;
			}

			this.Capture = true;
		}

		/// <summary>
		/// Releasing the button ends a selection by zooming to it; ending a drag brings back the
		/// open-hand cursor.
		/// </summary>
		private void OnMouseUpAt(Point loc)
		{
			if(selectionMode == SelectionMode.Selecting)
			{
				if(isSelecting)
				{
					isSelecting = false;
					ZoomToSelection();
					this.Invalidate(true);		
				}
			}

			if(selectionMode == SelectionMode.Dragging)
			{
				isDragging = false;

				this.Cursor = PageViewer.ViewerCursors.Hand;
			}

			this.Capture = false;
		}

		/// <summary>
		/// The selection grows from its anchor, and its width and height can go negative. Each view
		/// it touches gets the rectangle in its own client coordinates to draw once. While
		/// dragging, the scroll moves against the pointer: moving right by 30 lowers scroll X by
		/// 30, so the content follows the pointer.
		/// </summary>
		private void OnMouseMove(Point dp)
		{
			if(isSelecting)
			{
				this.selectionRect.Width = dp.X - selectionRect.X;
				this.selectionRect.Height = dp.Y - selectionRect.Y;

				foreach(PageView view in pageViews)
				{
					Rectangle bounds = new Rectangle(view.Location , view.Size);

					if(selectionRect.IntersectsWith(bounds))
					{
						Point location = this.PointToScreen(selectionRect.Location);
						location = view.PointToClient(location);
						view.SelectionRect = new Rectangle(location , selectionRect.Size);
						view.Invalidate();
					}
				}

				this.Invalidate();
			}

			if(selectionMode == SelectionMode.Dragging)
			{
				if(isDragging)
				{
					Point position = ScrollPosition;
					position.X -= dp.X - lastDragPoint.X;
					position.Y -= dp.Y - lastDragPoint.Y;
					ScrollPosition = position;

					lastDragPoint = dp;
				}
			}
		}

		/// <summary>
		/// The value comes from the message's WParam through Point(int), so X holds the low 16 bits
		/// and Y the high 16 bits. Both are subtracted from the scroll position, so a positive high
		/// word scrolls up.
		/// </summary>
		private void OnMouseWheel(System.Drawing.Point dp)
		{
			Point position = ScrollPosition;
			position.Y -= dp.Y;
			position.X -= dp.X;
			ScrollPosition = position;

			if(viewMode == ViewMode.Continuous)
			{
				RepositionPages(null);
			}
		}

		/// <summary>
		/// Draws the dotted outline as four lines between the corners, so a rectangle with negative
		/// width or height is drawn correctly too.
		/// </summary>
		private void PaintSelection(object sender,PaintEventArgs e)
		{
			if(isSelecting)
			{
				Pen p = new Pen(Color.Black);
				p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

				Point first = selectionRect.Location;
				Point second = new Point(first.X , first.Y + selectionRect.Height);
				e.Graphics.DrawLine(p , first , second);

				first.X+=selectionRect.Width;
				first.Y+=selectionRect.Height;
				e.Graphics.DrawLine(p , first , second);
				
				second.X+=selectionRect.Width;
				second.Y-=selectionRect.Height;
				e.Graphics.DrawLine(p , first , second);
				
				e.Graphics.DrawLine(p , selectionRect.Location , second);
			}
		}

		private void OnPageChanged(object sender, System.EventArgs e)
		{
		}


		/// <summary>
		/// In continuous mode the views are moved, and the current page becomes the first view
		/// whose bottom is below the top edge. PageChanged is raised only when that index changes.
		/// </summary>
		private void OnScrollValueChanged(object sender, System.EventArgs e)
		{
			if(viewMode == ViewMode.Continuous)
			{
				RepositionPages(null);

 				if(viewMode == ViewMode.Continuous)
				{
					//Need to scroll to find top page
					int dp = 0;
					foreach(PageView view in pageViews)
					{
						if(view.Bottom>0)
						{
							if(dp == currentPageIndex) break;

							currentPageIndex = dp;
							PageChanged(this, EventArgs.Empty);

							break;
						}

						dp++;
					}
				}
			}

			// In single-page mode only the shown view is re-centered against the new scroll
			// values.
			if(viewMode == ViewMode.SinglePage)
				RepositionPages((PageView)pageViews[currentPageIndex]);

		}
		
		/// <summary>
		/// Returns the same list object that was passed to SetPages.
		/// </summary>
		public ArrayList Documents
		{
			get
			{
				return documentPages;
			}
		}

		public FitMode AutoFit
		{
			get{return fitMode;}
			set{fitMode = value;}
		}

		/// <summary>
		/// A change re-renders all thumbnails and raises LayoutChanged.
		/// </summary>
		public Size ThumbnailSize
		{
			get{return thumbnailSize;}
			set
			{
				if(thumbnailSize != value)
				{
					thumbnailSize = value;
					Reset();
					if(LayoutChanged != null)
						LayoutChanged(this , EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Each call builds a new table; with no views the previous table is kept.
		/// </summary>
		private void BuildHandleMap()
		{
			if(pageViews.Count>0)
			{
				pageViewsByHandle = new Hashtable();

				foreach(PageView view in pageViews)
				{
					pageViewsByHandle.Add(view.Handle , view);
				}
			}
		}

		#region MESSAGE FILTER
		/// <summary>
		/// Sees every message of the thread and returns true only for a wheel message it handled,
		/// so all other messages are still delivered. Only messages arriving while the viewer is
		/// visible on the active form, or while no form is active, are handled. The position is
		/// packed into LParam, and Point(int) splits it into its low and high 16 bits.
		/// </summary>
		public bool PreFilterMessage(ref System.Windows.Forms.Message m)
		{
			// Without a window manager Mono often knows no active form (no window has the focus
			// after a dialog closed); then the pointer over the viewer decides alone
			if(Form.ActiveForm != null && this.FindForm() != Form.ActiveForm)
				return false;

			if(!this.Visible)
				return false;

			if(m.Msg == 522)
			{
				//Mouse Wheel...
				Rectangle rec = 
					new Rectangle(this.PointToScreen(new Point(0 , 0)) , this.Size);
				if(rec.Contains(Cursor.Position))
				{
					// The conversion through Int64 with unchecked keeps the low 32 bits without an
					// overflow exception. Returning true consumes the message, so the scroll
					// happens only once.
					this.OnMouseWheel(new System.Drawing.Point(unchecked((int)m.WParam.ToInt64())));
					return true;
				}

			}

			if(m.Msg == 513)
			{
				Rectangle rec = 
					new Rectangle(this.PointToScreen(new Point(0 , 0)) , this.Size);
				if(rec.Contains(Cursor.Position))
				{
					IntPtr lp = m.LParam;
					Point loc = new Point(lp.ToInt32());

					PageView view = null;

					// Coordinates of a message aimed at a page view are in that view's client
					// space and are converted through screen coordinates. A press on a window that
					// is not in the map is left alone.
					if(m.HWnd != this.Handle)
					{
						view = (PageView)pageViewsByHandle[m.HWnd];
						if(view == null)
							return false;

						loc = view.PointToScreen(loc);
						loc = this.PointToClient(loc);
					}

					OnMouseDownAt(loc);
				}
			}

			// Message 0x0202 is handled as the button release. If it comes from a window not in
			// the map, its coordinates are used as they are.
			if(m.Msg == 0x0202)
			{
				Rectangle rec = 
					new Rectangle(this.PointToScreen(new Point(0 , 0)) , this.Size);
				// A drag or selection ends wherever the button is released.
				if(rec.Contains(Cursor.Position) || isDragging || isSelecting)
				{
					IntPtr lp = m.LParam;
					Point loc = new Point(lp.ToInt32());

					if(m.HWnd != this.Handle)
					{
						Control view = (Control)pageViewsByHandle[m.HWnd];

						if(view != null)
						{
							loc = view.PointToScreen(loc);
							loc = this.PointToClient(loc);
						}
					}

					OnMouseUpAt(loc);
				}
			}

			// Moves are handled only while a selection mode is active.
			if(m.Msg == 512 && selectionMode != SelectionMode.None)
			{
				#region MOUSEMOVE
				Rectangle rec = 
					new Rectangle(this.PointToScreen(new Point(0 , 0)) , this.Size);
				if(rec.Contains(Cursor.Position))
				{
					Point loc = new Point(m.LParam.ToInt32());

					if(m.HWnd != this.Handle)
					{
						PageView view = (PageView)pageViewsByHandle[m.HWnd];

						if(view != null)
						{
							loc = view.PointToScreen(loc);
							loc = this.PointToClient(loc);
						}
					}

					OnMouseMove(loc);
				}

				#endregion
			}

			return false;
		}
		#endregion
		#region HIT TEST
		/// <summary>
		/// Normalizes a rectangle drawn in a negative direction. It zooms by control size over
		/// selection size, taking the smaller ratio so the whole selection fits: in an 800×600
		/// control a 200×100 selection gives 4 and 6, so a zoom of 100 becomes 400, and Rotate
		/// clamps anything above 500. The selection's corner is mapped into page units before the
		/// zoom and back to pixels after it, and the view then scrolls there.
		/// </summary>
		protected void ZoomToSelection()
		{
			if(selectionRect.Width == 0 || selectionRect.Height == 0) return;

			if(selectionRect.Width<0)
			{
				selectionRect.X +=  selectionRect.Width;
				selectionRect.Width = -selectionRect.Width;
			}

			if(selectionRect.Height<0)
			{
				selectionRect.Y +=  selectionRect.Height;
				selectionRect.Height = -selectionRect.Height;
			}

			Point mouseCoordinates = selectionRect.Location;
			Point dp = new Point(selectionRect.Width , selectionRect.Height);

			dp.X += mouseCoordinates.X;
			dp.Y += mouseCoordinates.Y;

			//check for zoom
			double dx = (this.Width + 0.0) / (dp.X - mouseCoordinates.X);
			double dy = (this.Height + 0.0) / (dp.Y - mouseCoordinates.Y);

			PageView view = null;

			int index = 0;
			// Takes the first view that touches the selection and is currently shown.
			for(index=0;index<pageViews.Count;index++)
			{
				view = (PageView)pageViews[index];
				
				Rectangle bounds = new Rectangle(view.Location , view.Size);

				if(selectionRect.IntersectsWith(bounds) && this.Controls.Contains(view))
					break;
			}

			if(view == null) return;

			mouseCoordinates = this.PointToScreen(mouseCoordinates);
			mouseCoordinates = view.PointToClient(mouseCoordinates);

			DoublePoint point1 = view.PageTransform.InverseTransform(new DoublePoint(mouseCoordinates.X, mouseCoordinates.Y));

			if(dx<dy)
				Rotate((int)(Rotation*dx));
			else
				Rotate((int)(Rotation*dy));

			//Need to find point in page view

			int offset=0;
			// In continuous mode the heights plus spacing of the views above are added, so the
			// target is in whole-content coordinates.
			if(viewMode == ViewMode.Continuous)
				for(int j=0;j<index;j++)
					offset += ((PageView)pageViews[j]).Height + spacing;

			point1 = view.PageTransform.Transform(point1);
			mouseCoordinates = new Point((int)(point1.X), (int)(point1.Y+offset));
			ScrollPosition = mouseCoordinates;
		}
		#endregion
		#region scrollbarz
		/// <summary>
		/// Clamps to the range Minimum .. Maximum − LargeChange + 1, the largest value the scroll
		/// bar accepts for a thumb of LargeChange. For example, a maximum of 2000 and a LargeChange
		/// of 600 allow at most 1401.
		/// </summary>
		public Point ScrollPosition
		{
			get
			{
				return new Point(HorizontalScroll.Value , VerticalScroll.Value);
			}
			set
			{
				if(HorizontalScroll.Minimum > value.X)
					value.X = HorizontalScroll.Minimum;
				if((HorizontalScroll.Maximum - HorizontalScroll.LargeChange) < value.X)
					value.X = HorizontalScroll.Maximum - HorizontalScroll.LargeChange + 1;

				if(VerticalScroll.Minimum > value.Y)
					value.Y = VerticalScroll.Minimum;
				if((VerticalScroll.Maximum - VerticalScroll.LargeChange) < value.Y)
					value.Y = VerticalScroll.Maximum - VerticalScroll.LargeChange + 1;

				HorizontalScroll.Value = value.X;
				VerticalScroll.Value = value.Y;
			}
		}

		protected Size ScrollMinimum
		{
			get{return new Size(HorizontalScroll.Minimum , VerticalScroll.Minimum);}
			set
			{
				HorizontalScroll.Minimum = value.Width;
				VerticalScroll.Minimum = value.Height;
			}
		}
		#endregion 
		#region controls
		/// <summary>
		/// With null, moves every laid-out view to its stored location minus the scroll position. A
		/// location is set only when it differs, so LocationChanged handlers run only on real
		/// moves. With a view, that view re-centers itself.
		/// </summary>
		private void RepositionPages(PageView pageView)
		{
			if(pageView == null)
			{
				foreach(PageView view in pageViews)
				{
					if(pageLocations.ContainsKey(view))
					{
 						Point location = (Point)pageLocations[view];
					
						location.X = location.X - ScrollPosition.X;
						location.Y = location.Y - ScrollPosition.Y;

						if(view.Location != location)
							view.Location = location;
					}
				}
			}
			else
				pageView.Reposition();

		}

		/// <summary>
		/// Compares the view's location with its stored location offset by the scroll position; a
		/// view with no stored location counts as in place.
		/// </summary>
		private bool IsPageAtLocation(PageView pageView)
		{
			if(pageLocations.ContainsKey(pageView))
			{
 				Point location = (Point)pageLocations[pageView];
					
				location.X = location.X + ScrollPosition.X;
				location.Y = location.Y + ScrollPosition.Y;

				return pageView.Location == location;
			}
			return true;
		}
		/// <summary>
		/// Called by a PageView as it moves into the visible band in continuous mode.
		/// </summary>
		internal void AddPageView( PageViewer.PageView pageView )
		{
			this.Controls.Add(pageView);
		}
		/// <summary>
		/// Called by a PageView as it moves out of the visible band in continuous mode.
		/// </summary>
		internal void RemovePageView( PageViewer.PageView pageView )
		{
			this.Controls.Remove(pageView);
		}
		#endregion
		#region public void PrintPage
		/// <summary>
		/// Scales the page uniformly to fit the paper (PaperSize is in hundredths of an inch),
		/// using the smaller of the two coefficients, and centers it along the other axis. For
		/// example, a 600×800 page on 850×1100 paper gives 1.417 and 1.375, so the scale is 1.375,
		/// the width 825 and the left offset 12.5. An out-of-range index draws nothing.
		/// </summary>
		public void PrintPage(int pageIndex , System.Drawing.Printing.PrintPageEventArgs e)
		{
			bool isGrayMaybe = e.PageBounds.Width > e.Graphics.VisibleClipBounds.Width;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			if(pageIndex>=0 && pageIndex<documentPages.Count)
			{
				//Draw it
				#region calculate matrix
				AffineTransform transform = new AffineTransform();

				SurfacePage page = (SurfacePage) documentPages[pageIndex];
				
				Size paperSize = new Size(e.PageSettings.PaperSize.Width , e.PageSettings.PaperSize.Height);

				double coefX = (paperSize.Width - (isGrayMaybe?80/2.0:0))/page.Bounds.Width;
				double coefY = (paperSize.Height - (isGrayMaybe?80/2.0:0))/page.Bounds.Height;

				if(coefX < coefY)
				{
					transform.Multiply(AffineTransform.CreateScale(coefX , coefX), AffineTransform.TransformOrder.Append);
		
					double imgH = coefX*page.Bounds.Height;
					if(isGrayMaybe)
						transform.Multiply(AffineTransform.CreateTranslation(0 , (paperSize.Height - imgH)/2.0 - 13), AffineTransform.TransformOrder.Append);
					else
						transform.Multiply(AffineTransform.CreateTranslation(0 , (paperSize.Height - imgH)/2.0 ), AffineTransform.TransformOrder.Append);
				}
				else
				{
					transform.Multiply(AffineTransform.CreateScale(coefY , coefY), AffineTransform.TransformOrder.Append);
		
					double imgW = coefY*page.Bounds.Width;
					if(isGrayMaybe)
						transform.Multiply(AffineTransform.CreateTranslation((paperSize.Width - imgW)/2.0 , -13), AffineTransform.TransformOrder.Append);
					else
						transform.Multiply(AffineTransform.CreateTranslation((paperSize.Width - imgW)/2.0 , 0), AffineTransform.TransformOrder.Append);
				}

				// Maps page bounds onto a rectangle whose vertical axis is reversed, combined
				// after the scale and centering above.
				transform.Multiply(AffineTransform.BetweenRects(page.Bounds , new BoundingBox(0,page.Bounds.Height,page.Bounds.Width , 0)));
				#endregion
				// A page drawn in points takes the hundredths of an inch as points
				if(e.Graphics.PageUnit == GraphicsUnit.Point)
					transform.Multiply(AffineTransform.CreateScale(0.72 , 0.72), AffineTransform.TransformOrder.Append);
				RenderOptions options = new RenderOptions();
				options.Antialias = true;

				page.Draw(e.Graphics , transform , options);
			}
		}
		#endregion
		#region cursors
		/// <summary>
		/// Loaded once, in the static constructor, from manifest resources of
		/// Assembly.GetCallingAssembly().
		/// </summary>
		internal class ViewerCursors
		{
			static internal Cursor Hand;
			static internal Cursor GrabCursor;

			static ViewerCursors()
			{
				Assembly assembly = Assembly.GetCallingAssembly();
				Hand = new Cursor(assembly.GetManifestResourceStream("Dalronia.PDFP.OutputDevices.Hand.cur"));
				GrabCursor = new Cursor(assembly.GetManifestResourceStream("Dalronia.PDFP.OutputDevices.Hand_g.cur"));
			}
		}
		#endregion
		#region member class PageView : PictureBox
		/// <summary>
		/// One page shown as a picture box. PageTransform carries zoom and rotation from flipped
		/// page units to pixels. The page's object views receive mouse input in page units.
		/// </summary>
		internal class PageView : PictureBox
		{
			private INavigationController controller;
			private SurfacePage page;
			private RenderFlags rotation;

			private RotationState rotationState = new RotationState(RenderFlags.Normal);
			private ArrayList objectViews;
			
			private double zoomFactor=1;
			internal Rectangle SelectionRect;
			
			/// <summary>
			/// Rebuilt by ApplyRotation from zoomFactor and the rotation; SearchText,
			/// ZoomToSelection and the mouse handlers use it to convert between page units and
			/// pixels.
			/// </summary>
			internal AffineTransform PageTransform = new AffineTransform();

			public PageView(INavigationController controller)
			{
				this.controller = controller;
				// Placeholder size until SetPage and SetZoom size the view from the page.
				this.Size = new Size(300 , 200);
				this.SizeChanged +=new EventHandler(this.HandleSizeChanged);
				this.Paint +=new PaintEventHandler(this.HandlePaint);

				this.MouseMove +=new MouseEventHandler(this.HandleMouseMove);
				this.MouseDown +=new MouseEventHandler(this.HandleMouseDown);
				this.MouseUp +=new MouseEventHandler(this.HandleMouseUp);
				this.LocationChanged +=new EventHandler(this.HandleLocationChanged);
			}
			#region  Reposition  &  ResetState
			
			/// <summary>
			/// Used in single-page mode. The scroll ranges are set to the view's size plus the
			/// other scroll bar when it is visible, and the view is centered when smaller than the
			/// viewer. For example, a 600×900 view in an 800×600 viewer gets x 100 and y 0 minus
			/// the vertical scroll value.
			/// </summary>
			public void Reposition()
			{
				if(this.Parent is PageViewer)
				{
					PageViewer parent = (PageViewer)(Parent);

					Size size = this.Size;
					size.Height += (parent.HorizontalScroll.Visible?parent.HorizontalScroll.Height:0);
					size.Width += (parent.VerticalScroll.Visible?parent.VerticalScroll.Width:0);

					parent.HorizontalScroll.Maximum = size.Width;
					parent.HorizontalScroll.LargeChange = parent.Width;
					parent.VerticalScroll.Maximum = size.Height;
					parent.VerticalScroll.LargeChange = parent.Height;
			
					parent.HorizontalScroll.Visible = parent.Width < size.Width;
					parent.VerticalScroll.Visible = parent.Height < size.Height;
			
					// A value beyond the last reachable position snaps to the end, or to 0 when
					// the bar is hidden.
					if((size.Width - parent.Width) < (parent.HorizontalScroll.Value + 1))
						parent.HorizontalScroll.Value = parent.HorizontalScroll.Visible? size.Width - parent.Width: 0;
					if((size.Height - parent.Height) < (parent.VerticalScroll.Value + 1))
						parent.VerticalScroll.Value = parent.VerticalScroll.Visible? size.Height - parent.Height: 0;
					
					//need to find conrol's location

					int x =(parent.Width - Width)/2;
					if(x<0) x=0;

					x -= parent.HorizontalScroll.Visible?parent.HorizontalScroll.Value:0;

					int y =(parent.Height - Height)/2;
					if(y<0) y=0;

					y -= parent.VerticalScroll.Visible?parent.VerticalScroll.Value:0;

					Location = new  Point(x , y);
				}
			}
			
			public void ResetState()
			{
			}

			/// <summary>
			/// Mono suspends the parent's layout while it moves a control and resumes the layout of
			/// the parent the control has afterwards: a view that HandleLocationChanged took out
			/// would leave the viewer's layout suspended (the docked scroll bars never laid out).
			/// </summary>
			protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
			{
				Control parent = Parent;
				base.SetBoundsCore(x, y, width, height, specified);
				if(parent != null && Parent == null)
					parent.ResumeLayout();
			}

			/// <summary>
			/// Resets the rotation and sizes the view from the current ScaleX, so an earlier zoom
			/// carries over. The flip holds a negated vertical axis and the page's left and top
			/// offsets; every object view is built with it. Objects for which Create returns null
			/// get no view.
			/// </summary>
			public void SetPage(SurfacePage page , IRenderContext renderContext)
			{
				AffineTransform flip = new AffineTransform(1, 0, 0, -1, - page.Bounds.Left, page.Bounds.Top);

				this.page = page;

				rotation = RenderFlags.Normal;
				rotationState.Rotation = rotation;

				this.Size = new Size((int)(page.Bounds.Width * PageTransform.ScaleX),
					(int)(page.Bounds.Height * PageTransform.ScaleX));

				PageObjectView objectView;
				objectViews = new ArrayList();
				foreach(PageObject pageObject in page.CollectPageObjects())
				{
					objectView = PageObjectView.Create(pageObject , renderContext , flip);

					if(objectView !=null)
						objectViews.Add(objectView);
				}
			}

			/// <summary>
			/// Clears the selection mark and returns early when the truncated current percent
			/// already equals the request. Otherwise it scales the transform by new/old (1.0 to 1.5
			/// multiplies by 1.5). ApplyRotation then rebuilds the transform and size from
			/// zoomFactor and the rotation state.
			/// </summary>
			public void SetZoom(int zoom)
			{
				//You have to remove all marks

				SelectionRect = Rectangle.Empty;
				int C = (int)(this.zoomFactor*100.0);

				if(C == zoom) return;

				double oKoeff = this.zoomFactor;
				this.zoomFactor = (zoom+0.0)/100;

				double koef = this.zoomFactor/oKoeff;
				PageTransform.Multiply(AffineTransform.CreateScale(koef , koef) , AffineTransform.TransformOrder.Append);

				//need to change my size
				DoublePoint wh = PageTransform.Transform(new DoublePoint(page.Bounds.Width , page.Bounds.Height));

				if(page!=null)
				{
					this.Size = new Size((int)wh.X , (int)wh.Y);

					ApplyRotation(RenderFlags.Normal);
				}

				//repaint
				this.Invalidate();
			}

			/// <summary>
			/// The size comes from the transformed page extents, rounded. With rect, one pixel is
			/// added each way and a black frame is drawn with a gray edge along the bottom and
			/// right. With paper, the background is filled white first. The caller owns the
			/// returned bitmap.
			/// </summary>
			public Bitmap RenderBitmap(bool paper , bool rect)
			{
				if(page == null) return null;

				DoublePoint wh = PageTransform.Transform(new DoublePoint(page.Bounds.Width , page.Bounds.Height));

				Size s = new Size((int)System.Math.Round(wh.X , 0) , 
					(int)System.Math.Round(wh.Y , 0));

				if(rect)
				{
					s.Width++;
					s.Height++;
				}


				Bitmap bmp = new Bitmap(s.Width , s.Height);
				Graphics gr = Graphics.FromImage(bmp);
				
				gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

				if(paper)
				{
					Rectangle rec = new Rectangle(0 , 0 , bmp.Width , bmp.Height);
					SolidBrush br = new SolidBrush(Color.White);
					gr.FillRectangle(br , rec);
				}

				gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

				if(rect)
				{
					RectangleF rec = new RectangleF(0,0 ,  bmp.Width-2 , bmp.Height-2);
					Pen p = new Pen(Color.Black);
					gr.DrawRectangle(p , rec.X , rec.Y , rec.Width , rec.Height);
					Pen p2 = new Pen(Color.Gray);
					gr.DrawLine(p2 , rec.X , rec.Height+1 , rec.Width+1 , rec.Height+1);
					gr.DrawLine(p2 , rec.Width+1 , rec.Height+1 , rec.Width+1 , rec.Y);
				}

				RenderOptions options = new RenderOptions();
				options.Antialias = true;

				AffineTransform transform = PageTransform.Clone();
				transform.Multiply(AffineTransform.BetweenRects(page.Bounds , new BoundingBox(0,page.Bounds.Height,page.Bounds.Width , 0)));

				page.Draw(gr , transform , options);

				return bmp;
			}


			/// <summary>
			/// Each case builds a matrix whose translation keeps the turned page in positive pixel
			/// space and swaps width and height for quarter turns. For example, Rotate90 on a
			/// 600×800 page at zoom 0.5 gives a 400×300 view. A combination with no case keeps the
			/// old transform and size.
			/// </summary>
			public void ApplyRotation(RenderFlags flags)
			{
				rotation = rotationState.Apply(flags);
				
				DoublePoint p = new DoublePoint(page.Bounds.Width , page.Bounds.Height);
				switch(rotation)
				{
				case RenderFlags.Normal:
					PageTransform = AffineTransform.CreateScale(zoomFactor , zoomFactor);
					this.Size = new Size((int)(p.X*zoomFactor), (int)(p.Y*zoomFactor));
					break;
				case RenderFlags.Rotate90:
					PageTransform = new AffineTransform(0 , -zoomFactor , zoomFactor , 0 , p.Y*zoomFactor, 0);
					this.Size = new Size((int)(p.Y*zoomFactor), (int)(p.X*zoomFactor));
					break;
				case RenderFlags.Rotate180:
					PageTransform = new AffineTransform(-zoomFactor , 0 , 0 , -zoomFactor , p.X*zoomFactor, p.Y*zoomFactor);
					this.Size = new Size((int)(p.X*zoomFactor), (int)(p.Y*zoomFactor));
					break;
				case RenderFlags.Rotate270:
					PageTransform = new AffineTransform(0 , zoomFactor , -zoomFactor , 0 , 0 , p.X*zoomFactor);
					this.Size = new Size((int)(p.Y*zoomFactor), (int)(p.X*zoomFactor));
					break;
				case RenderFlags.Flip:
					PageTransform = new AffineTransform(-zoomFactor , 0 , 0 , zoomFactor , p.X*zoomFactor, 0);
					this.Size = new Size((int)(p.X*zoomFactor), (int)(p.Y*zoomFactor));
					break;
				case RenderFlags.Flip | RenderFlags.Rotate90:
					PageTransform = new AffineTransform(0 , zoomFactor , zoomFactor , 0 , 0 , 0);
					this.Size = new Size((int)(p.Y*zoomFactor), (int)(p.X*zoomFactor));
					break;
				case RenderFlags.Flip | RenderFlags.Rotate180:
					PageTransform = new AffineTransform(zoomFactor , 0 , 0 , -zoomFactor , 0 , p.Y*zoomFactor);
					this.Size = new Size((int)(p.X*zoomFactor), (int)(p.Y*zoomFactor));
					break;
				case RenderFlags.Flip | RenderFlags.Rotate270:
					PageTransform = new AffineTransform(0 , -zoomFactor , -zoomFactor , 0 , p.Y*zoomFactor, p.X*zoomFactor);
					this.Size = new Size((int)(p.Y*zoomFactor), (int)(p.X*zoomFactor));
					break;
				}

				this.Invalidate();
			}

			public RenderFlags Rotation
			{
				get {return rotation;}
			}
			#endregion

			#region event handlers
			/// <summary>
			/// Only single-page mode re-centers on a resize; in continuous mode the viewer's layout
			/// places the views.
			/// </summary>
			private void HandleSizeChanged(object sender , System.EventArgs e)
			{
				if(controller.ViewMode == ViewMode.SinglePage)
					this.Reposition();
			}

			/// <summary>
			/// Draws the page, then resets the Graphics transform so the selection mark is drawn in
			/// plain pixels. The mark is cleared after drawing, so it shows for that one paint
			/// only.
			/// </summary>
			private void HandlePaint(object sender , System.Windows.Forms.PaintEventArgs e)
			{
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
		
				RenderOptions options = new RenderOptions();
				options.Antialias = true;
			
				AffineTransform transform = PageTransform.Clone();
				transform.Multiply(AffineTransform.BetweenRects(page.Bounds , new BoundingBox(0,page.Bounds.Height,page.Bounds.Width , 0)));

				page.Draw(e.Graphics , transform , options);

				e.Graphics.Transform = new System.Drawing.Drawing2D.Matrix();
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;

				if(SelectionRect != Rectangle.Empty)
				{
					Pen p = new Pen(Color.Black);
					p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

					Point first = SelectionRect.Location;
					Point second = new Point(first.X , first.Y + SelectionRect.Height);
					e.Graphics.DrawLine(p , first , second);

					first.X+=SelectionRect.Width;
					first.Y+=SelectionRect.Height;
					e.Graphics.DrawLine(p , first , second);
				
					second.X+=SelectionRect.Width;
					second.Y-=SelectionRect.Height;
					e.Graphics.DrawLine(p , first , second);
				
					e.Graphics.DrawLine(p , SelectionRect.Location , second);
					SelectionRect = Rectangle.Empty;
				}
			}
		
			#region mouse handlers
			/// <summary>
			/// Pixel positions are mapped back into page units by inverting PageTransform, then
			/// passed to every object view.
			/// </summary>
			private void HandleMouseMove(object sender , System.Windows.Forms.MouseEventArgs e)
			{
				if(objectViews==null)return;
				if(objectViews.Count==0)return ;

				
				DoublePoint dp = new DoublePoint(e.X , e.Y);
				dp = PageTransform.InverseTransform(dp);

				foreach(IMouseHandler handler in objectViews)
					handler.MouseMove(dp);
			}

			/// <summary>
			/// Only the left button is passed on, converted to page units like a move.
			/// </summary>
			private void HandleMouseDown(object sender , System.Windows.Forms.MouseEventArgs e)
			{
				if(objectViews==null)return;
				if(objectViews.Count==0)return ;
				if(e.Button != MouseButtons.Left)return ;

				DoublePoint dp = new DoublePoint(e.X , e.Y);
				dp = PageTransform.InverseTransform(dp);

				foreach(IMouseHandler handler in objectViews)
					handler.MouseDown(dp);
			}

			private void HandleMouseUp(object sender , System.Windows.Forms.MouseEventArgs e)
			{
				if(objectViews==null)return;
				if(objectViews.Count==0)return ;
				if(e.Button != MouseButtons.Left)return ;

				DoublePoint dp = new DoublePoint(e.X , e.Y);
				dp = PageTransform.InverseTransform(dp);

				foreach(IMouseHandler handler in objectViews)
					handler.MouseUp(dp);
			}

			/// <summary>
			/// In continuous mode, a view more than one spacing-plus-height beyond either edge
			/// leaves Controls, and any other view joins it. For example, in a 600-pixel viewer
			/// with 500-pixel views and spacing 10, a view is removed when Top &gt; 1110 or Bottom
			/// &lt; −510. Any controller other than a PageViewer throws.
			/// </summary>
			private void HandleLocationChanged(object sender , System.EventArgs e)
			{
				if(controller == null) return;

				if(controller.ViewMode == ViewMode.SinglePage) return;

				if(controller is PageViewer)
				{
					PageViewer parent = (PageViewer) controller;

					if(this.Top > (parent.Height + (parent.Spacing+this.Height)) ||
						this.Bottom < (-(parent.Spacing+this.Height)))
						parent.RemovePageView(this);
					else
						parent.AddPageView(this);
				}
				else
					throw new Exception("TODO : add code here...");
			}
			#endregion

			/// <summary>
			/// Zoom in percent, truncated: a factor of 0.155 gives 15.
			/// </summary>
			private int ZoomPercent
			{
				get{return (int)(100*zoomFactor);}
			}
			#endregion
		}
		#endregion
	}
}
