/*
 * Holds a border style dictionary with a width, a line style name and a dash array. The dictionary
 * is created lazily, so an instance built from an owner has none until a setter runs. Getters fall
 * back to width 1, Solid and a null dash pattern when the dictionary or the entry is absent. The
 * three-argument constructor fills all three entries, plus Type Border, at once.
 */
using System;
using App.Markers;
using LineStyle = App.Markers.BorderStyle;

namespace App.Markers
{
	internal class BorderStyle2
	{
		private PdfDictionary	dictionary = null;
		private Annotation	owner = null;


		/// <summary>
		/// Only records the owner, so Dictionary stays null here.
		/// </summary>
		public BorderStyle2(Annotation owner)		
		{ 
			this.owner = owner;
		}

		/// <summary>Constructor for a border.</summary>
		public BorderStyle2(double width, LineStyle Style, double[] D)
		{
			dictionary = PdfFactory.CreateDictionary();
			dictionary["Type"] = PdfFactory.CreateName("Border");

			this.Style = Style;
			this.Width = width;
			this.DashPattern = D;
		}



		/// <summary>
		/// Dash pattern.
		/// </summary>
		public double[] DashPattern
		{
			get
			{
				if (dictionary == null) return null;
				PdfArray array = dictionary["D"] as PdfArray;
				if (array == null) return null;

				double[] dArray = new double[array.Count];
				for (int i = 0; i < array.Count; i++)
				{
					// Each element is read as a PdfReal and converted to a double. The result is a
					// new array, so editing it doesn't change the dictionary.
					dArray[i] = (array[i] as PdfReal).DoubleValue;
				}
				return dArray;
			}
			set
			{
				if (dictionary == null) dictionary = PdfFactory.CreateDictionary();
				// The setter replaces the whole D array rather than editing the existing one.
				PdfArray array = PdfFactory.CreateArray();

				for (int i = 0; i < value.Length; i++) array.Add(PdfFactory.CreateReal(value[i]));
				dictionary["D"] = array;
			}
		}

		public PdfDictionary Dictionary { get { return dictionary; } }

		/// <summary>
		/// The border that uses this border style object to specify line width and dash pattern.
		/// </summary>
		public Annotation Owner 
		{
			get	{ return owner; }
			set
			{
				owner = value;
				// Assigning an owner also points that annotation's BorderStyle back at this
				// object, so the two stay linked.
				owner.BorderStyle = this;
			}
		}

		/// <summary>
		/// Width of the line in points.
		/// </summary>
		public double Width
		{
			get
			{
				// When nothing is stored, the width defaults to 1 point.
				if (dictionary == null) return 1f;

				PdfNumber number = Dictionary["W"] as PdfNumber;
				if (number == null) return 1f;
				return number.DoubleValue;
			}
			set
			{
				if (dictionary == null) dictionary = PdfFactory.CreateDictionary();
				Dictionary["W"] = PdfValues.Create(value);
			}
		}

		/// <summary>The border style.</summary>
		public LineStyle Style
		{
			get
			{
				if (Dictionary == null) return LineStyle.Solid;

				PdfName name = Dictionary["S"] as PdfName;

				if (name == null) return LineStyle.Solid;

				switch (name.Value)
				{
					case "S":
						return LineStyle.Solid;
					case "D":
						return LineStyle.Dashed;
					case "B":
						return LineStyle.Beveled;
					case "I":
						return LineStyle.Inset;
					case "U":
						return LineStyle.Underline;
					default:
						// Unknown names fall back to Solid rather than failing.
						return LineStyle.Solid;
				}
			}
			set
			{
				if (dictionary == null) dictionary = PdfFactory.CreateDictionary();
				string sValue = "S";
				switch (value)
				{
					case LineStyle.Solid:
						sValue = "S";
						break;
					case LineStyle.Dashed:
						sValue = "D";
						break;
					case LineStyle.Beveled:
						sValue = "B";
						break;
					case LineStyle.Inset:
						sValue = "I";
						break;
					case LineStyle.Underline:
						sValue = "U";
						break;
					default:
						break;
				}
				dictionary["S"] = PdfValues.CreateName(sValue);
			}
		}
	}
}
