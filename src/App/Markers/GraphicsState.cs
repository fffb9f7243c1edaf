/*
 * Wraps a PDF extended graphics state dictionary and maps each entry to a typed property. Getters
 * read an entry when it has the expected object type and otherwise fall back to a default, which
 * for the tolerances and alphas is NaN meaning absent. Entries that take either a name or an
 * object are split into paired properties: BG2 and UCR2 into a Default flag and a function, TR and
 * TR2 into per-channel and all-channel forms, and Halftone into a name and an object. The dash
 * pattern, font, blend mode and the BG, BG2, UCR and UCR2 functions are cached in fields after the
 * first read or write, and FontSize shares the Font array.
 */
namespace App.Markers
{
	using System;

	/// Extended Graphics State
	internal class GraphicsState : PdfWrapper
	{
		/// <summary>
		/// Typed copy of the wrapped object, set once by the constructor.
		/// </summary>
		private PdfDictionary dictionary; 
	
		internal GraphicsState(PdfObject obj) : base(obj) 
		{
			try 
			{
				// A non-dictionary object makes this cast throw, which is reported as
				// ArgumentException; a null obj passes the cast and leaves the field null.
				dictionary = (PdfDictionary)obj;
			} 
			catch (System.InvalidCastException) 
			{
				throw new System.ArgumentException("Constructor parameter should be a DICTIONARY");
			}
		}

		/// Creates a new ExtGState object
		public static GraphicsState CreateEmpty()
		{
			// Builds the wrapper directly on a new empty dictionary, so every property reads its
			// default.
			GraphicsState state = new GraphicsState(PdfFactory.CreateDictionary());
			PdfDictionary stateDictionary = (PdfDictionary)state.BaseObject;
			return state;
		}

		/// Creates a new ExtGState object. 
		public static GraphicsState Create() 
		{
			PdfDictionary retExt = PdfFactory.CreateDictionary();
			// Unlike CreateEmpty, the wrapper comes from Resources.Get for the new dictionary
			// rather than from the constructor.
			return Resources.Get(retExt, typeof(GraphicsState)) as GraphicsState;
		}

		#region Factory
		internal static PdfWrapper Factory(PdfObject obj)
		{
			// Goes straight to the constructor, so a non-dictionary input raises ArgumentException
			// here.
			return new GraphicsState(obj);
		}
		#endregion Factory


		#region Extended Graphics State Name
		// 8.4.5
        internal static string[] IntentNames =
        {
            "AbsoluteColorimetric",
            "RelativeColorimetric",
            "Saturation",
            "Perceptual"
        };

        /// <summary>
        /// The PDF resource-dictionary category under which extended graphics states are listed.
        /// </summary>
        internal static readonly string DictKeyName = "ExtGState";
		#endregion Extended Graphics State Name


		#region Line width : LW
		/// Line width
		public double LineWidth
		{
			get
			{
				PdfNumber number = Dictionary["LW"] as PdfNumber;
                // An absent or non-numeric LW reads as 1; the setter always stores a real.
                if (number == null) return 1;
				return number.DoubleValue;
			}
			set
			{
				Dictionary["LW"] = PdfFactory.CreateReal(value);
			}
		}
		#endregion Line width : LW


		#region Line cap style : LC
		/// Line cap style
        /// 0 = butt cap 
        /// 1 = round cap 
        /// 2 = projecting square cap 
		public LineCap LineCap
		{
			get
			{
				PdfInteger number = Dictionary["LC"] as PdfInteger;
				// An absent LC reads as Butt; a stored integer is cast to LineCap unchecked, so a
				// value outside the enum comes through as that bare number.
				if (number == null) return LineCap.Butt;
				return (LineCap)number.IntValue;
			}
			set
			{
				Dictionary["LC"] = PdfFactory.CreateInteger((int)value);
			}
		}
		#endregion Line cap style : LC


		#region Line join style : LJ
		/// Line join style
        /// 0 = miter join 
        /// 1 = round join 
        /// 2 = bevel join 
		public LineJoin LineJoin
		{
			get
			{
				PdfInteger number = Dictionary["LJ"] as PdfInteger;
				// An absent LJ reads as Miter, with the same unchecked cast as LineCap.
				if (number == null)
					return LineJoin.Miter;
				return (LineJoin)number.IntValue;
			}
			set
			{
				Dictionary["LJ"] = PdfFactory.CreateInteger((int)value);
			}
		}
		#endregion Line join style : LJ


		#region Dash pattern : D
		private DashArray dashPattern;
		/// Dash pattern
		public DashArray DashPattern
		{
			get
			{
				// The DashArray is built once from an existing D array and cached; with no D entry
				// the getter returns null and caches nothing.
				if (dashPattern == null)
				{
					PdfArray array = Dictionary["D"] as PdfArray;
					if (array != null)
						dashPattern = new DashArray(array);
				}

				return dashPattern;
			}
			set
			{
				// When no pattern exists, a two-element D array is created with an inner array
				// sized to value.Count at index 0. The DashPattern read that follows then finds
				// this array, wraps and caches it, and CopyFrom fills it from value.
				if (this.DashPattern == null)
				{
					PdfArray array;
					Dictionary["D"] = array = PdfFactory.CreateArray(2);
					array[0] = PdfFactory.CreateArray(value.Count);
				}

				this.DashPattern.CopyFrom(value);
			}
		}
		#endregion Dash pattern : D


		#region Miter limit : ML
		/// Miter limit
		public double MiterLimit
		{
			get
			{
				PdfNumber number = Dictionary["ML"] as PdfNumber;
				// An absent ML reads as 10.
				if (number == null) return 10;
				return number.DoubleValue;
			}
			set
			{
				Dictionary["ML"] = PdfFactory.CreateReal(value);
			}
		}
		#endregion Miter limit : ML


		#region Rendering intent : RI

		// 8.6.5.8
		/// Rendering intent; the PDF names are the RenderingIntent names, and Default writes
		/// RelativeColorimetric, PDF's own default.
		public App.Core.RenderingIntent Intent
		{
			get
			{
				PdfName name = Dictionary["RI"] as PdfName;
				// An absent RI reads as RelativeColorimetric.
				if (name == null) return App.Core.RenderingIntent.RelativeColorimetric;
				string intentName = name.Value;

				// Only names listed in IntentNames are parsed; any other name also reads as
				// RelativeColorimetric. Enum.Parse matches member names case-sensitively and
				// throws ArgumentException when none matches.
				for (int index = 0; index < IntentNames.Length; index++)
				{
					if (intentName == IntentNames[index])
						return (App.Core.RenderingIntent)Enum.Parse(typeof(App.Core.RenderingIntent), intentName);
				}

				return App.Core.RenderingIntent.RelativeColorimetric;
			}
			set
			{
                // Default is stored as RelativeColorimetric; every other value is written as its
                // enum member name, so Perceptual becomes the PDF name Perceptual.
                Dictionary["RI"] = PdfFactory.CreateName(value == App.Core.RenderingIntent.Default ? "RelativeColorimetric" : value.ToString());
			}
		}
		#endregion Rendering intent : RI


		#region Overprint for stroking : OP
		/// Overprint for stroking
		public bool OverprintStroke
		{
			get
			{
				PdfBoolean flag = Dictionary["OP"] as PdfBoolean;
				// An absent OP reads as false.
				if (flag == null) return false;
				return flag.Value;
			}
			set
			{
				Dictionary["OP"] = PdfFactory.CreateBoolean(value);
			}
		}
		#endregion Overprint for stroking : OP


		#region Overprint for non-stroking : op
		/// Overprint for non-stroking
		public bool OverprintFill
		{
			get
			{
				// The lowercase key op is the fill counterpart of OP; PDF names are
				// case-sensitive, so the two are separate entries.
				PdfBoolean flag = Dictionary["op"] as PdfBoolean;
				if (flag == null) return false;
				return flag.Value;
			}
			set
			{
				Dictionary["op"] = PdfFactory.CreateBoolean(value);
			}
		}
		#endregion Overprint for non-stroking : op


		#region Overprint mode : OPM
		/// Overprint mode
		public int OverprintMode
		{
			get
			{
				// Any number is accepted on read and converted with IntValue, and an absent OPM
				// reads as 0, while the setter always writes an integer.
				PdfNumber mode = Dictionary["OPM"] as PdfNumber;
				if (mode == null)
					return 0;
				return mode.IntValue;
			}
			set
			{
				Dictionary["OPM"] = PdfFactory.CreateInteger(value);
			}
		}
		#endregion Overprint mode : OPM


		#region Font : Font
		private Font font;
		/// Text font 
		public Font Font
		{
			get
			{
				// Font is an array of font reference and size; the font is read only when the
				// array has at least two elements, and the wrapper for element 0 is then cached.
				if (this.font == null)
				{
					PdfArray array = Dictionary["Font"] as PdfArray;
					if (array == null)
						return null;
					if (array.Count < 2)
						return null;

					this.font = Resources.Get(array[0], typeof(Font)) as Font;
				}
				return this.font;
			}
			set
			{
				// A font object without an indirect reference is first added to the document's
				// objects, so element 0 receives a reference rather than the object itself.
				PdfReference reference = value.BaseObject.Reference;
				if (reference == null)
					reference = Dictionary.Document.Objects.Add(value.BaseObject);

				this.font = value;

				PdfArray array = Dictionary["Font"] as PdfArray;
				if (array == null)
				{
					// A missing array is created with two slots; only slot 0 is written here, so
					// an existing size is kept and a new array gets its size only through
					// FontSize.
					Dictionary["Font"] = array = PdfFactory.CreateArray(2);
				}

				array[0] = reference;
			}
		}
		#endregion Font : Font


		#region Font size : Font
		/// Text font size 
		public double FontSize
		{
			get
			{
				// An absent array, fewer than two elements or a non-numeric size all read as 0.
				PdfArray array = Dictionary["Font"] as PdfArray;
				if (array == null)
					return 0;
				if (array.Count < 2)
					return 0;

				PdfNumber size = array[1] as PdfNumber;
				if (size == null)
					return 0;

				return size.DoubleValue;
			}
			set
			{
				PdfArray array = Dictionary["Font"] as PdfArray;
				if (array == null)
				{
					// Shares the Font array with the Font property; setting the size first creates
					// the array and leaves slot 0 for the font setter.
					Dictionary["Font"] = array = PdfFactory.CreateArray(2);
				}

				array[1] = PdfFactory.CreateReal(value);
			}
		}
		#endregion Font : Font


		#region Black generation : BG
		private PdfFunction blackGeneration;
		/// Black generation 
		public PdfFunction BlackGeneration
		{
			get
			{
				// Any non-null BG entry is passed to Resources.Get and the result is cached; later
				// reads return the cache without looking at BG again.
				if (blackGeneration == null)
				{
					if (Dictionary["BG"] == null) return null;
					blackGeneration = Resources.Get(Dictionary["BG"], typeof(PdfFunction)) as PdfFunction;
				}
				return blackGeneration;
			}
			set
			{
				// The setter stores value both as the cache and as the BG entry.
				blackGeneration = value;
				Dictionary["BG"] = value.BaseObject;
			}
		}
		#endregion Black generation : BG


		#region Black generation : BG2
		/// Whether the BG2 entry is the name Default
		public bool BlackGenerationDefault
		{
			get
			{
				// True only when BG2 is the name Default; a function dictionary or an absent entry
				// reads as false.
				PdfName name = Dictionary["BG2"] as PdfName;
				if (name == null) return false;
				if (name.Value == "Default")
					return true;

				return false;
			}
			set
			{
				if (value)
				{
					Dictionary["BG2"] = PdfFactory.CreateName("Default");
				}
				else
				{
					// Clearing removes BG2 only if it currently holds the name Default, so a
					// function stored there is left in place.
					if (this.BlackGenerationDefault)
						Dictionary.Remove("BG2");
				}
			}
		}
		#endregion Black generation : BG2


		#region Black generation : BG2
		private PdfFunction blackGenerationFunction;
		/// The black generation function
		public PdfFunction BlackGenerationFunction
		{
			get
			{
				if (blackGenerationFunction == null)
				{
					// BG2 is read only when it is a dictionary, so the Default name yields null;
					// the wrapped function is cached as with BG.
					if (!(Dictionary["BG2"] is PdfDictionary)) return null;
					blackGenerationFunction = Resources.Get(Dictionary["BG2"], typeof(PdfFunction)) as PdfFunction;
				}
				return blackGenerationFunction;
			}
			set
			{
				blackGenerationFunction = value;
				// Writing a function here replaces a Default name in BG2.
				Dictionary["BG2"] = value.BaseObject;
			}
		}
		#endregion Black generation : BG2


		#region Undercolor Removal : UCR
		private PdfFunction undercolorRemoval;
		/// Undercolor Removal 
		public PdfFunction UndercolorRemoval
		{
			get
			{
				if (undercolorRemoval == null)
				{
					// Same caching as BG: any non-null UCR is wrapped once and reused.
					if (Dictionary["UCR"] == null) return null;
					undercolorRemoval = Resources.Get(Dictionary["UCR"], typeof(PdfFunction)) as PdfFunction;
				}
				return undercolorRemoval;
			}
			set
			{
				undercolorRemoval = value;
				Dictionary["UCR"] = value.BaseObject;
			}
		}
		#endregion Undercolor Removal : UCR


		#region Undercolor Removal Static : UCR2
		/// Whether the UCR2 entry is the name Default
		public bool UndercolorRemovalDefault
		{
			get
			{
				// True only for the name Default in UCR2, and clearing removes UCR2 only in that
				// case.
				PdfName name = Dictionary["UCR2"] as PdfName;
				if (name == null) return false;
				if (name.Value == "Default")
					return true;

				return false;
			}
			set
			{
				if (value)
				{
					Dictionary["UCR2"] = PdfFactory.CreateName("Default");
				}
				else
				{
					if (this.UndercolorRemovalDefault)
						Dictionary.Remove("UCR2");
				}
			}
		}
		#endregion Undercolor Removal Static : UCR2


		#region Undercolor Removal Static : UCR2
		private PdfFunction undercolorRemovalFunction;
		/// The Undercolor Removal function
		public PdfFunction UndercolorRemovalFunction
		{
			get
			{
				if (undercolorRemovalFunction == null)
				{
					// Only a dictionary UCR2 is read, so the Default name yields null; the wrapper
					// is cached after the first read.
					if (!(Dictionary["UCR2"] is PdfDictionary)) return null;
					undercolorRemovalFunction = Resources.Get(Dictionary["UCR2"], typeof(PdfFunction)) as PdfFunction;
				}

				return undercolorRemovalFunction;
			}
			set
			{
				undercolorRemovalFunction = value;
				Dictionary["UCR2"] = value.BaseObject;
			}
		}
		#endregion Undercolor Removal Static : UCR2


		#region Transfer function : TR
		/// Whether a TR entry is present
		public bool HasTransferFunction 
		{
			get
			{
				// True for any TR entry at all, whether a name, a single function or an array.
				if (Dictionary["TR"] is PdfObject)
					return true;
				return false;
			}
		}
		public PdfFunction TransferRed
		{
			get
			{
				// TR may be a name, one function for all channels, or an array of four per-channel
				// functions. A name reads as null, an array gives slot 0 here (1, 2 and 3 for
				// green, blue and gray), and a single function is returned for every channel.
				// Example: TR holding one function F makes all four channel getters return F's
				// wrapper.
				PdfObject action = Dictionary["TR"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray) 
					return Resources.Get((action as PdfArray)[0], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				// When TR is not yet an array, including when it holds a single function or a
				// name, it is replaced by a new four-element array and the previous entry is not
				// copied into the other slots. A null value writes the name Identity into the red
				// slot.
				PdfArray array = Dictionary["TR"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[0] = PdfFactory.CreateName("Identity");
				}
				else
				{
					array[0] = value.Dictionary;
				}
			}
		}
		public PdfFunction TransferGreen
		{
			get
			{
				// Same reading as TransferRed, using array slot 1.
				PdfObject action = Dictionary["TR"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray)
					return Resources.Get((action as PdfArray)[1], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				// Same as the red setter, writing slot 1.
				PdfArray array = Dictionary["TR"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[1] = PdfFactory.CreateName("Identity");
				}
				else
				{
					array[1] = value.Dictionary;
				}
			}
		}
		public PdfFunction TransferBlue
		{
			get
			{
				// Same reading as TransferRed, using array slot 2.
				PdfObject action = Dictionary["TR"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray)
					return Resources.Get((action as PdfArray)[2], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				PdfArray array = Dictionary["TR"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[2] = PdfFactory.CreateName("Identity");
				}
				else
				{
					array[2] = value.Dictionary;
				}
			}
		}
		public PdfFunction TransferGray
		{
			get
			{
				// Same reading as TransferRed, using array slot 3.
				PdfObject action = Dictionary["TR"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray)
					return Resources.Get((action as PdfArray)[3], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				PdfArray array = Dictionary["TR"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[3] = PdfFactory.CreateName("Identity");
				}
				else
				{
					array[3] = value.Dictionary;
				}
			}
		}

		/// Transfer function 
		public PdfFunction TransferRedFunction
		{
			get
			{
				// Alias of TransferRed; the next three properties alias the other channels the
				// same way.
				return TransferRed;
			}
			set
			{
				TransferRed = value;
			}
		}
		/// Transfer function 
		public PdfFunction TransferGreenFunction
		{
			get
			{
				return TransferGreen;
			}
			set
			{
				TransferGreen = value;
			}
		}
		/// Transfer function 
		public PdfFunction TransferBlueFunction
		{
			get
			{
				return TransferBlue;
			}
			set
			{
				TransferBlue = value;
			}
		}
		/// Transfer function 
		public PdfFunction TransferGrayFunction
		{
			get
			{
				return TransferGray;
			}
			set
			{
				TransferGray = value;
			}
		}
		/// Transfer function, all four channels
		public PdfFunction TransferFunction
		{
			set
			{
				// Replaces the whole TR entry with one function for all channels, or with the name
				// Identity when value is null, discarding any per-channel array.
				if (value == null)
				{
					Dictionary["TR"] = PdfFactory.CreateName("Identity");
				}
				else
				{
					Dictionary["TR"] = value.Dictionary;
				}
			}
		}
		#endregion Transfer function : TR


		#region Transfer function static : TR2
		/// Whether a TR2 entry is present
		public bool HasTransferFunctionDefault 
		{
			get
			{
				// True for any TR2 entry.
				if (Dictionary["TR2"] is PdfObject)
					return true;
				return false;
			}
		}
		public PdfFunction TransferRedDefault
		{
			get
			{
				// Reads TR2 exactly as TransferRed reads TR: a name gives null, an array gives
				// slot 0, and a single function serves every channel.
				PdfObject action = Dictionary["TR2"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray)
					return Resources.Get((action as PdfArray)[0], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				// Works like the TR setters, but null writes the name Default into the slot.
				PdfArray array = Dictionary["TR2"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR2"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[0] = PdfFactory.CreateName("Default");
				}
				else
				{
					array[0] = value.Dictionary;
				}
			}
		}
		public PdfFunction TransferGreenDefault
		{
			get
			{
				// Slot 1 of TR2, read as for the red channel.
				PdfObject action = Dictionary["TR2"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray)
					return Resources.Get((action as PdfArray)[1], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				PdfArray array = Dictionary["TR2"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR2"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[1] = PdfFactory.CreateName("Default");
				}
				else
				{
					array[1] = value.Dictionary;
				}
			}
		}
		public PdfFunction TransferBlueDefault
		{
			get
			{
				// Slot 2 of TR2, read as for the red channel.
				PdfObject action = Dictionary["TR2"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray)
					return Resources.Get((action as PdfArray)[2], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				PdfArray array = Dictionary["TR2"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR2"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[2] = PdfFactory.CreateName("Default");
				}
				else
				{
					array[2] = value.Dictionary;
				}
			}
		}
		public PdfFunction TransferGrayDefault
		{
			get
			{
				// Slot 3 of TR2, read as for the red channel.
				PdfObject action = Dictionary["TR2"] as PdfObject;
				if (action == null || action is PdfName) return null;
				if (action is PdfArray)
					return Resources.Get((action as PdfArray)[3], typeof(PdfFunction)) as PdfFunction;
				return Resources.Get(action, typeof(PdfFunction)) as PdfFunction;
			}
			set
			{
				PdfArray array = Dictionary["TR2"] as PdfArray;
				if (array == null)
				{
					Dictionary["TR2"] = array = PdfFactory.CreateArray(4);
				}

				if (value == null)
				{
					array[3] = PdfFactory.CreateName("Default");
				}
				else
				{
					array[3] = value.Dictionary;
				}
			}
		}

		/// Transfer function 
		public PdfFunction TransferRedDefaultFunction
		{
			get
			{
				// Alias of TransferRedDefault, as the next three alias their channels.
				return TransferRedDefault;
			}
			set
			{
				TransferRedDefault = value;
			}
		}
		/// Transfer function 
		public PdfFunction TransferGreenDefaultFunction
		{
			get
			{
				return TransferGreenDefault;
			}
			set
			{
				TransferGreenDefault = value;
			}
		}
		/// Transfer function 
		public PdfFunction TransferBlueDefaultFunction
		{
			get
			{
				return TransferBlueDefault;
			}
			set
			{
				TransferBlueDefault = value;
			}
		}
		/// Transfer function 
		public PdfFunction TransferGrayDefaultFunction
		{
			get
			{
				return TransferGrayDefault;
			}
			set
			{
				TransferGrayDefault = value;
			}
		}
		/// Transfer function, all four channels
		public PdfFunction TransferFunctionDefault
		{
			set
			{
				// Replaces TR2 with one function for all channels, or with the name Default for
				// null.
				if (value == null)
				{
					Dictionary["TR2"] = PdfFactory.CreateName("Default");
				}
				else
				{
					Dictionary["TR2"] = value.Dictionary;
				}
			}
		}
		#endregion Transfer function static : TR2


		#region Halftone
		/// Return a halftone dictionary, which may be a halftone name
		public string HalftoneName
		{
			get
			{
				// Returns null when Halftone is absent or not a name; HalftoneObject covers the
				// object case.
				PdfName name = Dictionary["Halftone"] as PdfName;
				if (name == null) return null;
				return name.Value;
			}
			set
			{
				Dictionary["Halftone"] = PdfFactory.CreateName(value);
			}
		}

		/// Halftone dictionary
		public Halftone HalftoneObject
		{
			get
			{
				PdfObject halftone = Dictionary["Halftone"] as PdfObject;
				// A name or an absent entry reads as null, the complement of HalftoneName.
				if (halftone == null || halftone is PdfName) return null;

				return Resources.Get(halftone, typeof(Halftone)) as Halftone;
			}
			set
			{
				// Writing either halftone property replaces the entry set by the other.
				Dictionary["Halftone"] = value.Dictionary;
			}
		}
		#endregion Halftone


		#region Flatness tolerance : FL
		/// Flatness tolerance
		public double FlatnessTolerance
		{
			get
			{
				PdfNumber number = Dictionary["FL"] as PdfNumber;
				// An absent FL reads as NaN; a stored negative value throws on read as well as on
				// write.
				if (number == null) return double.NaN;
				if (number.DoubleValue < 0)
					throw new Exception("Illegal Flatness Tolerance value");
				return number.DoubleValue;
			}
			set
			{
				// NaN compares false with 0, so NaN passes this check and is stored.
				if (value < 0)
					throw new Exception("Illegal Flatness Tolerance value");
				Dictionary["FL"] = PdfFactory.CreateReal(value);
			}
		}
		#endregion Flatness tolerance : FL


		#region Smoothness tolerance : SM
		/// Smoothness tolerance
		public double SmoothnessTolerance
		{
			get
			{
				PdfNumber number = Dictionary["SM"] as PdfNumber;
				// An absent SM reads as NaN, and no range check is applied, unlike FL.
				if (number == null) return double.NaN;
				return number.DoubleValue;
			}
			set
			{
				Dictionary["SM"] = PdfFactory.CreateReal(value);
			}
		}
		#endregion Smoothness tolerance : SM


		#region Stroke adjustment : SA
		/// Whether to compensate for possible rasterization effects when 
		/// stroking a path with a line width that is small relative to the 
		/// pixel resolution of the output device.
		public bool AutoStrokeAdjust
		{
			get
			{
				PdfBoolean flag = Dictionary["SA"] as PdfBoolean;
				// An absent SA reads as false.
				if (flag == null) return false;
				return flag.Value;
			}
			set
			{
				Dictionary["SA"] = PdfFactory.CreateBoolean(value);
			}
		}
		#endregion Stroke adjustment : SA


		#region Blend mode : BM
		private BlendModeArray blendMode;
		/// Blend mode
		public BlendModeArray BlendMode
		{
			get
			{
				// Returns the cached wrapper if there is one; otherwise it builds one over BM only
				// when the entry exists, so an absent BM yields null and nothing is cached.
				if (blendMode != null)
					return blendMode;

				PdfObject item = Dictionary["BM"] as PdfObject;
				if (item != null)
					blendMode = new BlendModeArray(Dictionary, "BM", true);

				return blendMode;
			}
			set
			{
				blendMode = value;
				// Only the element at the array's current Index is stored under BM, not the whole
				// array; with Index 0, for example, only the first blend mode is written.
				Dictionary["BM"] = blendMode.Array[blendMode.Index];
			}
		}
		#endregion Blend mode : BM


		#region Soft mask : SMask
		/// Soft mask  
		public PdfItem SoftMask
		{
			get
			{
				// Only a dictionary is read, so a name stored under SMask reads as null.
				PdfDictionary mask = Dictionary["SMask"] as PdfDictionary;
				if (mask == null) return null;

				return Resources.Get(mask, typeof(PdfItem)) as PdfItem;
			}
			set
			{
				Dictionary["SMask"] = value.BaseObject;
			}
		}
		#endregion Soft mask : SMask


		#region Constant alpha : CA
		/// Constant alpha for stroking
		/// Affects only the following source operations: 
        /// - Stroking of path objects 
        /// - Standard operators S, s, B, b, B*, and b* 
        /// - Generic graphics state parameter setting operator gs 
        /// 
        /// Does not affect automatic stroking during glyph processing for Type 3 fonts 
		public double StrokeAlpha
		{
			get
			{
				PdfNumber number = Dictionary["CA"] as PdfNumber;
				// An absent CA reads as NaN rather than as an opacity, so it can be told apart
				// from a stored 1.
				if (number == null) return double.NaN;
				return number.DoubleValue;
			}
			set
			{
				Dictionary["CA"] = PdfFactory.CreateReal(value);
			}
		}
		/// Constant alpha for non-stroking
		/// Affects only the following source operations: 
        /// - Filling of path objects 
        /// - Standard operators f, F, f*, B, B*, b, and b* 
        /// - Standard operators sh and Do (for image objects only) 
        /// - All text-showing operators 
        /// - Generic graphics state parameter setting operator gs 
        /// 
        /// Does not affect automatic filling or stroking during glyph processing for Type 3 fonts. 
		public double FillAlpha
		{
			get
			{
				PdfNumber number = Dictionary["ca"] as PdfNumber;
				// The lowercase key ca is the fill counterpart of CA and likewise reads as NaN
				// when absent.
				if (number == null) return double.NaN;
				return number.DoubleValue;
			}
			set
			{
				Dictionary["ca"] = PdfFactory.CreateReal(value);
			}
		}
		#endregion Constant alpha : CA


		#region Alpha is Shape : AIS
		/// Alpha source flag ("alpha is shape"), specifying whether the current soft mask and
        /// alpha constant shall be interpreted as shape values or opacity values.
		public bool AlphaIsShape
		{
			get
			{
				PdfBoolean flag = Dictionary["AIS"] as PdfBoolean;
				// An absent AIS reads as false.
				if (flag == null) return false;
				return flag.Value;
			}
			set
			{
				Dictionary["AIS"] = PdfFactory.CreateBoolean(value);
			}
		}
		#endregion Alpha is Shape : AIS


		#region Text Knockout : TK
		/// Text knockout flag, which shall determine the behaviour of overlapping 
        /// glyphs within a text object in the transparent imaging model
        /// True 
        ///   Each glyph, upon completion, shall erase the area corresponding to its 
        ///   shape plus a surrounding margin within the group consisting of itself 
        ///   and its backdrop. 
        /// False 
        ///   No text knockout shall occur.  
        ///   Each glyph shall be composited with the group using the normal 
        ///   compositing rules with its group. 
		public bool TextKnockout
		{
			get
			{
				PdfBoolean flag = Dictionary["TK"] as PdfBoolean;
				// An absent TK reads as true, the only boolean here whose default is true.
				if (flag == null) return true;
				return flag.Value;
			}
			set
			{
				Dictionary["TK"] = PdfFactory.CreateBoolean(value);
			}
		}
		#endregion Text Knockout : TK
    }
}
