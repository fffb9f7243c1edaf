using System.Collections;

namespace App.Core
{
	internal class ScriptTags
	{
		public static string[] Scripts;

		private static IDictionary indexScripts;
		
		/// <summary>
		/// The array index is the Axis value stored for each tag, so entries must keep their
		/// positions.
		/// </summary>
		static ScriptTags() {
			// Tags are four characters, padded with spaces where shorter, so lookups must include
			// the padding, as in "lao " and "yi  ".
			Scripts = new string[] {
                /*  0 */		"",
                /*  1 */		"common",
                /*  2 */		"latn", //	"Basic Latin",   		// U+0000 - U+007F
                /*  3 */		"grek", // "Greek",         		// U+0370 - U+03FF
                /*  4 */		"cyrl", // "Cyrillic",      		// U+0400 - U+04FF, + U+0500 - U+052F
                /*  5 */		"armn", // "Armenian",      		// U+0530 - U+058F
                /*  6 */		"hebr", // "Hebrew",        		// U+0590 - U+05FF
                /*  7 */		"arab", // "Arabic",        		// U+0600 - U+06FF
                /*  8 */		"syrc", // "Syriac",        		// U+0700 - U+074F
                /*  9 */		"thaa", // "Thaana",        		// U+0780 - U+07BF
                /*	10 */		"deva", // "Devanagari",    		// U+0900 - U+097F
                /*	11 */		"beng", // "Bengali",       		// U+0980 - U+09FF
                /*	12 */		"guru", // "Gurmukhi",      		// U+0A00 - U+0A7F
                /*	13 */		"gujr", // "Gujarati",      		// U+0A80 - U+0AFF
                /*	14 */		"orya", // "Oriya",        		// U+0B00 - U+0B7F
                /*	15 */		"taml", // "Tamil",        		// U+0B80 - U+0BFF
                /*	16 */		"telu", // "Telugu",        	// U+0C00 - U+0C7F
                /*	17 */		"knda", // "Kannada",      		// U+0C80 - U+0CFF
                /*	18 */		"mlym", // "Malayalam",    		// U+0D00 - U+0D7F
                /*	19 */		"sinh", // "Sinhala",      		// U+0D80 - U+0DFF
                /*	20 */		"thai", // "Thai",          	// U+0E00 - U+0E7F
                /*	21 */		"lao ", // "Lao",            	// U+0E80 - U+0EFF
                /*	22 */		"tibt", // "Tibetan",       	// U+0F00 - U+0FFF
                /*	23 */		"mymr", // "Myanmar", 			// U+1000 - U+109F
                /*	24 */		"geor", // "Georgian", 			// U+10A0 - U+10FF
                /*	25 */		"hang", // "Hangul Jamo", 		// U+1100 - U+11FF
                /*	26 */		"ethi", // "Ethiopic", 			// U+1200 - U+12BF
                /*	27 */		"cher", // "Cherokee", 			// U+13A0 - U+13FF
                /*	28 */		"cans", // "Unified Canadian Aboriginal Syllabics",	// U+1400 - U+147F
                /*	29 */		"ogam", // "Ogham", 			// U+1680 - U+169F
                /*	30 */		"runr", // "Runic", 			// U+16A0 - U+16F0
                /*	31 */		"khmr", // "Khmer", 			// U+1780 - U+17FF
                /*	32 */		"mong", // "Mongolian", 		// U+1800 - U+18AF
                /*	33 */		"hira", // "Hiragana", 			// U+3040 - U+309F
                /*	34 */		"kana", // "Katakana", 			// U+30A0 - U+30FF
                /*	35 */		"bopo", // "Bopomofo", 			// U+3100 - U+312F
                /*	36 */		"hani", // "CJK Unified Ideographs", 	// U+4E00 - U+9FAF
                /*	37 */		"yi  ", // "Yi", 			// U+A000 - U+A48F
                /*	38 */		"",
                /*	39 */		"",
                /*	40 */		"",
                /*	41 */		"",
                /*	42 */		"",
                /*	43 */		"",
                /*	44 */		"",
                /*	45 */		"",
                /*	46 */		"",
                /*	47 */		"",
                /*	48 */		"",
                /*	49 */		"",
                /*	50 */		"",
                /*	51 */		"",
                /*	52 */		"",
                /*	53 */		"brai", // "Braille", 			// U+2800 - U+28FF
                /*	54 */		""
			};
			indexScripts = new Hashtable();
			for (int i=0; i<Scripts.Length; i++) {
				string script = Scripts[i];

				// Empty slots are skipped, so they never map to an Axis value and the empty string
				// looks up as Unknown.
				if (script.Length>0)
					indexScripts[ script] = (Axis) i;
			}
		}

		/// <summary>
		/// Lookup is exact and case sensitive; tags not in the table, including trimmed ones, give
		/// Axis.Unknown.
		/// </summary>
		public static Axis stringTable( string name) {
			object o = indexScripts[name];
			if (o == null) 
				return Axis.Unknown;
			return (Axis)o;
		}

	}
}
