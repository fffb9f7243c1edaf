using System.Collections;
using Core.Xml;
using Reader.Xml.Parsing.Elements;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// The content models of the FO elements: what may stand inside what. Get tells for a parent
	/// and a child name what passes: Text for character data, Image for graphics, Entity for
	/// another element, None for what is dropped (unknown elements, text where only elements go,
	/// elements a layout object cannot hold).
	/// </summary>
	internal class ElementLookup
	{
		private static Hashtable models;

		private static void AddModel(QualifiedName parent, params QualifiedName[] children)
		{
			Hashtable allowed = new Hashtable();
			foreach(QualifiedName child in children)
				allowed[child] = true;
			models[parent] = allowed;
		}

		public static Filter Get(QualifiedName parent, QualifiedName child)
		{
			lock(typeof(ElementLookup))
			{
				if(models == null)
				{
					models = new Hashtable();
					AddModel(FoNames.Root, FoNames.LayoutMasterSet, FoNames.Declarations, FoNames.BookmarkTree, FoNames.PageSequence, FoNames.PageSequenceWrapper);
					AddModel(FoNames.LayoutMasterSet, FoNames.SimplePageMaster, FoNames.PageSequenceMaster, FoNames.RegionReferenceElement);
					AddModel(FoNames.SimplePageMaster, FoNames.RegionBody, FoNames.RegionBefore, FoNames.RegionAfter, FoNames.RegionStart, FoNames.RegionEnd);
					AddModel(FoNames.PageSequenceMaster, FoNames.SinglePageMasterReference, FoNames.RepeatablePageMasterReference, FoNames.RepeatablePageMasterAlternatives);
					AddModel(FoNames.RepeatablePageMasterAlternatives, FoNames.ConditionalPageMasterReference);
					AddModel(FoNames.PageSequence, FoNames.Title, FoNames.StaticContent, FoNames.Flow);
				}
			}
			// Foreign content (what instream-foreign-object holds) passes as it is.
			if(parent == FoNames.InstreamForeignObject || !FoNames.IsElement(parent))
				return child == FoNames.Text ? Filter.Text : Filter.Entity;
			if(child == FoNames.Text)
			{
				if(FoNames.IsTextContainer(parent))
					return Filter.Text;
				return Filter.None;
			}
			if(!FoNames.IsElement(child))
				return Filter.None;
			Hashtable allowed = models[parent] as Hashtable;
			if(allowed != null && !allowed.ContainsKey(child))
				return Filter.None;
			if(allowed == null && (models.ContainsKey(child) || child == FoNames.ConditionalPageMasterReference || FoNames.IsRegion(child)))
				return Filter.None;
			if(child == FoNames.ExternalGraphic || child == FoNames.InstreamForeignObject)
				return Filter.Image;
			return Filter.Entity;
		}
	}
}
