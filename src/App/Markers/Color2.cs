/*
 * Reads and writes an RGB color kept as a PDF array, which can be bound to one key of a
 * dictionary; when it is bound, every setter writes the array back under that key. Slots 0 to 2
 * hold red, green and blue. An optional slot 3 holds an array that is wrapped as a ColorProfile
 * and cached after the first read. When no array exists, channel getters return NaN, and channel
 * setters first create a three-slot array from zeroed doubles.
 */
using System;

namespace App.Markers
{
	/// <summary>
	/// Color values stored as an array.
	/// </summary>
	internal class Color2
	{
		private PdfArray	components	= null;
		private PdfDictionary	dictionary	= null;
		private string	key	= null;
		private ColorProfile	profile	= null;

		public Color2(PdfDictionary dictionary, string key)
		{
			this.dictionary = dictionary;
			this.key = key;
			// Stays null when the key is absent or doesn't hold an array; the first channel setter
			// then creates an array and stores it under the key.
			components = dictionary[key] as PdfArray;
		}

		/// <summary>Initializes an array with the red, green and blue color values.</summary>
		public Color2(double Red, double Green, double Blue)
		{
			// This constructor leaves dictionary null, so later changes stay in this object's
			// array only.
			components = PdfFactory.CreateArray(3);
			components[0] = PdfFactory.CreateReal(Red);
			components[1] = PdfFactory.CreateReal(Green);
			components[2] = PdfFactory.CreateReal(Blue);
		}



		/// <summary>Red color value.</summary>
		public double Red
		{
			get
			{
				if (components == null) return double.NaN;
				else return (components[0] as PdfNumber).DoubleValue;
			}
			set
			{
				if (components == null) components = PdfFactory.CreateArray(false, new double[3]);

				components[0] = PdfFactory.CreateReal(value);

				// With a new array this step attaches it under the key; with an existing array it
				// stores that array again.
				if (dictionary != null) dictionary[key] = components;
			}
		}

		/// <summary>Green color value.</summary>
		public double Green
		{
			get
			{
				if (components == null) return double.NaN;
				return (components[1] as PdfNumber).DoubleValue; 
			}
			set
			{
				if (components == null) components = PdfFactory.CreateArray(false, new double[3]);

				components[1] = PdfFactory.CreateReal(value);

				if (dictionary != null) dictionary[key] = components;
			}
		}

		/// <summary>Blue color value.</summary>
		public double Blue
		{
			get
			{
				if (components == null) return double.NaN;
				return (components[2] as PdfNumber).DoubleValue; 
			}
			set
			{
				if (components == null) components = PdfFactory.CreateArray(false, new double[3]);

				components[2] = PdfFactory.CreateReal(value);

				if (dictionary != null) dictionary[key] = components;
			}
		}

		/// <summary>The color profile.</summary>
		public ColorProfile Profile
		{
			get
			{
				if (profile != null) return profile;

				if (components == null) return null;
				// A three-channel array has no profile slot, so the result is null.
				if (components.Count < 4) return null;

				PdfArray pDic = components[3] as PdfArray;

				if (pDic == null) return null;

				profile = new ColorProfile(pDic);
				return profile;
			}
			set
			{
				if (components == null) components = PdfFactory.CreateArray(4);

				profile = value;
				components[3] = PdfFactory.CreateArray(false, value);

				if (dictionary != null) dictionary[key] = components;
			}
		}

		public PdfArray Components
		{
			get
			{
				return components;
			}
			set
			{
				// Replacing the array neither writes it to the dictionary nor clears the cached
				// profile.
				components = value;
			}
		}
	}
}
