using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Collections;

namespace Core.Xml
{
	/// <summary>
	/// Table of named XML/HTML entities.
	/// </summary>
	internal class EntityTable
	{
		/// <summary>
		/// Maps an entity name to its code point as a hex string. The static constructor fills it
		/// once and nothing here changes it afterwards.
		/// </summary>
		private static Hashtable entities;
		
		/// <summary>
		/// Loads the entity table from the embedded Entities.dat resource.
		/// </summary>
		static EntityTable()
		{
            entities = new Hashtable();
			System.IO.Stream resourceStream = null;
			
			// The first resource whose name ends in "Entities.dat" is used. If none matches, the
			// table stays empty and every lookup returns "" or 0.
			foreach( string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames() )
			{
				 if( resourceName.EndsWith( "Entities.dat" ) )
				 {   
					resourceStream = 
						Assembly.GetExecutingAssembly().GetManifestResourceStream( resourceName );
					break;
				 }
			}
			
			if( resourceStream != null )
			{
				System.IO.StreamReader streamReader = 
					new System.IO.StreamReader( resourceStream );

				// The resource holds pairs of lines, name first and then hex code. An odd last
				// line stores a null value, which lookups treat as not found. A repeated name
				// makes Hashtable.Add throw, and then the type initializer fails.
				while( streamReader.Peek() != -1 )
				{
					string name = streamReader.ReadLine();
					string value = streamReader.ReadLine();

					entities.Add( name, value );
				}
			}
		}

		
		/// <summary>
		/// Returns XML entity for given entity name.
		/// </summary>
		/// <param name="entityName">Entity name, without &amp; and ;</param>
		/// <returns>Entity char if found, or empty string otherwise.</returns>
		public static string GetEntity( string entityName )
		{
			string hexCode = entities[entityName] as string;

			if( hexCode == null )
				return "";
			
			// For example "A0" parses to 160. A value that is not hex throws FormatException.
			int code = int.Parse( hexCode, System.Globalization.NumberStyles.HexNumber );

			// Codes above 0xFFFF do not fit in one UTF-16 char, so they become a surrogate pair.
			if( code <= 65535 )
				return ((char)code).ToString();
			else
				return ToSurrogatePair( code );
		}


		/// <summary>
		/// Returns XML entity value for given entity name.
		/// </summary>
		/// <param name="entityName">Entity name, without &amp; and ;</param>
		/// <returns>Entity value if found, or empty string otherwise.</returns>
		public static string GetEntityValue( string entityName )
		{
			string hexCode = entities[entityName] as string;

			if( hexCode == null )
				return "";
			else
				return hexCode;
		}


		/// <summary>
		/// Returns XML entity code for given entity name.
		/// </summary>
		/// <param name="entityName">Entity name, without &amp; and ;</param>
		/// <returns>Entity code if found, or 0 character otherwise.</returns>
		public static int GetEntityCode( string entityName )
		{
			string hexCode = entities[entityName] as string;

			if( hexCode == null )
				return 0;
			else
				return int.Parse( hexCode, System.Globalization.NumberStyles.HexNumber );
		}


		/// <summary>
		/// Returns the 2-chars XML entity value (surrogate pair) for given code 
		/// of char above 0xFFFF.
		/// </summary>
		/// <param name="codePoint">Unicode code of char above 0xFFFF</param>
		/// <returns>string containing two chars.</returns>
		private static string ToSurrogatePair( int codePoint )
		{
			// Example: 0x1D538 becomes 0xD538, and its top bits are 0x35. That gives a high
			// surrogate of 0xD835 and a low surrogate of 0xDD38.
			codePoint -= 0x10000;

			int highBits = codePoint >> 10;
			int highSurrogate = highBits + 0xD800;
			// The value subtracted here is highBits shifted back, so what is left is the low 10
			// bits.
			int lowSurrogate = codePoint - 1024 * highBits + 0xDC00;

			string value = ((char)highSurrogate).ToString();
			value += ((char)lowSurrogate).ToString();

			return value;
		}
	}
}
