namespace Core.Model.Status
{
    internal class GuideList : PresetShape
    {
        /// <summary>
        /// Private, so other code must supply name, node and context.
        /// </summary>
        private GuideList() : base() 
        {
        }
        public GuideList(AttributeName name, ElementNode node, ParseContext context) : base(name, node, context) { }
    }
}
