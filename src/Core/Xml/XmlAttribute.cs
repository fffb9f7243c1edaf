/*
 * Abstract base for attributes held by an XmlLoader, with a label and an enabled flag;
 * constructors store their arguments, then call Initialize and, given a value, Parse.
 */
#pragma warning disable 1591

#region Using directives

using System.Windows.Forms;

#endregion


namespace Core.Xml {
    internal abstract class XmlAttribute {

        protected XmlLoader owner;
        protected string label    = "";
        protected bool   isEnabled   = true;

        public bool Enabled {
            get {
                return isEnabled;
            }
            set {
                isEnabled = value;
            }
        }

        public XmlAttribute(XmlLoader mainContainer) {
            owner = mainContainer;
            Initialize();
        }
        public XmlAttribute(XmlLoader mainContainer, string val) {
            owner = mainContainer;
            Initialize();
            Parse(val);
        }

        /// <summary>
        /// The label, or the enabled flag in the next overload, is set before Initialize, so the
        /// override sees it; both abstract calls run before any subclass constructor body.
        /// </summary>
        public XmlAttribute(XmlLoader mainContainer, string val, string name) {
            label = name;
            owner = mainContainer;
            Initialize();
            Parse(val);
        }

        public XmlAttribute(XmlLoader mainContainer, string val, bool state) {
            isEnabled    = state;
            owner = mainContainer;
            Initialize();
            Parse(val);
        }

        protected abstract void Parse(string val);

        protected abstract void Initialize();
    }
}
