/*
 * Wraps one piece of content as a caption block that renders itself through the caption bar with
 * its docking mode.
 */
namespace App.Ui.Captions
{
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    internal class ContentBlock : BlockBase
    {
        public ContentBlock()
        {
        }

        public ContentBlock(DockingMode dockingMode, Content content) : base(dockingMode, content)
        {
        }

        public ContentBlock(Restore restore, DockingMode dockingMode, Content content) : base(restore, dockingMode, content)
        {
        }

        public override void Render(CaptionBar captionBar)
        {
            ContentList n;
            // The caption bar's render call takes a list, so the single content goes into a
            // one-element list.
            n = new ContentList();
            n.Add(this.Content);
            captionBar.RenderContents(n, this.DockingMode, null);
        }
    }
}
