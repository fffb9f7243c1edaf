using System.Collections;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// Splits a shorthand value at white space outside parentheses, so rgb(1, 2, 3) stays one
	/// part.
	/// </summary>
	internal class ShorthandParts
	{
		public static string[] Split(string value)
		{
			ArrayList parts = new ArrayList();
			int depth = 0;
			int start = -1;
			for(int i = 0; i <= value.Length; i++)
			{
				char c = i < value.Length ? value[i] : ' ';
				if(c == '(')
					depth++;
				else if(c == ')')
					depth--;
				if(char.IsWhiteSpace(c) && depth <= 0)
				{
					if(start >= 0)
						parts.Add(value.Substring(start, i - start));
					start = -1;
				}
				else if(start < 0)
					start = i;
			}
			return (string[])parts.ToArray(typeof(string));
		}
	}
}
