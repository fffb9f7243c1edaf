/*
 * Models a font family as either one of five generic kinds or a custom name. The generic kinds
 * have codes 1 to 5 and one shared static instance each. Custom names use kind 0. Create and
 * FromGenericKind turn text or a code into a family, and return the shared instance whenever the
 * input names a generic kind. ToString maps a family back to text. Equality, hashing and ordering
 * all use the kind first and then the name.
 */
namespace App.Drawing.Charting
{
internal class FontFamily: System.IComparable
{
const string SerifName = "serif";
const string SansSerifName = "sans-serif";
const string MonospaceName = "monospace";
const string CursiveName = "cursive";
const string FantasyName = "fantasy";

/// <summary>
/// Create and FromGenericKind hand out these instances. A family built with the public constructor,
/// even new FontFamily("serif"), has kind 0, so it never equals these because Equals also compares
/// kind.
/// </summary>
public static readonly FontFamily SerifFamily = new FontFamily(SerifName, 1);
public static readonly FontFamily SansSerif = new FontFamily(SansSerifName, 2);
public static readonly FontFamily CursiveFamily = new FontFamily(CursiveName, 3);
public static readonly FontFamily FantasyFamily = new FontFamily(FantasyName, 4);
public static readonly FontFamily MonospaceFamily = new FontFamily(MonospaceName, 5);

public const byte Custom = 0;
public const byte Serif = 1;
public const byte SansSerif2 = 2;
public const byte Cursive = 3;
public const byte Fantasy = 4;
public const byte Monospace = 5;

string name;
byte kind;

public FontFamily(string name)
{
this.name = name;
kind = Custom;
}

FontFamily(string name, byte kind)
{
this.name = name;
this.kind = kind;
}

/// <summary>
/// Only codes 1 to 5 are in the switch, so Custom (0) and any value above 5 return null.
/// </summary>
public static FontFamily FromGenericKind(byte genericKind)
{
switch (genericKind)
{
case Serif:
return SerifFamily;
case SansSerif2:
return SansSerif;
case Cursive:
return CursiveFamily;
case Fantasy:
return FantasyFamily;
case Monospace:
return MonospaceFamily;
}
return null;
}

public override string ToString()
{
switch (kind)
{
case Serif:
return SerifName;
case SansSerif2:
return SansSerifName;
case Monospace:
return MonospaceName;
case Cursive:
return CursiveName;
case Fantasy:
return FantasyName;
default:
return name;
}
}

/// <summary>
/// The match is exact and case-sensitive, so "Serif" becomes a custom family. A null or empty value
/// returns null.
/// </summary>
public static FontFamily Create(string value)
{
if (value != null && value.Length > 0) 
{
switch (value)
{
case SerifName:
return SerifFamily;
case SansSerifName:
return SansSerif;
case CursiveName:
return CursiveFamily;
case MonospaceName:
return MonospaceFamily;
case FantasyName:
return FantasyFamily;
}

return new FontFamily(value);
}
return null;
}

public string Name 
{
get
{
return name;
}
}

public byte Kind
{
get
{
return kind;
}
}

public override int GetHashCode()
{
return kind.GetHashCode() ^ name.GetHashCode();		
}

public override bool Equals(object obj)
{
var value = obj as FontFamily;
// The cast to object avoids calling the overloaded == and recursing.
return (object)value != null && value.kind == kind && value.name == name;
}

public static bool operator == (FontFamily x, FontFamily y) 
{
// Two nulls are equal; a null and a non-null are not.
if ((object)x != null) {
return x.Equals(y);
}
return (object)y == null;
}

public static bool operator != (FontFamily x, FontFamily y) 
{
if ((object)x != null) {
return !x.Equals(y);
}
return (object)y != null;
}

/// <summary>
/// Orders by kind first, so every custom family (0) sorts before the generic ones. Example: custom
/// "Arial" against serif gives 0.CompareTo(1) = -1. Families of the same kind are ordered by name,
/// and a null argument compares as 0.
/// </summary>
public int CompareTo(object obj)
{
var value = obj as FontFamily;
if (obj != null)
{
var i = kind.CompareTo(value.kind);
if (i == 0)
{
return name.CompareTo(value.name);
}
return i;
}
return 0;
}
}
}
