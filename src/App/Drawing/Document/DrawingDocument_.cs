/*
 * Two classes share a document's state: one holds the whole document and one holds a single page
 * or form inside it. The document model places external sources through the loader of its drawing
 * context and keeps the results in a collection that gives each one a unique name. It also keeps
 * pending views that a save finishes, and it disposes everything it owns in a fixed order. The
 * page object keeps drawing contexts in a sorted list by key and a stack of view states. When a
 * form is placed on a page, it records each placement together with a snapshot of that stack.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.IO;
using Reader.Drawing;
using Reader.Drawing.Colors;
using App.Drawing.Document.Layout;
namespace App.Drawing.Document
{
	internal class DocumentModel : IDisposable
		{
			/// <summary>
			/// Read-only view over the paths list; every access through it throws once the model is
			/// disposed.
			/// </summary>
			protected DocumentModel.ElementCollection elementList;
			protected DocumentModel.PlacedDocumentCollection placedDocuments;
			protected RenderContext options;
			protected XpsDrawingContext resourceSet;
			
			protected IDocumentItem rootPlacement;
			protected App.Drawing.Document.Layout.EntryTree assetRegistry;
			
			protected bool disposed = false;
			/// <summary>
			/// Pages passed to Place; Dispose disposes each one last, after the loader handles.
			/// </summary>
			protected ArrayList ownedItems = new ArrayList();
			/// <summary>
			/// Handed to the loader on every Place so it can register handlers, and Dispose
			/// disposes these handlers.
			/// </summary>
			protected ArrayList sourceHandles = new ArrayList();
			/// <summary>
			/// Default 4; the Precision setter only accepts values from 2 to 8.
			/// </summary>
			protected int precision = 4;
			protected ArrayList paths = new ArrayList();
			protected ArrayList pages = new ArrayList();
			
			public DocumentModel(XpsDrawingContext resources, RenderContext renderOptions)
			{
				elementList = new DocumentModel.ElementCollection(this);
				resourceSet = resources;
				options = renderOptions;
				placedDocuments = new DocumentModel.PlacedDocumentCollection(this);
				assetRegistry = new App.Drawing.Document.Layout.EntryTree();
				rootPlacement = new DefaultPlacement(this);
			}
			public IDocumentItem Place(App.Core.XmlSource source, App.Drawing.Document.Loaders.PageBase page)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				// The page is recorded before the loader runs, so it is still disposed with the
				// model even if Open returns null or throws.
				ownedItems.Add(page);
				IDocumentItem result = resourceSet.Loader.Open(source, this, page, sourceHandles);
				// A null result from the loader is returned as is and not recorded; a non-null
				// result is checked and named by PlacedDocumentCollection.Add.
				if (result != null)
					placedDocuments.Add(result);
				return result;
			}
			public IDocumentItem Place(App.Core.XmlSource source, App.Drawing.Document.Loaders.PageBase page, string entryName)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				ownedItems.Add(page);
				IDocumentItem result = resourceSet.Loader.Open(source, this, page, sourceHandles, entryName);
				if (result != null)
					placedDocuments.Add(result);
				return result;
			}
			public IDocumentItem Load(App.Core.XmlSource source, App.Drawing.Document.Loaders.PageBase page) { return Place(source, page); }
			public IDocumentItem Load(App.Core.XmlSource source, App.Drawing.Document.Loaders.PageBase page, string entryName) { return Place(source, page, entryName); }
			public IDocumentItem Process(App.Core.XmlSource source, App.Drawing.Document.Loaders.PageBase page, string entryName) { return Place(source, page, entryName); }
			public IDocumentItem RootPlacement
			{
				get {return rootPlacement;}
			}
			public virtual void Save(Stream stream, string fileName, App.Core.DocumentInfo info, bool allFonts)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				// Every owned page gets page counting enabled before the pending views run their
				// last Apply.
				foreach (App.Drawing.Document.Loaders.PageBase el in ownedItems)
					el.EnablePageCount();
				// The true argument marks this as the final pass; views whose Apply still returns
				// false stay in the layers list.
				RemoveCompleted(true);
			}
			public void WriteDocument(Stream stream, string fileName, App.Core.DocumentInfo info, bool allFonts) { Save(stream, fileName, info, allFonts); }
			public virtual void Save(string fileName)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				// FileMode.Create truncates an existing file, and the using block closes the
				// stream after the stream overload returns.
				using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
					Save(fs, fileName, null, false);
			}
			public virtual void Save(string fileName, App.Core.DocumentInfo info, bool allFonts)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				// With a null fileName no stream is opened and null is passed on; a using
				// statement accepts a null resource.
				using (FileStream fs = (fileName == null) ? null : (new FileStream(fileName, FileMode.Create, FileAccess.Write)))
					Save(fs, fileName, info, allFonts);
			}
			public virtual DocumentObject CreatePage(App.Core.BoundingBox bounds)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				// The base model creates no page; a derived model can override this to build one.
				return null;
			}
			public RenderContext Options
			{
				get {return options;}
			}
			public DocumentModel.ElementCollection Elements
			{
				get {return elementList;}
			}
			public DocumentModel.ElementCollection Children { get {return elementList;} }
			public virtual bool IsSupported(App.Drawing.Charting.IFontFace font)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				return false;
			}
			public DocumentModel.PlacedDocumentCollection PlacedDocuments
			{
				get {return placedDocuments;}
			}
			public virtual LayeredPage AddPath(App.Core.BoundingBox bounds)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				return null;
			}
			/// <summary>
			/// The drawing mode the content being drawn asks for (8 while an SVG drawing is painted,
			/// 0 otherwise); who paints sets it and puts the old value back.
			/// </summary>
			public int RenderMode
			{
				get {return renderMode;}
				set {renderMode = value;}
			}
			protected int renderMode;
			public int Precision
			{
				get {return precision;}
				// The range is 2 to 8 inclusive: setting 1 or 9 throws, while 2 or 8 is stored.
				set {if (value <= 1 || value > 8) throw new System.Exception("Invalid precision specified."); precision = value;}
			}
			public XpsDrawingContext Resources
			{
				get {return resourceSet;}
			}
			public App.Core.ConfigNode MeasureUnit
			{
				get {return resourceSet.Resources;}
			}
			public App.Core.ConfigNode Config { get {return MeasureUnit;} }
			public virtual App.Core.Recorder Defaults
			{
				get {return resourceSet.Model;}
			}
			public App.Core.Recorder Recorder { get {return Defaults;} }
			public App.Core.Recorder Owner { get {return Defaults;} }
			public EntryTree Assets {get {return assetRegistry;}}
			/// <summary>
			/// Views waiting for Apply; AddRange appends to it and RemoveCompleted replaces it.
			/// </summary>
			protected ArrayList layers = new ArrayList();
			public void AddRange(ICollection views)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				foreach (IDocumentView el in views)
					layers.Add(el);
			}
			public void RemoveCompleted(bool finish)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				// The survivors are gathered into a new list instead of being removed in place,
				// because changing an ArrayList while a foreach runs over it throws.
				ArrayList buf = new ArrayList();
				foreach (IDocumentView el in layers)
					if (!el.Apply(finish))
						buf.Add(el);
				layers = buf;
			}
			public virtual ColorReference CreateDefaultStyle(bool defaultStyle)
			{
				if (disposed)
					throw new System.ObjectDisposedException("ArtDoc");
				// Starting state is black stroke and fill, width 1, identity transforms, miter
				// joins with limit 10 and text scale 1.
				ColorReference r = new ColorReference();
				r.StrokeColor = new RgbColor(0, 0, 0);
				r.FillColor = new RgbColor(0, 0, 0);
				r.LineWidth = 1;
				r.Transform = new Reader.Drawing.AffineTransform();
				r.LineCap = LineCap.NoAnchor;
				r.LineJoin = LineJoin.Miter;
				// A one-element array, so the dash pattern holds a single 0.
				r.DashPattern = new double[1];
				r.MiterLimit = 10;
				r.Text.Scale = 1;
				r.Text.Mode = PageOptions2.Selectable;
				r.Text.Matrix = new Reader.Drawing.AffineTransform();
				return r;
			}
			public void Close()
			{
				Dispose();
			}
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			
			/**
			 * Dispose.
			 * @param disposing true if call is from Dispose() and false if call is from finalizer.
			 */
			protected virtual void Dispose(bool disposing)
			{
				// The flag is set before any cleanup, so a second Dispose or Close returns at
				// once.
				if (!this.disposed) 
				{
					this.disposed = true; // disposed or finalized
					// Owned objects are released only on the explicit path: first the drawing
					// context's layers, then paths, pages, the context itself, placed documents,
					// loader handles and owned pages.
					if (disposing) {
						foreach (App.Drawing.FontSettings.FilterArgs np in this.resourceSet.Layers.Values)
							np.Dispose();
						this.resourceSet.Layers.Clear();
	
						foreach (LayeredPage page in this.paths)
							((IDisposable)page).Dispose();
						this.paths.Clear();
						
						foreach (DocumentObject page2 in this.pages)
							((IDisposable)page2).Dispose();
						this.pages.Clear();
						
						this.resourceSet.Dispose();
						
						foreach (IDocumentItem ph in this.placedDocuments)
						{
							if (ph is System.IDisposable)
								(ph as System.IDisposable).Dispose();
						}		
						// Clear does no disposed check, which lets it run here after the flag is
						// already set.
						this.placedDocuments.Clear();
						
						foreach (App.Drawing.Document.Loaders.IDocumentHandler page_element in sourceHandles)
						{
							if (page_element is System.IDisposable)
								(page_element as System.IDisposable).Dispose();
						}			
						sourceHandles.Clear();
						
						foreach (App.Drawing.Document.Loaders.PageBase cont in this.ownedItems)
						{
							if (cont is System.IDisposable)
								(cont as System.IDisposable).Dispose();
						}
					}
				}
			}
	
			public class ElementCollection : System.Collections.IEnumerable
			{
				private readonly DocumentModel owner;
				public ElementCollection(DocumentModel document)
				{
					owner = document;
				}
				public LayeredPage this[int index]
				{
					get {
						if (owner.disposed)
							throw new System.ObjectDisposedException("ArtDoc");
						// The ArrayList indexer throws for an index out of range; an entry that is
						// not a LayeredPage comes back as null.
						return owner.paths[index] as LayeredPage;
					}
				}
				public LayeredPage Add(App.Core.BoundingBox bounds)
				{
					if (owner.disposed)
						throw new System.ObjectDisposedException("ArtDoc");
					// Forwards to the owner's AddPath, so the result and whether a path is stored
					// depend on the model's override.
					return owner.AddPath(bounds);
				}
				public LayeredPage Add(double x1, double y1, double x2, double y2)
				{
					if (owner.disposed)
						throw new System.ObjectDisposedException("ArtDoc");
					return owner.AddPath(new App.Core.BoundingBox(x1, y1, x2, y2));
				}
				public int Count
				{
					get {
						if (owner.disposed)
							throw new System.ObjectDisposedException("ArtDoc");
						return owner.paths.Count;
					}
				}
				public System.Collections.IEnumerator GetEnumerator()
				{
					if (owner.disposed)
						throw new System.ObjectDisposedException("ArtDoc");
					return owner.paths.GetEnumerator();
				}
			}
			
			/// <summary>
			/// Holds the placed documents of one model; the explicit ICollection members skip the
			/// disposed check.
			/// </summary>
			public class PlacedDocumentCollection : System.Collections.ICollection
			{
				private readonly DocumentModel owner;
				private readonly System.Collections.ArrayList items = new System.Collections.ArrayList();
				internal PlacedDocumentCollection(DocumentModel owner)
				{
					this.owner = owner;
				}
				internal void Clear() { items.Clear(); }
				public int Count
				{
					get {
						if (owner.disposed)
							throw new System.ObjectDisposedException("ArtDoc");
						return items.Count;
					}
				}
				public IDocumentItem this[int index]
				{
					get {
						if (owner.disposed)
							throw new System.ObjectDisposedException("ArtDoc");
						return items[index] as IDocumentItem;
					}
				}
				public void Add(IDocumentItem placedDoc)
				{
					// Null is rejected, an item whose Document is another model is rejected, and
					// an item already in the list is ignored without being renamed.
					if (placedDoc == null)
						throw new System.ArgumentNullException("placedDoc");
					if (!object.ReferenceEquals(placedDoc.Document, owner))
						throw new System.ArgumentException("Trying to add placed document from different art document.", "placedDoc");
					if (items.IndexOf(placedDoc) < 0)
					{
						AssignUniqueName(placedDoc);
						items.Add(placedDoc);
					}
				}
				/// <summary>
				/// Fixes the name before the item is added, so items.Count is the index the new
				/// item will take.
				/// </summary>
				private void AssignUniqueName(IDocumentItem placedDoc)
				{
					
					int index = items.Count;
	
					string name = placedDoc.Name;
					if (name == null || name.Length == 0)
					{
						// An empty or null name becomes "doc" plus the count; for example, with
						// two items present it becomes "doc2".
						name = "doc" + index;
					}
					
					bool flag1 = true;
					while (flag1) 
					{
						flag1 = false;
						// After each clash the scan restarts from the first item. For example,
						// with items named "doc2" and "A", adding a second "A" tries "doc3". Any
						// taken name, including the caller's own, is replaced by a doc name.
						foreach (IDocumentItem doc in items)
						{
							if (string.Equals(doc.Name, name))
							{
								// The counter only grows and the list is finite, so the loop ends
								// once a name matches no item.
								index++;
								name = "doc" + index;
								flag1 = true;
								break;
							}
						}
					}
					
					placedDoc.Name = name;
					
					
				}
				System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
				{
					return items.GetEnumerator();
				}
				void System.Collections.ICollection.CopyTo(System.Array array, int index)
				{
					items.CopyTo(array, index);
				}
				bool System.Collections.ICollection.IsSynchronized
				{
					get {return items.IsSynchronized;}
				}
				object System.Collections.ICollection.SyncRoot
				{
					get {return items.SyncRoot;}
				}
			}
	
		}
	internal class DocumentObject : IDisposable
		{
			protected IDocumentView rootState;
			/// <summary>
			/// The page's recorded placements. The constructor adds two initial entries, and
			/// AddPosition appends one per placement.
			/// </summary>
			protected ArrayList states;
			public IList Layers 
			{
				get {return layers.GetValueList();}
	
			}
			protected DocumentModel document;
			/// <summary>
			/// Styles keyed by PageOptions. The SortedList orders them with the default comparer,
			/// so Layers returns them in key order.
			/// </summary>
			protected System.Collections.SortedList layers;
			protected DrawingContext activeStyle;
			protected App.Core.BoundingBox bounds;
			protected bool disposed = false;
			/// <summary>
			/// View states in nesting order. Each recorded placement stores a clone of this stack,
			/// not the live stack.
			/// </summary>
			protected internal Stack stateStack = new Stack();
			public void PushState(IDocumentView view)
			{
				stateStack.Push(view);
			}
			public void PopState(IDocumentView view)
			{
				// Pops only when the given view is on top, so a mismatched pop leaves the stack
				// unchanged; Stack.Peek throws if the stack is empty.
				if (stateStack.Peek() == view)
					stateStack.Pop();
			}
			public IDocumentView RootState
			{
				get {return rootState;}
			}
			protected DocumentObject(DocumentModel owner, App.Core.BoundingBox pageBounds)
			{
				document = owner;
				bounds = pageBounds;
				layers = new SortedList();
				states = new ArrayList();
				
				// The page root view is created here and pushed below only long enough to be
				// captured.
				rootState = new DefaultPlacement.PageRoot(this);
				
				// The first state is a plain entry for this page, with no transform or stack.
				DrawnPath clipItem = new DrawnPath(this);
				states.Add(clipItem);
				// The push must come before the clone so the second entry's snapshot contains the
				// root view; after the pop the live stack is empty again.
				PushState(rootState);
				clipItem = new DrawnPath(this, new Reader.Drawing.AffineTransform(), new PageOptions(-1), stateStack.Clone() as Stack);
				states.Add(clipItem);
				PopState(rootState);
			}
			public DocumentModel Document
			{
				get {return document;}
			}
			public DrawingContext ActiveStyle
			{
				get {return activeStyle;}
			}
			public DrawingContext Context { get {return activeStyle;} }
			internal void SetActiveStyle(DrawingContext style)
			{
				activeStyle = style;
			}
			public virtual DrawingContext this[double key]
			{
				get {
					PageOptions layerKey = new PageOptions(key);
					// A missing style is created through CreateStyle on first access and stored
					// under the key, so later lookups with an equal key reuse it.
					DrawingContext style = layers[layerKey] as DrawingContext;
					if (style == null)
						layers.Add(layerKey, style = CreateStyle(layerKey));
					return style;
				}
			}
			public virtual DrawingContext this[PageOptions key]
			{
				get {
					DrawingContext style = layers[key] as DrawingContext;
					if (style == null)
						layers.Add(key, style = CreateStyle(key));
					return style;
				}
			}
			/// <summary>
			/// The base class makes no style; a derived page can override this to create the
			/// context for a key.
			/// </summary>
			protected virtual DrawingContext CreateStyle(PageOptions key)
			{
				return null;
			}
			public App.Core.BoundingBox Bounds
			{
				get {return bounds;}
			}
			public App.Core.BoundingBox Region { get {return bounds;} }
			protected static PageOptions ResolveKey(DrawingContext style, PageOptions key)
			{
				// The check is by reference, so an overloaded == on PageOptions plays no part. A
				// null key yields the style's own key; otherwise the key is combined with it.
				return ReferenceEquals(key, null) ? style.Key : new PageOptions(key, style.Key);
			}
			protected internal static PageOptions GetIndex(DrawingContext style, PageOptions key) { return ResolveKey(style, key); }
			public virtual void AddPosition(DocumentObject target, App.Core.BoundingBox rect, PageOptions key)
			{
				// A form with zero width or height has nothing to map, so it is skipped with
				// nothing recorded.
				if (target.Bounds.Width == 0 || target.Bounds.Height == 0)
					return;
				// The mapping from the form's bounds to rect is applied to the active context
				// directly and is not undone afterwards, unlike DrawForm.
				activeStyle.ApplyTransform(Reader.Drawing.AffineTransform.BetweenRects(target.Bounds, rect));
				Reader.Drawing.AffineTransform transform = activeStyle.CurrentStyle.Transform;
				// The entry keeps the resulting transform, the active key and a stack snapshot,
				// and it is recorded both on the target and in this page's states.
				DrawnPath clipItem = new DrawnPath(this, transform, activeStyle.Key, stateStack.Clone() as Stack);
				target.Positions.Add(clipItem);
				states.Add(clipItem);
			}
			public void Place(DocumentObject target, App.Core.BoundingBox rect, PageOptions key) { AddPosition(target, rect, key); }
			/// <summary>
			/// Draws the form into rect on the active context, in its current transform (the one
			/// given); the placing transform stays inside a saved state.
			/// </summary>
			public void DrawForm(DocumentObject form, App.Core.BoundingBox rect, Reader.Drawing.AffineTransform transform)
			{
				if (form.Bounds.Width == 0 || form.Bounds.Height == 0)
					return;
				activeStyle.Save();
				activeStyle.Concat(Reader.Drawing.AffineTransform.BetweenRects(form.Bounds, rect));
				activeStyle.DrawForm(form);
				activeStyle.Restore();
			}
			public void SetBackground(DocumentObject target, App.Core.BoundingBox rect, PageOptions key) { AddPosition(target, rect, key); }
			public virtual int Index
			{
				get {return -1;}
			}
			public IDocumentView CurrentState
			{
				// Returns the top view as IDocumentView; on an empty stack Stack.Peek throws.
				get {return stateStack.Peek() as IDocumentView;}
			}
			public Stack StateSnapshot
			{
				// A clone, so a caller that pushes or pops on it does not change the live stack.
				get {return (stateStack.Clone() as System.Collections.Stack);}
			}
			public ArrayList States
			{
				get {return states;}
			}
			public System.Collections.IEnumerator GetPositionEnumerator()
			{
				// The walker starts at this page with an identity transform, an empty stack and no
				// parent.
				DrawnPath.Walker clipwalker = new DrawnPath.Walker();
				clipwalker.State.Current = this;
				clipwalker.State.Transform = new Reader.Drawing.AffineTransform();
				clipwalker.State.Items = new Stack();
				clipwalker.State.Parent = null;
				clipwalker.State.Page = this;
				return clipwalker;
			}
			
			protected ArrayList positionList = new ArrayList();
			public ArrayList Positions 
			{
				get {return positionList;}
			}
			void IDisposable.Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			
			/**
			 * Dispose.
			 * @param disposing true if call is from IDisposable.Dispose() and false if call is from finalizer.
			 */
			protected virtual void Dispose(bool disposing)
			{
				if (!this.disposed) 
				{
					this.disposed = true; // disposed or finalized
					if (disposing) {
						// Every style value must be IDisposable, because the cast throws for one
						// that is not.
						foreach (object clipwalker in this.layers.Values)
							((System.IDisposable)clipwalker).Dispose();
						this.layers.Clear();
					}
				}
			}
			

		}
}
