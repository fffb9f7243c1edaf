/*
 * Keeps named output conditions in groups, with each entry stored both in its group's Entries list
 * and in the name-keyed Conditions table. AddGroup and Add are the only steps that fill both, so
 * CreateDefault and Clone build their catalogs through them. Default holds one group with three
 * entries.
 */
using System;
using System.Collections;

namespace Drawing.Document.Pdf {
  /// <summary>
  /// The output conditions that a PDF/X or PDF/A file may name, grouped by the registry that
  /// defines them. Conditions maps a condition's name to its entry.
  /// </summary>
  internal class ConformanceCatalog {

    /// <summary>
    /// Created once by CreateDefault and shared by every user of the class; Clone gives a copy that
    /// can be changed without touching it.
    /// </summary>
    public static readonly ConformanceCatalog Default = CreateDefault();

    public Hashtable Conditions = new Hashtable();

    public ArrayList Groups = new ArrayList();

    static ConformanceCatalog CreateDefault() {
      ConformanceCatalog catalog = new ConformanceCatalog();
      ConformanceGroup icc = catalog.AddGroup("http://www.color.org");
      catalog.Add(icc, "CGATS TR 001", "CGATS TR 001", "SWOP (Publication) printing in USA", "cmyk");
      catalog.Add(icc, "FOGRA39", "FOGRA39", "Offset printing on coated paper (ISO 12647-2:2004)", "cmyk");
      catalog.Add(icc, "sRGB IEC61966-2.1", "sRGB IEC61966-2.1", "sRGB colour space (IEC 61966-2-1)", "rgb");
      return catalog;
    }

    public ConformanceGroup AddGroup(string name) {
      ConformanceGroup group = new ConformanceGroup(name);
      Groups.Add(group);
      return group;
    }

    public void Add(ConformanceGroup group, string name, string identifier, string description, string colorSpace) {
      ConformanceEntry entry = new ConformanceEntry(group, name, identifier, description, colorSpace);
      group.Entries.Add(entry);
      // A repeated name replaces the earlier entry in Conditions, while the group's list keeps
      // both, so Conditions can hold fewer entries than all the groups together.
      Conditions[name] = entry;
    }

    /// <summary>
    /// A copy with its own groups and lookup table; the entries themselves are shared, as they
    /// are never changed.
    /// </summary>
    public ConformanceCatalog Clone() {
      // Rebuilding through AddGroup and Add keeps the order of groups and entries and fills the
      // copy's Conditions table the same way the original was filled.
      ConformanceCatalog copy = new ConformanceCatalog();
      foreach (ConformanceGroup group in Groups) {
        ConformanceGroup copied = copy.AddGroup(group.Name);
        foreach (ConformanceEntry entry in group.Entries) {
          copy.Add(copied, entry.Name, entry.Identifier, entry.Description, entry.ColorSpace);
        }
      }
      return copy;
    }

    internal class ConformanceGroup {
      public string Name;
      public ArrayList Entries = new ArrayList();

      public ConformanceGroup(string name) {
        Name = name;
      }
    }

    internal class ConformanceEntry {
      public ConformanceGroup Registry;
      public string Name;
      public string Identifier;
      public string Description;
      public string ColorSpace;

      public ConformanceEntry(ConformanceGroup registry, string name, string identifier, string description, string colorSpace) {
        Registry = registry;
        Name = name;
        Identifier = identifier;
        Description = description;
        ColorSpace = colorSpace;
      }
    }
  }
}
