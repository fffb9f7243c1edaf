using System.Xml;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// fo:region-name-specifier: a reference to a region by its region-name-reference. Default
	/// refers to no region (an empty name).
	/// </summary>
	internal class RegionReference : FoElement
	{
		public static readonly RegionReference Default = new RegionReference(FoNames.RegionReferenceElement, null, null, null);

		public RegionReference(QualifiedName name, IXmlElement parent, ElementContext context, IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo)
		{
		}

		public QualifiedName RegionName
		{
			get { return ((MasterReference)this[FoNames.RegionNameReference]).Key; }
		}
	}
}
