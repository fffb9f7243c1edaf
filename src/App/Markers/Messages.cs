/*
 * Wraps PDF annotation dictionaries as typed objects for square, circle, polygon and text-markup
 * annotations. Each static Create builds a fresh dictionary holding only a Subtype name, asks
 * Resources.Get for the wrapper of the matching type, writes Rect (and vertices or quad points)
 * through that wrapper, and only then passes the dictionary to PdfFactory.ReleaseObject.
 * Properties read and write dictionary keys directly; Border, Bounds and Vertices keep a cached
 * wrapper, which each setter refreshes, clears or writes through.
 */
namespace App.Markers
{
	using App.Core;
	using System;

	/// <summary>
	/// Square shape annotation; its dictionary is the single source of truth and the fields only
	/// hold wrappers built from it.
	/// </summary>
	internal class SquareAnnotation : ShapeAnnotation
	{
		public const string SubtypeName = "Square";
		private BorderEffect borderEffect;
		/// <summary>
		/// Built on first read of Bounds and kept for the object's lifetime, so later reads and
		/// sets all go through this one rectangle.
		/// </summary>
		private ArrayRectangle bounds;

		public SquareAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public static SquareAnnotation Create(BoundingBox rect)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = (PdfItem) PdfFactory.CreateName("Square");
			// The `as` cast yields null if Resources.Get returns some other type, and the next
			// line would then fail.
			SquareAnnotation annotation = App.Markers.Resources.Get(dictionary, typeof(SquareAnnotation)) as SquareAnnotation;
			annotation.Rect = rect;
			// Release comes last because the Rect assignment above still writes into this
			// dictionary through the wrapper.
			PdfFactory.ReleaseObject(dictionary);
			return annotation;
		}

		public BorderEffect Border
		{
			get
			{
				if (borderEffect != null)
				{
					return borderEffect;
				}
				// An absent BE entry, or one that is not a dictionary, gives null and caches
				// nothing, so a later read looks at the dictionary again.
				PdfDictionary entry = this.Dictionary["BE"] as PdfDictionary;
				if (entry == null)
				{
					return null;
				}
				borderEffect = new BorderEffect(entry);
				return borderEffect;
			}
			set
			{
				// The dictionary entry is written here, and the cached borderEffect is cleared so
				// the next read wraps the stored entry.
				this.Dictionary["BE"] = value.Dictionary;
				borderEffect = null;
			}
		}

		public BoundingBox Bounds
		{
			get
			{
				if (this.bounds == null)
				{
					PdfArray entry = this.Dictionary["RD"] as PdfArray;
					// Four zeros are the fallback when RD is missing or not an array, so a fresh
					// annotation reads as a rectangle of 0, 0, 0, 0.
					double[] values = new double[4];
					if (entry != null)
					{
						PdfFactory.CopyNumbers(entry, 0, 4, values, 0);
					}
					// The rectangle is bound to the RD key of this dictionary, so changes made
					// through it can reach the stored entry.
					this.bounds = new ArrayRectangle(this.Dictionary, "RD", values);
				}
				return this.bounds;
			}
			set
			{
				// Values are copied into the cached rectangle instead of replacing it, so callers
				// holding the old Bounds object see the new values.
				this.Bounds.CopyFrom(value);
			}
		}
	}

	/// <summary>
	/// Same layout as the square annotation, differing only in the Subtype name written by Create.
	/// </summary>
	internal class CircleAnnotation : ShapeAnnotation
	{
		public const string SubtypeName = "Circle";
		private BorderEffect borderEffect;
		private ArrayRectangle bounds;

		public CircleAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public static CircleAnnotation Create(BoundingBox rect)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = (PdfItem) PdfFactory.CreateName("Circle");
			CircleAnnotation annotation = App.Markers.Resources.Get(dictionary, typeof(CircleAnnotation)) as CircleAnnotation;
			annotation.Rect = rect;
			PdfFactory.ReleaseObject(dictionary);
			return annotation;
		}

		public BorderEffect Border
		{
			get
			{
				if (borderEffect != null)
				{
					return borderEffect;
				}
				PdfDictionary entry = this.Dictionary["BE"] as PdfDictionary;
				if (entry == null)
				{
					return null;
				}
				borderEffect = new BorderEffect(entry);
				return borderEffect;
			}
			set
			{
				this.Dictionary["BE"] = value.Dictionary;
				borderEffect = null;
			}
		}

		public BoundingBox Bounds
		{
			get
			{
				if (this.bounds == null)
				{
					PdfArray entry = this.Dictionary["RD"] as PdfArray;
					double[] values = new double[4];
					if (entry != null)
					{
						PdfFactory.CopyNumbers(entry, 0, 4, values, 0);
					}
					this.bounds = new ArrayRectangle(this.Dictionary, "RD", values);
				}
				return this.bounds;
			}
			set
			{
				this.Bounds.CopyFrom(value);
			}
		}
	}

	/// <summary>
	/// Polygon annotation whose Vertices key holds a flat number array, two numbers per point.
	/// </summary>
	internal class PolygonAnnotation : ShapeAnnotation
	{
		public const string SubtypeName = "Polygon";
		private PointCollection vertices;
		private BorderEffect borderEffect;

		public PolygonAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public static PolygonAnnotation Create(BoundingBox rect, PointCollection vertices)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = (PdfItem) PdfFactory.CreateName("Polygon");
			PolygonAnnotation annotation = App.Markers.Resources.Get(dictionary, typeof(PolygonAnnotation)) as PolygonAnnotation;
			annotation.Rect = rect;
			// Vertices is set after Rect and before release, and its setter writes the Vertices
			// entry into the new dictionary.
			annotation.Vertices = vertices;
			PdfFactory.ReleaseObject(dictionary);
			return annotation;
		}

		public PointCollection Vertices
		{
			get
			{
				if (this.vertices != null)
				{
					return this.vertices;
				}
				PdfArray entry = this.Dictionary["Vertices"] as PdfArray;
				if (entry == null)
				{
					return null;
				}
				// The array length counts numbers, not points: a triangle stored as x1 y1 x2 y2 x3
				// y3 has Count 6.
				double[] destinationArray = new double[entry.Count];
				PdfFactory.CopyNumbers(entry, 0, entry.Count, destinationArray, 0);
				// The buffer is sized by that same number count, so the six numbers fill it
				// exactly before being wrapped as points.
				VertexBuffer buffer = new VertexBuffer(entry.Count);
				buffer.CopyFrom(destinationArray);
				this.vertices = new PointCollection(buffer);
				return this.vertices;
			}
			set
			{
				PdfArray entry;
				// The cache takes the passed collection itself, so the next read returns it
				// without parsing the array again.
				this.vertices = value;
				if (value == null)
				{
					// Removing the key keeps the dictionary consistent with the null cache; a
					// later read finds no entry and returns null.
					this.Dictionary.Remove("Vertices");
					return;
				}
				// Count is in points, so three vertices need six doubles in the written array.
				double[] values = new double[value.Count * 2];
				value.CopyTo(values, 0);
				entry = PdfFactory.CreateArray(false, values);
				this.Dictionary["Vertices"] = entry;
			}
		}

		public BorderEffect Border
		{
			get
			{
				if (borderEffect != null)
				{
					return borderEffect;
				}
				PdfDictionary entry = this.Dictionary["BE"] as PdfDictionary;
				if (entry == null)
				{
					return null;
				}
				borderEffect = new BorderEffect(entry);
				return borderEffect;
			}
			set
			{
				this.Dictionary["BE"] = value.Dictionary;
				borderEffect = null;
			}
		}
	}

	/// <summary>
	/// Common base for the four text-markup annotations, adding access to the QuadPoints array.
	/// </summary>
	internal class MarkupAnnotation2 : MarkupAnnotation
	{
		public override string SubtypeName
		{
			get
			{
				// Defers entirely to the base value; subclasses do not override it and expose
				// their names through their own constants.
				return base.SubtypeName;
			}
		}

		public MarkupAnnotation2(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public QuadPoints2 Points
		{
			get
			{
				// Nothing is cached, so each read fetches a new wrapper from the current
				// QuadPoints entry, and an entry that is not an array gives null.
				PdfArray entry = this.Dictionary["QuadPoints"] as PdfArray;
				if (entry == null)
				{
					return null;
				}
				return App.Markers.Resources.Get(entry, typeof(QuadPoints2)) as QuadPoints2;
			}
			set
			{
				// The array behind the given wrapper is stored directly under QuadPoints.
				this.Dictionary["QuadPoints"] = value.ArrayObject;
			}
		}
	}

	/// <summary>
	/// Highlight, underline, squiggly and strike-out annotations below differ only in the Subtype
	/// name their Create writes.
	/// </summary>
	internal class HighlightAnnotation : MarkupAnnotation2
	{
		public const string SubtypeName2 = "Highlight";

		public HighlightAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public static HighlightAnnotation Create(BoundingBox rect, QuadPoints2 quadPoints)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = (PdfItem) PdfFactory.CreateName("Highlight");
			HighlightAnnotation annotation = App.Markers.Resources.Get(dictionary, typeof(HighlightAnnotation)) as HighlightAnnotation;
			annotation.Rect = rect;
			// Points is assigned before release so the QuadPoints entry lands in the new
			// dictionary.
			annotation.Points = quadPoints;
			PdfFactory.ReleaseObject(dictionary);
			return annotation;
		}
	}

	internal class UnderlineAnnotation : MarkupAnnotation2
	{
		public const string SubtypeName3 = "Underline";

		public UnderlineAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public static UnderlineAnnotation Create(BoundingBox rect, QuadPoints2 quadPoints)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = (PdfItem) PdfFactory.CreateName("Underline");
			UnderlineAnnotation annotation = App.Markers.Resources.Get(dictionary, typeof(UnderlineAnnotation)) as UnderlineAnnotation;
			annotation.Rect = rect;
			// Same order as the highlight Create: subtype, wrapper lookup, Rect, Points, then
			// release.
			annotation.Points = quadPoints;
			PdfFactory.ReleaseObject(dictionary);
			return annotation;
		}
	}

	internal class SquigglyAnnotation : MarkupAnnotation2
	{
		public const string SubtypeName4 = "Squiggly";

		public SquigglyAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public static SquigglyAnnotation Create(BoundingBox rect, QuadPoints2 quadPoints)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = (PdfItem) PdfFactory.CreateName("Squiggly");
			SquigglyAnnotation annotation = App.Markers.Resources.Get(dictionary, typeof(SquigglyAnnotation)) as SquigglyAnnotation;
			annotation.Rect = rect;
			// Points is written before release, as in the other markup Create methods.
			annotation.Points = quadPoints;
			PdfFactory.ReleaseObject(dictionary);
			return annotation;
		}
	}

	internal class StrikeOutAnnotation : MarkupAnnotation2
	{
		public const string SubtypeName5 = "StrikeOut";

		public StrikeOutAnnotation(PdfDictionary dictionary) : base(dictionary)
		{
		}
		public static StrikeOutAnnotation Create(BoundingBox rect, QuadPoints2 quadPoints)
		{
			PdfDictionary dictionary = PdfFactory.CreateDictionary();
			dictionary["Subtype"] = (PdfItem) PdfFactory.CreateName("StrikeOut");
			StrikeOutAnnotation annotation = App.Markers.Resources.Get(dictionary, typeof(StrikeOutAnnotation)) as StrikeOutAnnotation;
			annotation.Rect = rect;
			// Points is written before release, as in the other markup Create methods.
			annotation.Points = quadPoints;
			PdfFactory.ReleaseObject(dictionary);
			return annotation;
		}
	}
}
