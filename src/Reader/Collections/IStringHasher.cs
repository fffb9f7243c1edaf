/*
 * Hashing, equality and normalization of strings for keyed lookup. Each is offered for a whole
 * string, a StringBuilder slice, a char[] slice and a substring, so a slice can be looked up
 * without first extracting it.
 */
using System.Text;

namespace Reader.Collections
{
	internal interface IStringHasher
	{
		int GetHashCode( string value );

		bool Equals( string value , string other );

		string Normalize( string value );

		/// <summary>
		/// In the slice overloads, Equals compares the slice against a whole string other, not
		/// against another slice.
		/// </summary>
		int GetHashCode( StringBuilder value , int start , int length );

		bool Equals( StringBuilder value , int start , int length , string other );

		string Normalize( StringBuilder value , int start , int length );

		int GetHashCode( char[] value , int start , int length );

		bool Equals( char[] value , int start , int length , string other );

		string Normalize( char[] value , int start , int length );

		int GetHashCode( string value , int start , int length );

		bool Equals( string value , int start , int length , string other );

		string Normalize( string value , int start , int length );
	}
}
