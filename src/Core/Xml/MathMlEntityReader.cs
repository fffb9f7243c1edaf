/*
 * Extends the resolving XML reader with two MathML lookup tables. One maps spacing entities, keyed
 * both by entity name and by character, to width strings. The other maps a few operator codes to
 * the text, style and weight used to draw them. Each table is built on its first lookup and reused
 * by every later call on the same reader.
 */
using System.Collections;
using System.IO;
using App.Drawing.Charting;
namespace Core.Xml;
internal class MathMlEntityReader : ResolvingXmlReader
{
	private Hashtable operators;

	private Hashtable spaceWidths;

	/// <summary>
	/// Every character listed here is also added as a char key in the space-width table. The array
	/// is public and mutable, and the lookups in this class never consult it.
	/// </summary>
	public char[] spaceCharacters = new char[13]
	{
		'\u2002', '\u2003', '\u2004', '\u2005', '\u205f', '\u200b', '\u2009', '\u200a', '\u2007', '\u2008',
		'\u2062', '\u2061', '\u2063'
	};

	public string GetSpaceWidth(string name)
	{
		if (spaceWidths == null)
		{
			InitSpaceWidths();
		}
		// An unknown name returns null, because the as cast turns a missing Hashtable entry into
		// null instead of throwing.
		return spaceWidths[name] as string;
	}

	public string GetSpaceWidth(char character)
	{
		if (spaceWidths == null)
		{
			InitSpaceWidths();
		}
		// Looks up by boxed char, which never equals a string key, so a character matches only
		// entries added with a char key, such as the one added beside "ensp" with the same
		// "1/2em".
		return spaceWidths[character] as string;
	}

	public OperatorEntry GetOperator(int code)
	{
		if (operators == null)
		{
			InitOperators();
		}
		// Keys are boxed ints. A char argument converts implicitly to int and still matches, and
		// unknown codes return null.
		return operators[code] as OperatorEntry;
	}

	private void InitOperators()
	{
		operators = new Hashtable();
		// Each value pairs replacement text with a style and a weight: four codes map to italic
		// letters at weight 400, and one maps to the shown character at normal style.
		operators.Add(8517, new OperatorEntry("D", FontStyle.Italic, 400));
		operators.Add(8518, new OperatorEntry("d", FontStyle.Italic, 400));
		operators.Add(8519, new OperatorEntry("e", FontStyle.Italic, 400));
		operators.Add(8520, new OperatorEntry("i", FontStyle.Italic, 400));
		operators.Add(818, new OperatorEntry('¯'.ToString(), FontStyle.Normal, 400));
	}

	private void InitSpaceWidths()
	{
		// Widths take three forms: a fraction of an em such as "4/18em", a plain em value such as
		// "1em" or "0em", or "widthOf:" followed by a single character. Hashtable.Add throws on a
		// duplicate key, so repeating a name or character here would make the first lookup fail.
		spaceWidths = new Hashtable();
		spaceWidths.Add("ensp", "1/2em");
		spaceWidths.Add('\u2002', "1/2em");
		spaceWidths.Add("emsp", "1em");
		spaceWidths.Add('\u2003', "1em");
		spaceWidths.Add("emsp13", "1/3em");
		spaceWidths.Add('\u2004', "1/3em");
		spaceWidths.Add("emsp14", "1/4em");
		spaceWidths.Add('\u2005', "1/4em");
		spaceWidths.Add("MediumSpace", "4/18em");
		spaceWidths.Add('\u205f', "4/18em");
		spaceWidths.Add("NegativeMediumSpace", "0em");
		spaceWidths.Add("NegativeThickSpace", "0em");
		spaceWidths.Add("NegativeThinSpace", "0em");
		spaceWidths.Add("NegativeVeryThinSpace", "0em");
		spaceWidths.Add('\u200b', "0em");
		spaceWidths.Add("ThickSpace", "5/18em");
		spaceWidths.Add("thinsp", "1/6em");
		spaceWidths.Add("ThinSpace", "1/6em");
		spaceWidths.Add('\u2009', "1/6em");
		spaceWidths.Add("VeryThinSpace", "1/18em");
		spaceWidths.Add('\u200a', "1/18em");
		spaceWidths.Add("ZeroWidthSpace", "0em");
		spaceWidths.Add("numsp", "widthOf:1");
		spaceWidths.Add('\u2007', "widthOf:1");
		spaceWidths.Add("puncsp", "widthOf:,");
		spaceWidths.Add('\u2008', "widthOf:,");
		spaceWidths.Add("InvisibleTimes", "0em");
		spaceWidths.Add("it", "0em");
		spaceWidths.Add('\u2062', "0em");
		spaceWidths.Add("ApplyFunction", "0em");
		spaceWidths.Add("af", "0em");
		spaceWidths.Add('\u2061', "0em");
		spaceWidths.Add("InvisibleComma", "0em");
		spaceWidths.Add("ic", "0em");
		spaceWidths.Add('\u2063', "0em");
	}

	public MathMlEntityReader()
	{
	}

	public MathMlEntityReader(Stream stream)
		: base(stream)
	{
	}

	public MathMlEntityReader(string docname)
		: base(docname)
	{
	}
}

/// <summary>
/// Read-only record from the operator table: the constructor sets name, style and weight once, and
/// the getters expose them unchanged.
/// </summary>
internal class OperatorEntry
{
	private string name;

	private FontStyle style;

	private int weight;

	public string Name => name;

	public FontStyle Style => style;

	public int Weight => weight;

	public OperatorEntry(string name, FontStyle style, int weight)
	{
		this.name = name;
		this.style = style;
		this.weight = weight;
	}
}
