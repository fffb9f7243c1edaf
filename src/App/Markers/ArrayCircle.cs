using System.Runtime;
using App.Core;

namespace App.Markers {
    ///<summary>Provides a set of coordinates of a circle, aware of change of numbers in array</summary>
    internal class ArrayCircle : RadialBounds {
        /// <summary>
        /// Layout in the buffer: x at startIndex, y at startIndex + 1 and the radius at startIndex
        /// + 2.
        /// </summary>
        private VertexBuffer numbers;
        private int startIndex;
        
        ///<summary>Initializes new instance of the ArrayCircle class using specified array</summary>
        ///<param name="array">A VertexBuffer that describes a circle</param>
        ///<param name="offset">Start index in array</param>
        internal ArrayCircle(VertexBuffer array, int offset) {
            numbers = array;
            startIndex = offset;
            // Base setters are used so that loading from the buffer does not write the same values
            // back.
            base.PosX = numbers[startIndex];
            base.PosY = numbers[startIndex + 1];
            base.Radius = numbers[startIndex + 2];
        }
        
        ///<summary>The x coordinate of a centre of a circle. The x is placed to the VertexBuffer upon setting.</summary>
        public override double PosX {
            get {
                // Getters return the cached value, so later writes made directly to the buffer are
                // not seen here.
                return base.PosX;
            }
            set {
                base.PosX = value;
                numbers[startIndex] = value;
            }
        }
        
        ///<summary>The y coordinate of a centre of a circle. The y is placed to the VertexBuffer when set.</summary>
        public override double PosY {
            get {
                return base.PosY;
            }
            set {
                base.PosY = value;
                numbers[startIndex + 1] = value;
            }
        }
        
        ///<summary>The radius of a circle. The radius is placed to the VertexBuffer when set.</summary>
        public override double Radius {
            get {
                return base.Radius;
            }
            set {
                base.Radius = value;
                numbers[startIndex + 2] = value;
            }
        }
    }
}
