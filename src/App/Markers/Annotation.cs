using App.Core;

namespace App.Markers
{
	/// <summary>
	/// Base of the annotation views. Factory makes the view that matches /Subtype.
	/// </summary>
	internal abstract class Annotation : PdfWrapper
	{
		protected Annotation(PdfDictionary dictionary) : base(dictionary)
		{
		}

		public static Annotation Factory(PdfObject obj)
		{
			PdfDictionary dictionary = obj as PdfDictionary;
			PdfName subtype = dictionary == null ? null : dictionary["Subtype"] as PdfName;
			if (subtype == null)
				return null;
			switch (subtype.Value)
			{
				case "Square":
					return new SquareAnnotation(dictionary);
				case "Circle":
					return new CircleAnnotation(dictionary);
				case "Polygon":
					return new PolygonAnnotation(dictionary);
				case "Highlight":
					return new HighlightAnnotation(dictionary);
				case "Underline":
					return new UnderlineAnnotation(dictionary);
				case "Squiggly":
					return new SquigglyAnnotation(dictionary);
				case "StrikeOut":
					return new StrikeOutAnnotation(dictionary);
				case "Popup":
					return new PopupAnnotation(dictionary);
				case "Screen":
					return new ScreenAnnotation(dictionary);
			}
			return null;
		}

		public virtual string SubtypeName
		{
			get
			{
				PdfName subtype = Dictionary["Subtype"] as PdfName;
				return subtype == null ? null : subtype.Value;
			}
		}

		/// <summary>
		/// The annotation's area on the page.
		/// </summary>
		public BoundingBox Rect
		{
			get
			{
				PdfArray rect = Dictionary["Rect"] as PdfArray;
				if (rect == null)
					return null;
				double[] values = new double[4];
				PdfFactory.CopyNumbers(rect, 0, 4, values, 0);
				return new BoundingBox(values[0], values[1], values[2], values[3]);
			}
			set { Dictionary["Rect"] = PdfFactory.CreateArray(false, new double[] {value.Left, value.Bottom, value.Right, value.Top}); }
		}

		/// <summary>
		/// The border style (/BS); reading without one gives a style that writes /BS when set.
		/// </summary>
		public BorderStyle2 BorderStyle
		{
			get { return new BorderStyle2(this); }
			set { Dictionary["BS"] = value.Dictionary; }
		}
	}
}
