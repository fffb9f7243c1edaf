/*
 * Exposes an eight-number PDF array as four integer corner points, stored interleaved as x1, y1,
 * x2, y2, x3, y3, x4, y4. Coordinate n therefore sits at index 2(n-1) for X and 2(n-1)+1 for Y.
 * The X and Y properties and the Point properties are two views over the same slots, so setting
 * Point3 changes X3 and Y3. With no array, coordinate getters return int.MaxValue and point
 * getters return null. Any setter first creates an eight-slot array, held in this object's field.
 */
using App.Core;

namespace App.Markers
{
	internal class QuadPoints : DictionaryWrapper
	{
		/// <summary>
		/// Four points, each with two coordinates.
		/// </summary>
		private const int CoordinateCount = 8;

		PdfArray array = null;

		/// <summary>
		/// Construction hook that returns the new wrapper as its base type.
		/// </summary>
		internal static DictionaryWrapper Factory(PdfObject pdfObject) { return new QuadPoints(pdfObject); }

		/// <summary>
		/// The field is null when the given object is not an array, which sends every getter to its
		/// missing-array result.
		/// </summary>
		public QuadPoints(PdfObject pdfObject) : base(pdfObject) { array = pdfObject as PdfArray; }

		/// <summary>
		/// X1 is array index 0; X2, X3 and X4 follow at indices 2, 4 and 6.
		/// </summary>
		public int X1
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[0] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[0] = PdfFactory.CreateInteger(value);
			}
		}

		public int X2
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[2] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[2] = PdfFactory.CreateInteger(value);
			}
		}

		public int X3
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[4] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[4] = PdfFactory.CreateInteger(value);
			}
		}

		public int X4
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[6] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[6] = PdfFactory.CreateInteger(value);
			}
		}

		/// <summary>
		/// Y values sit at the odd indices: Y1 at 1, Y2 at 3, Y3 at 5 and Y4 at 7.
		/// </summary>
		public int Y1
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[1] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[1] = PdfFactory.CreateInteger(value);
			}
		}

		public int Y2
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[3] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[3] = PdfFactory.CreateInteger(value);
			}
		}

		public int Y3
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[5] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[5] = PdfFactory.CreateInteger(value);
			}
		}

		public int Y4
		{
			get
			{
				if (array == null) return int.MaxValue;
				else return (array[7] as PdfInteger).IntValue;
			}
			set
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[7] = PdfFactory.CreateInteger(value);
			}
		}

		/// <summary>x1 and y1 coordinates of the first point.</summary>
		public Point Point1
		{	
			get 
			{
				// Each call builds a new Point from indices 0 and 1, so changing the returned
				// object doesn't alter the array.
				if (array == null) return null;
				else return new Point((array[0] as PdfInteger).IntValue, (array[1] as PdfInteger).IntValue);
			}
			set 
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				// The int cast truncates toward zero, so 12.7 is stored as 12 and -12.7 as -12.
				array[0] = PdfFactory.CreateInteger((int)value.PosX);
				array[1] = PdfFactory.CreateInteger((int)value.PosY);
			}
		}

		/// <summary>x2 and y2 coordinates of the second point.</summary>
		public Point Point2
		{
			get 
			{
				if (array == null) return null;
				else return new Point((array[2] as PdfInteger).IntValue, (array[3] as PdfInteger).IntValue);
			}
			set 
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[2] = PdfFactory.CreateInteger((int)value.PosX);
				array[3] = PdfFactory.CreateInteger((int)value.PosY);
			}
		}

		/// <summary>x3 and y3 coordinates of the third point.</summary>
		public Point Point3
		{
			get 
			{
				if (array == null) return null;
				else return new Point((array[4] as PdfInteger).IntValue, (array[5] as PdfInteger).IntValue);
			}
			set 
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[4] = PdfFactory.CreateInteger((int)value.PosX);
				array[5] = PdfFactory.CreateInteger((int)value.PosY);
			}
		}

		/// <summary>x4 and y4 coordinates of the fourth point.</summary>
		public Point Point4
		{
			get 
			{
				if (array == null) return null;
				else return new Point((array[6] as PdfInteger).IntValue, (array[7] as PdfInteger).IntValue);
			}
			set 
			{
				if (array == null) array = PdfFactory.CreateArray(CoordinateCount);

				array[6] = PdfFactory.CreateInteger((int)value.PosX);
				array[7] = PdfFactory.CreateInteger((int)value.PosY);
			}
		}
	}
}
