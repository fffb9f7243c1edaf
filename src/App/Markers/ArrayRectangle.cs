/*
 * Keeps a BoundingBox's four corner coordinates in step with a four-number array: constructors
 * read them from an array or dictionary entry, and each corner setter stores the value in the base
 * box and at its fixed array index.
 */
using System;
using System.Runtime;
using App.Core;

namespace App.Markers {  
    internal class ArrayRectangle : BoundingBox {
        private NumericArray numbers;
        
        internal ArrayRectangle(PdfArray array) {
            // Assigned before the corner setters run, since each setter also writes into numbers
            // and would otherwise hit a null field.
            numbers = new NumericArray(array, 4);
            try {
                // Indices 0 to 3 hold lower-left x, lower-left y, upper-right x, upper-right y;
                // each assignment also writes its value back into the same slot.
                LowerLeftX = numbers[0];
                LowerLeftY = numbers[1];
                UpperRightX = numbers[2];
                UpperRightY = numbers[3];
            } catch (InvalidCastException) {
                // A cast failure while reading any element is rethrown as
                // ArgumentOutOfRangeException carrying the source array.
                throw new ArgumentOutOfRangeException("arr", array, "Array describing rectangle should contain NUMERIC values");
            }
        }
        
        internal ArrayRectangle(PdfDictionary dictionary, String key, params double[] defaults) {
            numbers = new NumericArray(dictionary, key, false, defaults);
            try {
                LowerLeftX = numbers[0];
                LowerLeftY = numbers[1];
                UpperRightX = numbers[2];
                UpperRightY = numbers[3];
            } catch (InvalidCastException) {
                // Same translation as the array constructor, here carrying the dictionary instead.
                throw new ArgumentOutOfRangeException("arr", dictionary, "Array describing rectangle should contain NUMERIC values");
            } 
        }

        public override double LowerLeftX { 
            get {
                return base.LowerLeftX;
            }
            set {
                base.LowerLeftX = value;
                numbers[0] = value;
            }
        }
        public override double LowerLeftY { 
            get {
                return base.LowerLeftY;
            }
            set {
                base.LowerLeftY = value;
                numbers[1] = value;
            }
        }
        public override double UpperRightX { 
            get {
                return base.UpperRightX;
            }
            set {
                base.UpperRightX = value;
                numbers[2] = value;
            }
        }
        public override double UpperRightY { 
            get {
                return base.UpperRightY;
            }
            set {
                base.UpperRightY = value;
                numbers[3] = value;
            }
        }
    }
}
