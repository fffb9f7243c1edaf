using System;
using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// A font dictionary. Read from a CFF DICT, it holds the string entries as StringValue and the
	/// one-number entries as RealDictEntry, keyed by DictKeys, and keeps every operator's operands
	/// (numbers and raw bytes) so that the DICT can be written again. Filled by name, it is the
	/// CharStrings dictionary: glyph name to IntDictEntry glyph index.
	/// </summary>
	class TopDict : IPrototype
	{
		private Hashtable entries = new Hashtable();
		private Hashtable operands = new Hashtable();
		private Hashtable raw = new Hashtable();
		private ArrayList order = new ArrayList();

		private static readonly DictKeys[] StringKeys = new DictKeys[]
		{
			DictKeys.Version, DictKeys.Notice, DictKeys.FullName, DictKeys.FamilyName, DictKeys.Weight,
			DictKeys.Copyright, DictKeys.PostScript, DictKeys.BaseFontName, DictKeys.FontName
		};

		public TopDict()
		{
		}

		/// <summary>
		/// Reads the DICT data at offset. Operands without an operator at the end, an operator
		/// cut short or a number running past the end throw InvalidDataException.
		/// </summary>
		public TopDict( byte[] data, int offset, int length, StringPool strings )
		{
			if ( offset < 0 || length < 0 || offset + length > data.Length )
				throw new InvalidDataException( "CFF DICT runs outside the data" );
			ArrayList numbers = new ArrayList();
			int end = offset + length, start = offset;
			while ( offset < end )
			{
				int b0 = data[offset];
				if ( b0 > 21 )
				{
					numbers.Add( ReadNumber( data, ref offset, end ) );
					continue;
				}
				int key = b0;
				offset++;
				if ( b0 == 12 )
				{
					if ( offset >= end )
						throw new InvalidDataException( "CFF DICT operator cut short" );
					key = 1200 + data[offset++];
				}
				byte[] bytes = new byte[offset - start];
				Array.Copy( data, start, bytes, 0, bytes.Length );
				double[] values = (double[])numbers.ToArray( typeof( double ) );
				DictKeys dictKey = (DictKeys)key;
				if ( !operands.ContainsKey( dictKey ) )
					order.Add( dictKey );
				operands[dictKey] = values;
				raw[dictKey] = bytes;
				if ( values.Length == 1 )
					entries[dictKey] = Array.IndexOf( StringKeys, dictKey ) >= 0 ? (IPrototype)new StringValue( strings.GetString( (int)values[0] ) ) : new RealDictEntry( values[0] );
				numbers.Clear();
				start = offset;
			}
			if ( numbers.Count > 0 )
				throw new InvalidDataException( "CFF DICT ends with operands" );
		}

		private static double ReadNumber( byte[] data, ref int offset, int end )
		{
			int b0 = data[offset];
			int size = b0 == 28 ? 3 : b0 == 29 ? 5 : b0 >= 247 && b0 <= 254 ? 2 : 1;
			if ( b0 < 28 || b0 == 31 || b0 == 255 || offset + size > end )
				throw new InvalidDataException( "CFF DICT operand " + b0 );
			if ( b0 == 30 )
				return ReadReal( data, ref offset, end );
			offset += size;
			if ( b0 == 28 )
				return StreamReader.ReadInt16( data, offset - 2 );
			if ( b0 == 29 )
				return StreamReader.ReadInt32( data, offset - 4 );
			if ( b0 >= 251 )
				return -( b0 - 251 )*256 - data[offset - 1] - 108;
			if ( b0 >= 247 )
				return ( b0 - 247 )*256 + data[offset - 1] + 108;
			return b0 - 139;
		}

		/// <summary>
		/// A real number in nibbles: digits, '.', 'E', 'E-', '-', ended by 0xf.
		/// </summary>
		private static double ReadReal( byte[] data, ref int offset, int end )
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			offset++;
			while ( true )
			{
				if ( offset >= end )
					throw new InvalidDataException( "CFF DICT real cut short" );
				int b = data[offset++];
				for ( int shift = 4; shift >= 0; shift -= 4 )
				{
					int nibble = ( b >> shift ) & 15;
					if ( nibble == 15 )
						return double.Parse( text.Length == 0 ? "0" : text.ToString(), System.Globalization.CultureInfo.InvariantCulture );
					text.Append( nibble < 10 ? nibble.ToString() : nibble == 10 ? "." : nibble == 11 ? "E" : nibble == 12 ? "E-" : nibble == 14 ? "-" : "" );
				}
			}
		}

		public IPrototype this[DictKeys key]
		{
			get { return entries[key] as IPrototype; }
		}

		public IPrototype this[string name]
		{
			get { return entries[name] as IPrototype; }
		}

		public void Add( object key, IPrototype value )
		{
			entries[key] = value;
		}

		/// <summary>
		/// The operands of an operator, or null when the DICT lacks it.
		/// </summary>
		public double[] GetOperands( DictKeys key )
		{
			return operands[key] as double[];
		}

		public int GetInt( DictKeys key, int missing )
		{
			double[] values = GetOperands( key );
			return values == null || values.Length == 0 ? missing : (int)values[values.Length - 1];
		}

		/// <summary>
		/// Writes the operators in the order read, with their operands as read, less the skipped
		/// ones.
		/// </summary>
		public void WriteEntries( Stream output, params DictKeys[] skipped )
		{
			foreach ( DictKeys key in order )
			{
				if ( Array.IndexOf( skipped, key ) >= 0 )
					continue;
				byte[] bytes = (byte[])raw[key];
				output.Write( bytes, 0, bytes.Length );
			}
		}

		/// <summary>
		/// Writes an operator with integer operands in the five-byte form, so that offsets can be
		/// written before they are known and patched later at the same size.
		/// </summary>
		public static void WriteEntry( Stream output, DictKeys key, params int[] values )
		{
			foreach ( int value in values )
			{
				output.WriteByte( 29 );
				StreamWriter.WriteInt32( output, value );
			}
			if ( (int)key >= 1200 )
			{
				output.WriteByte( 12 );
				output.WriteByte( (byte)( (int)key - 1200 ) );
			}
			else
				output.WriteByte( (byte)key );
		}

		public ValueType Type
		{
			get { return ValueType.Object; }
		}

		public IPrototype Clone()
		{
			TopDict copy = (TopDict)MemberwiseClone();
			copy.entries = (Hashtable)entries.Clone();
			return copy;
		}

		public bool IsReadOnly
		{
			get { return false; }
		}
	}
}
