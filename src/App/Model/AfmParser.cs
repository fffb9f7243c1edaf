using System;
using System.Collections;
using System.IO;

namespace App.Model
{
	/// <summary>
	/// Reads the character metrics and the font bounding box out of an .afm file.
	/// </summary>
	internal class AfmParser
	{
		/// <summary>
		/// The hashtable that stores the character width of each character.
		/// </summary>
		/// <remarks>
		/// For each entry in the hashtable, the key, which is of the type System.Int64, stands for the code of a
		/// character as given in the .afm file, while the value, which is of the type System.Int64,
		/// stands for the width of the corresponding character.
		/// <para>
		/// Only the encoded characters with their width specified in the .afm file will have corresponding entries in
		/// this hashtable; unencoded characters are skipped.
		/// </para>
		/// </remarks>
		private Hashtable keyToWidthInCharWidths;

		/// <summary>
		/// The FontBBox.
		/// </summary>
		private int[] fontBBox;

		/// <summary>
		/// The hashtable storing the bounding box of each character.
		/// </summary>
		/// <remarks>
		/// For each entry in the hashtable, the key, which is of the type System.Int64, stands for the code of a
		/// character as given in the .afm file, while the value, which is an array of four System.Int64 values,
		/// stands for the bounding box of the corresponding character.
		/// </remarks>
		private Hashtable keyToDefWidthInCharWidths;

		/// <summary>
		/// The constructor.
		/// </summary>
		public AfmParser(string path)
		{
			// The file is opened with read sharing, so other readers can open it at the same time.
			using(Stream st = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				keyToWidthInCharWidths = new Hashtable();
				keyToDefWidthInCharWidths = new Hashtable();
				fontBBox = new int[4];

				//Process the *.afm file and initialize the private members based on the contents in it.
				this.ProcessAfmStream(st);
			}
		}


		/// <summary>
		/// The hashtable that stores the character width of each character.
		/// For each entry in the hashtable, the key, which is of the type System.Int64, stands for the code of a
		/// character as given in the .afm file, while the value, which is of the type System.Int64,
		/// stands for the width of the corresponding character.
		/// <para>
		/// Only the encoded characters with their width specified in the .afm file will have corresponding entries in
		/// this hashtable.
		/// </para>
		/// </summary>
		public Hashtable CharWidths
		{
			get
			{
				return this.keyToWidthInCharWidths;
			}
		}

		/// <summary>
		/// The hashtable storing the bounding box of each character.
		/// For each entry in the hashtable, the key, which is of the type System.Int64, stands for the code of a
		/// character as given in the .afm file, while the value, which is an array of four System.Int64 values,
		/// stands for the bounding box of the corresponding character.
		/// </summary>
		public Hashtable CharBoxes
		{
			get
			{
				return this.keyToDefWidthInCharWidths;
			}
		}

		/// <summary>
		/// Get a copy of the font bounding box.
		/// </summary>
		public int[] FontBBox
		{
			get
			{
				// Callers get a copy, so changing the returned array leaves the parser's box
				// unchanged.
				return (int[])(fontBBox.Clone());
			}
		}

		/// <summary>
		/// The function that processes the *.afm stream, retrieves the information out of
		/// it and stores them in the relevant hashtables.
		/// </summary>
		/// <param name="st">
		/// The .afm stream.
		/// </param>
		private void ProcessAfmStream(Stream st)
		{
			if(st == null)
			{
				return;
			}
			App.Core.AfmReader wos = new App.Core.AfmReader(st);
			// The reader is built on the same stream, so each keyword search starts by rewinding
			// it to the start; this first rewind puts the FontBBox search at the start of the
			// file.
			st.Seek(0, SeekOrigin.Begin);

			object current = new object();

			if(wos.FindKeyword("FontBBox"))
			{
				for(int i = 0; i < 4; i++)
				{
					wos.ReadToken(ref current);
					// A FontBBox value may be read as an integer or a real; a real is truncated
					// toward zero, so -12.7 becomes -12, and any other token gives 0.
					if(current.GetType().Equals(typeof(long)))
					{
						fontBBox[i] = (int)((long)current);
					}
					else if(current.GetType().Equals(typeof(double)))
					{
						fontBBox[i] = (int)((double)current);
					}
					else
					{
						fontBBox[i] = 0;
					}
				}
			}

			// Rewinding again lets StartCharMetrics be found even when it comes before FontBBox in
			// the file.
			st.Seek(0, SeekOrigin.Begin);

			if(wos.FindKeyword("StartCharMetrics"))
			{
				App.Core.AfmReader.TokenKind tableSizeType = wos.ReadToken(ref current);
				if(tableSizeType == App.Core.AfmReader.TokenKind.Integer)
				{
					//Obtain the number of afm records.
					long comCharWidthSize = (long)current;
					// The loop runs once per declared record; with a count of zero, both tables
					// stay empty.
					for(int j = 0; j < comCharWidthSize; j++)
					{
						wos.FindKeyword("C");
						// If the token after C is not an integer, the next C keyword is tried
						// once; a second failure leaves whatever token was read in current.
						if(wos.ReadToken(ref current) != App.Core.AfmReader.TokenKind.Integer)
						{
							wos.FindKeyword("C");
							wos.ReadToken(ref current);
						}
						// A code of -1 marks an unencoded glyph; skipping it leaves no width or
						// box entry, and it still counts toward the record total.
						if((long)current == -1)
						{
							//Ignore the unencoded character.
							continue;
						}

						long charid = (long)current;
						long[] bbox = new long[4];

						wos.FindKeyword("WX");
						if(wos.ReadToken(ref current) != App.Core.AfmReader.TokenKind.Integer)
						{
							wos.FindKeyword("WX");
							wos.ReadToken(ref current);
						}
						// A repeated code overwrites the earlier width rather than failing.
						this.keyToWidthInCharWidths[charid] = (long)current;

						wos.FindKeyword("B");
						// The box is read as four integers, in file order.
						for(int k = 0; k < 4; k++)
						{
							if(wos.ReadToken(ref current) != App.Core.AfmReader.TokenKind.Integer)
							{
								wos.FindKeyword("B");
								wos.ReadToken(ref current);
							}
							bbox[k] = (long)current;
						}

						this.keyToDefWidthInCharWidths[charid] = bbox;
					}
				}
			}
		}
	}
}
