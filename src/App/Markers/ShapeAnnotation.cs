/*
 * Adds a three-channel interior color, the IC array, to a markup annotation. The array is cached
 * in a field after the first read or write. Each channel getter returns NaN when IC is absent, and
 * each setter writes one slot and stores the array back under IC.
 */
using App.Core;

namespace App.Markers
{
	/// <summary>
	/// Markup annotation with an interior color.
	/// </summary>
	internal class ShapeAnnotation : MarkupAnnotation
	{
		/// <summary>
		/// Null until a getter finds IC or a setter creates it.
		/// </summary>
		private PdfArray interiorColor = null;	// The interior color array.

		public ShapeAnnotation(PdfDictionary dictionary) : base(dictionary){}

		/// <summary>Red color value.</summary>
		public double InteriorRed
		{
			get
			{
				if (interiorColor == null)
				{
					interiorColor = Dictionary["IC"] as PdfArray;
				}

				if (interiorColor == null) return double.NaN;
				return (interiorColor[0] as PdfNumber).DoubleValue; 
			}
			set
			{
				// Setting to double.NaN sets to null.
				if (double.IsNaN(value)) 
				{
					// NaN on any one channel removes the whole array, so all three getters return
					// NaN until a non-NaN value is set again.
					interiorColor = null;
					Dictionary.Remove("IC");
					return;
				}

				// A new array has three slots, but this setter fills only the red slot.
				if (interiorColor == null) interiorColor = PdfFactory.CreateArray(3);


				interiorColor[0] = PdfFactory.CreateReal(value);
				Dictionary["IC"] = interiorColor;
			} 
		}

		/// <summary>Green color value.</summary>
		public double InteriorGreen
		{
			get
			{
				if (interiorColor == null)
				{
					interiorColor = Dictionary["IC"] as PdfArray;
				}

				if (interiorColor == null) return double.NaN;
				return (interiorColor[1] as PdfNumber).DoubleValue; 
			}
			set
			{
				// Setting to double.NaN sets to null.
				if (double.IsNaN(value)) 
				{
					interiorColor = null;
					Dictionary.Remove("IC");
					return;
				}

				if (interiorColor == null) interiorColor = PdfFactory.CreateArray(3);

				interiorColor[1] = PdfFactory.CreateReal(value);
				Dictionary["IC"] = interiorColor;
			} 
		}

		/// <summary>Blue color value.</summary>
		public double InteriorBlue
		{
			get
			{
				if (interiorColor == null)
				{
					interiorColor = Dictionary["IC"] as PdfArray;
				}
			
				if (interiorColor == null) return double.NaN;
				return (interiorColor[2] as PdfNumber).DoubleValue; 
			}
			set
			{
				// Setting to double.NaN sets to null.
				if (double.IsNaN(value)) 
				{
					interiorColor = null;
					Dictionary.Remove("IC");
					return;
				}

				if (interiorColor == null) interiorColor = PdfFactory.CreateArray(3);

				interiorColor[2] = PdfFactory.CreateReal(value);
				Dictionary["IC"] = interiorColor;
			} 
		}
	}
}
