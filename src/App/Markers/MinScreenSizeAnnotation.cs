namespace App.Markers {
    ///<summary>Represents an object-level representation of MinScreenSize dictionary</summary>
    internal class MinScreenSizeAnnotation : DictionaryWrapper {
        /// <summary>
        /// Cached on first access through MinWidth or MinHeight, so a V entry replaced in the
        /// dictionary afterwards is not picked up.
        /// </summary>
        private PdfArray sizeArray;

        #region PDFFileSpecification

        ///<summary>Factory method used in this class</summary>
        public static DictionaryWrapper Factory(PdfObject obj) {
            return new MinScreenSizeAnnotation(obj);
        }

        ///<summary>Creates initialized instances of this class.</summary>
        ///<param name="writeOut">A value indicating whether the dictionary should be made an indirect object immediately</param>
        ///<param name="width">A integer representing horizontal size for MinScreenSize dictionary.</param>
        ///<param name="height">A integer representing vertical size for MinScreenSize dictionary.</param>
        public static MinScreenSizeAnnotation Create(bool writeOut, int width, int height) {
            PdfDictionary dictionary = PdfFactory.CreateDictionary();
            PdfArray size = PdfFactory.CreateArray(2);
            // V holds [width height] as two integer objects.
            size[0] = PdfFactory.CreateInteger(width);
            size[1] = PdfFactory.CreateInteger(height);
            dictionary["V"] = size;
            if (writeOut) {
                // The dictionary is made indirect before wrapping, so the wrapper holds the object
                // that will be written out.
                PdfFactory.MakeIndirect(dictionary);
            }
            return new MinScreenSizeAnnotation(dictionary);
        }

        ///<summary>Creates initialized instances of this class.</summary>
        ///<param name="writeOut">A value indicating whether the dictionary should be made an indirect object immediately</param>
        ///<param name="width">A integer representing horizontal size for MinScreenSize dictionary.</param>
        ///<param name="height">A integer representing vertical size for MinScreenSize dictionary.</param>
        ///<param name="fitMode">A value indicating the interpretation of MinScreenSize dictionary</param>
        public static MinScreenSizeAnnotation Create(bool writeOut, int width, int height, ScreenFitMode fitMode) {
            MinScreenSizeAnnotation result = Create(writeOut, width, height);
            // M is written only when a fit mode is given; without it, FitMode reads back as
            // Default.
            result.FitMode = fitMode;
            return result;
        }

        ///<summary>Creates initialized instance of this class.</summary>
        ///<param name="width">A integer representing horizontal size for MinScreenSize dictionary.</param>
        ///<param name="height">A integer representing vertical size for MinScreenSize dictionary.</param>
        ///<remarks>This function calls Create(true, x, y).</remarks>
        public static MinScreenSizeAnnotation Create(int width, int height) {
            return Create(true, width, height);
        }

        ///<summary>Creates initialized instance of this class.</summary>
        ///<param name="width">A integer representing horizontal size for MinScreenSize dictionary.</param>
        ///<param name="height">A integer representing vertical size for MinScreenSize dictionary.</param>
        ///<param name="fitMode">A value indicating the interpretation of MinScreenSize dictionary</param>
        ///<remarks>This function calls Create(true, x, y, z).</remarks>
        public static MinScreenSizeAnnotation Create(int width, int height, ScreenFitMode fitMode) {
            return Create(true, width, height, fitMode);
        }

        #endregion

        ///<summary>Initializes a new instance of the MinScreenSizeAnnotation class using supplied PdfObject</summary>
        ///<param name="obj">PdfObject to associate with</param>
        public MinScreenSizeAnnotation(PdfObject obj) : base(obj) {
        }

        ///<summary>The value of Type field in the PdfObject</summary>
        public string Type {
            get {
                // This returns a constant, and nothing here reads or writes a Type entry in the
                // dictionary.
                return "MinScreenSize";
            }
        }
        
        ///<summary>The x size of the MinScreenSize dictionary, read from the V array of the associated PdfObject.</summary>
        public int MinWidth {
            get {
                if (sizeArray == null) {
                    // A missing or non-array V leaves sizeArray null, so the next line throws
                    // NullReferenceException; an element that is not a PdfInteger throws the same
                    // way.
                    sizeArray = Dictionary["V"] as PdfArray;
                }
                return (sizeArray[0] as PdfInteger).IntValue;
            }
            set {
                if (sizeArray == null) {
                    sizeArray = Dictionary["V"] as PdfArray;
                }
                // The element is replaced by a new integer object rather than changed in place.
                sizeArray[0] = PdfFactory.CreateInteger(value);
            }
        }
        
        ///<summary>The y size of the MinScreenSize dictionary, read from the V array of the associated PdfObject.</summary>
        public int MinHeight {
            get {
                if (sizeArray == null) {
                    sizeArray = Dictionary["V"] as PdfArray;
                }
                return (sizeArray[1] as PdfInteger).IntValue;
            }
            set {
                if (sizeArray == null) {
                    sizeArray = Dictionary["V"] as PdfArray;
                }
                sizeArray[1] = PdfFactory.CreateInteger(value);
            }
        }

        ///<summary>The interpretation of MinScreenSize dictionary as a ScreenFitMode value from the associated PdfObject, or the default if none is set.</summary>
        public ScreenFitMode FitMode {
            get {
                PdfInteger mode = Dictionary["M"] as PdfInteger;
                if (mode == null) {
                    return ScreenFitMode.Default;
                }
                // There is no range check, so an unknown number comes back as an undefined
                // ScreenFitMode value.
                return (ScreenFitMode)((int)mode.Value);
            }
            set {
                Dictionary["M"] = PdfFactory.CreateInteger((int)value);
            }
        }
    }
}
