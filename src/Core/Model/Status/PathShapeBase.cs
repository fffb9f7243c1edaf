/*
 * Rendering first calls the overridable PrepareLayer hook, then the inherited PresetShape
 * rendering; construction and binding only defer to the base class.
 */
namespace Core.Model.Status {
    class PathShapeBase : PresetShape {
        /// <summary>
        /// Empty by default; an override runs just before each base render call.
        /// </summary>
        public virtual void PrepareLayer() {
        }
        public PathShapeBase(ElementDefinition name, StyleTarget node, AttributeParser context) : base(name, node, context) {
        }
        public override void Render(App.Drawing.Document.DrawingContext drawingContext) {
            this.PrepareLayer();
            base.Render(drawingContext);
        }
        internal override void Bind() {
            base.Bind();
        }
    }
}
