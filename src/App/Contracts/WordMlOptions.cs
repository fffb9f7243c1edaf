/*
 * Holds the WordML conversion options and reads and writes them as attributes of a "word" config
 * element. Load parses each attribute on its own. A missing, empty or unparsable attribute leaves
 * that option at its current value, while Save writes all of them back. Child lookups go to the
 * owning node. The public properties expose the same fields, with config keys, display names and
 * categories for property editors.
 */
using System;
using App.Core;

namespace App.Contracts
{
    internal class WordMlOptions : ConfigNode {

        /// <summary>
        /// Defaults, kept when the config gives no value: bookmarks, physical page numbers,
        /// blank-page avoidance and rotation are off, links are on, scale is 1, and overlap is 0 in
        /// points.
        /// </summary>
        bool addBookmarks;

        bool usePhysicalPageNumbers;
        bool avoidBlankPages;
        double overlap;
        string overlapUnits = "pt";
        bool linksEnabled = true;
        double scale = 1;
        bool rotate;

        /// <summary>
        /// The node these options belong to; GetChild and Parent2 both use it.
        /// </summary>
        App.Core.ConfigNode owner;

		public ConverterHost Source;
        /// <summary>
        /// Last segment of the source URI, filled in by WordXmlFormat.Open before conversion.
        /// </summary>
        public string SourcePath;
		public long SourceLength;
		
        public WordMlOptions(ConfigNode owner) {
            this.owner = owner;
        }
		
		/// <summary>
		/// Also links this node to a parent options node through ParentNode.
		/// </summary>
		public WordMlOptions(ConfigNode owner, WordMlOptions parent) {
			this.owner = owner;
			this.ParentNode = parent;
		}

        /// <summary>
        /// Every child name is looked up on the owner, so this node has no children of its own.
        /// </summary>
        public override App.Core.ConfigNode GetChild(string name) {
            return owner.GetChild(name);
        }

        protected override void Load(ConfigElement element) {
            // Without a word element, Load changes nothing and every option keeps its value.
            ConfigElement _node = element.GetElement("word");
            
            if (_node != null) {
                string val = _node["bookmarks"];
                // A value that fails to parse is swallowed by the empty catch, and the option
                // keeps what it had.
                if (val != null && val.Length > 0) { try { addBookmarks = BoolConverter.ParseBool(val); } catch { } }

                val = _node["physical"];
                if (val != null && val.Length > 0) { try { usePhysicalPageNumbers = BoolConverter.ParseBool(val); } catch { } }

                val = _node["avoid-blanks"];
                if (val != null && val.Length > 0) { try { avoidBlankPages = BoolConverter.ParseBool(val); } catch { } }

                val = _node["overlap"];
                if (val != null && val.Length > 0) {
                    try { 
                        string s;
                        // ParseLength gives the number and, through s, its unit. Both are taken
                        // only when the number is not NaN, so value and unit always change
                        // together.
                        double d = BoolConverter.ParseLength(val, out s);
                        if(!double.IsNaN(d)) {
                            this.overlap = d;
                            this.overlapUnits = s;
                        }
                    } 
                    catch { }
                }

                val = _node["links"];
                if (val != null && val.Length > 0) { try { linksEnabled = BoolConverter.ParseBool(val); } catch { } }

                val = _node["scale"];
                // Any number that ParseDouble accepts is taken; no range is checked here.
                if (val != null && val.Length > 0) { try { scale = BoolConverter.ParseDouble(val); } catch { } }

                val = _node["rotate"];
                if (val != null && val.Length > 0) { try { rotate = BoolConverter.ParseBool(val); } catch { } }
            }
        }

        protected override void Save(ConfigElement element) {
            // Save always writes every attribute, so a later Load restores every option even if
            // it was never set.
            element.GetElement("word").GetAttribute("bookmarks").Value = BoolConverter.ToString(addBookmarks);
            element.GetElement("word").GetAttribute("physical").Value = BoolConverter.ToString(usePhysicalPageNumbers);
            element.GetElement("word").GetAttribute("avoid-blanks").Value = BoolConverter.ToString(avoidBlankPages);
            // Overlap is written as one length together with its unit, not as a bare number.
            element.GetElement("word").GetAttribute("overlap").Value = BoolConverter.ToString(this.overlap, this.overlapUnits);
            element.GetElement("word").GetAttribute("links").Value = BoolConverter.ToString(linksEnabled);
            element.GetElement("word").GetAttribute("scale").Value = BoolConverter.ToString(scale, 4);
            element.GetElement("word").GetAttribute("rotate").Value = BoolConverter.ToString(rotate);
        }

        [System.ComponentModel.Browsable(false)]
        public ConfigNode Parent2 {
            get { return owner; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "bookmarks", Type = ConfigurableObject.ConfigValueKind.Boolean),
        ConfigurableObject.DisplayName("Add Bookmarks"),
        System.ComponentModel.Category("WordML Options"),
        System.ComponentModel.Description("Add bookmarks to PDF")
        ]
        public bool AddBookmarks {
            get { return addBookmarks; }
            set { addBookmarks = value; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "physical", Type = ConfigurableObject.ConfigValueKind.Boolean),
        ConfigurableObject.DisplayName("Use Physical Page Numbers"),
        System.ComponentModel.Category("WordML Options"),
        System.ComponentModel.Description("Use physical page numbers")
        ]
        public bool UsePhysicalPageNumbers
        {
            get { return usePhysicalPageNumbers; }
            set { usePhysicalPageNumbers = value; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "avoid-blanks", Type = ConfigurableObject.ConfigValueKind.Boolean),
        ConfigurableObject.DisplayName("Avoid Blank Pages"),
        System.ComponentModel.Category("WordML Options"),
        System.ComponentModel.Description("Allow to avoid blank pages in document")
        ]
        public bool AvoidBlankPages
        {
            get { return avoidBlankPages; }
            set { avoidBlankPages = value; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "overlap", Type = ConfigurableObject.ConfigValueKind.Length),
        ConfigurableObject.UnitsKey("overlap.units"),
        ConfigurableObject.DisplayName("Overlap"),
        System.ComponentModel.Category("Formatting"),
        System.ComponentModel.Description("Allows to overlap page-margings for specified value."),
        System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.Repaint)
        ]
        [ConfigurableObject.Unit("px", 0.7443)]
        [ConfigurableObject.Unit("mm", 2.834645669291339)]
        [ConfigurableObject.Unit("cm", 28.346456692913385)]
        [ConfigurableObject.Unit("in", 72d)]
        [ConfigurableObject.Unit("pt", 1d)]
        public double Overlap
        {
            get { return overlap; }
            set { overlap = value; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "links", Type = ConfigurableObject.ConfigValueKind.Boolean),
        ConfigurableObject.DisplayName("Links Enabled"),
        System.ComponentModel.Category("WordML Options"),
        System.ComponentModel.Description("Makes the document's hyperlinks links of the output")
        ]
        public bool LinksEnabled
        {
            get { return linksEnabled; }
            set { linksEnabled = value; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "scale"),
        ConfigurableObject.DisplayName("Scale"),
        System.ComponentModel.Category("Formatting"),
        System.ComponentModel.Description("Scales the pages and everything on them by this factor.")
        ]
        public double Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "rotate", Type = ConfigurableObject.ConfigValueKind.Boolean),
        ConfigurableObject.DisplayName("Rotate"),
        System.ComponentModel.Category("Formatting"),
        System.ComponentModel.Description("Turns the pages a quarter turn: portrait pages become landscape and landscape portrait.")
        ]
        public bool Rotate
        {
            get { return rotate; }
            set { rotate = value; }
        }

        [
        ConfigurableObject.ConfigKey(Key = "overlap.units"),
        System.ComponentModel.Browsable(false)
        ]
        private string OverlapUnits
        {
            get { return overlapUnits; }
            set { overlapUnits = value; }
        }

    }
}
