using System;
using App.Core;

namespace Core.Model.Status
{
	/// <summary>
	/// Reads one argument of a path or formula: a number, #n, @n or a shape measure name.
	/// </summary>
	internal class ArgumentReader
	{
		/// <summary>
		/// Null, with the cursor where it was, when no argument starts there.
		/// </summary>
		public static FormulaArg ReadArgument(CssString text, ref int index)
		{
			int start = index;
			double number;
			if (!text.SkipWhiteSpace(ref index))
			{
				index = start;
				return null;
			}
			char c = text[index];
			if (c == '#' || c == '@')
			{
				int k = index + 1;
				int n;
				if (text.ParseInteger(ref k, out n))
				{
					index = k;
					return new FormulaArg(c == '#' ? FormulaArg.ArgKind.Adjust : FormulaArg.ArgKind.Formula, n);
				}
			}
			else if (text.ParseNumber(ref index, out number))
			{
				return new FormulaArg(FormulaArg.ArgKind.Number, number);
			}
			else if (Char.IsLetter(c))
			{
				int length = text.GetNameLength(index);
				FormulaArg arg = null;
				switch (text.Substring(index, length).ToString().ToLowerInvariant())
				{
					case "width":
						arg = new FormulaArg(FormulaArg.ArgKind.Width, 0);
						break;
					case "height":
						arg = new FormulaArg(FormulaArg.ArgKind.Height, 0);
						break;
					case "xcenter":
						arg = new FormulaArg(FormulaArg.ArgKind.XCenter, 0);
						break;
					case "ycenter":
						arg = new FormulaArg(FormulaArg.ArgKind.YCenter, 0);
						break;
				}
				if (arg != null)
				{
					index += length;
					return arg;
				}
			}
			index = start;
			return null;
		}
	}
}
