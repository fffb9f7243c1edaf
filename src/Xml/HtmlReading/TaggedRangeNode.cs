/*
 * A range node for HTML reading that adds no behaviour of its own to its base class, only a
 * constructor taking tags instead of a definition.
 */
using System.Xml;
using System.Windows.Forms;

using Publishing;

namespace Xml.HtmlReading {
	internal class TaggedRangeNode : Core.Model.RangeNodeBase {
		#region Konstruktoren
		public TaggedRangeNode(Core.Model.ElementDefinition definition, Core.Model.StyleTarget target, Core.Model.AttributeParser parser) : base(definition, target, parser) { }
		/// <summary>
		/// Wraps both tags and the name in an ElementDefinition, then defers to the first
		/// constructor.
		/// </summary>
		public TaggedRangeNode(Tag openingTag, Tag closingTag, string name, Core.Model.StyleTarget target, Core.Model.AttributeParser parser) : this(new Core.Model.ElementDefinition(openingTag, closingTag, name), target, parser) { }
		#endregion Konstruktoren / Instanzieren
	}
}
