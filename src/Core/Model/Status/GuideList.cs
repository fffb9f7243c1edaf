/*
 * Defines GuideList, a PresetShape subtype that adds nothing and whose constructors only forward
 * to the base class.
 */
namespace Core.Model.Status
{
    internal class GuideList : PresetShape
    {
        /// <summary>
        /// Private, so code outside this class must use the three-argument constructor.
        /// </summary>
        private GuideList() : base() 
        {
        }
        public GuideList(ElementDefinition name, StyleTarget node, AttributeParser context) : base(name, node, context) { }
    }
}
