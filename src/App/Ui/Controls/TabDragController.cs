/*
 * Turns a tab drag over a DockHost into a docking action. The constructor builds a list of Target
 * objects in screen coordinates: four outer strips for the host, plus merge and side-insert areas
 * for each content. MouseMove finds the target under the pointer, sets the cursor, and keeps one
 * frame indicator drawn. Exit removes that indicator and applies the last target's action to the
 * source. All targets are built once, at construction, so layout changes made during the drag are
 * not seen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
    /// <summary>
    /// Container for single target area.
    /// </summary>
    internal class Target
    {
        /// <summary>
        /// Bounds is the rectangle the target was built for and HitArea is the rectangle outlined
        /// as its indicator; they differ for the outer and header targets.
        /// </summary>
        private Rectangle bounds;
        private Rectangle hitArea;
        private DockContent owner;
        private DropAction action;

        // Enum defining the single targets
        public enum DropAction
        {
            Merge,      // Single Page
            DockLeft,      // Dock Left
            DockRight,      // Dock Right
            DockTop,      // Dock Top
            DockBottom,      // Dock Bottom
            OuterLeft,   // Window Left 
            OuterRight,  // Window Right
            OuterTop,    // Window Top
            OuterBottom // Window Bottom
        }

        /// <summary>
        /// Only stores the values; no check is made that hitArea contains bounds.
        /// </summary>
        public Target(Rectangle bounds, Rectangle hitArea, DockContent owner, DropAction action)
        {
            this.bounds = bounds;
            this.hitArea = hitArea;
            this.owner = owner;
            this.action = action;
        }
        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
        }

        public Rectangle HitArea
        {
            get
            {
                return hitArea;
            }
        }

        public DockContent Owner
        {
            get
            {
                return owner;
            }
        }

        public DropAction Action
        {
            get
            {
                return action;
            }
        }
    }

    /// <summary>
    /// One instance serves one drag and must be used in order: MouseMove calls while moving, then
    /// Exit (or ClearHighlight) once the drag ends.
    /// </summary>
    internal class TabDragController
    {
        /// <summary>
        /// Thickness of the indicator frame drawn around a target's HitArea.
        /// </summary>
        private const int FrameWidth = 4;
        /// <summary>
        /// Thickness in pixels of the outer strips along each side of the host.
        /// </summary>
        private const int EdgeWidth = 4;
        /// <summary>
        /// Shared by every controller, so the cursors are loaded once by the static constructor.
        /// </summary>
        private static System.Windows.Forms.Cursor validCursor;
        private static System.Windows.Forms.Cursor invalidCursor;
        private DockHost host;
        private DockContent source;
        private TabControl tabControl;
        private Target currentTarget;
        private DropTargetList targets;

        /// <summary>
        /// Loads both cursors from embedded resources.
        /// </summary>
        static TabDragController()
        {
            // Load up the tabbed document view cursors
            validCursor = CursorLoader.LoadCursor(typeof(DockHost), "Crownwood.DotNetMagic.Resources.TabbedValid.cur");
            invalidCursor = CursorLoader.LoadCursor(typeof(DockHost), "Crownwood.DotNetMagic.Resources.TabbedInvalid.cur");
        }

        public TabDragController(DockHost host, DockContent source, TabControl tabControl)
        {
            this.host = host;
            this.source = source;
            this.tabControl = tabControl;
            // No target is under the pointer yet, so no indicator is drawn.
            currentTarget = null;

            // Create the collection to hold all the targets
            targets = new DropTargetList();

            // Create target that uses the entire form
            CreateFormTargets(host, source);

            // Process each tab page for insert targets
            for (DockContent content = host.FirstContent(); content != null; content = host.NextContent(content))
            {
                // Create the targets for this page
                CreatePageTargets(content);
            }
        }

        /// <summary>
        /// Only the cursor is set on every move. The frame is redrawn only when the target changes,
        /// because drawing the same rectangle again removes it, as the comments below rely on.
        /// </summary>
        public void MouseMove(Point mousePos)
        {
            // Null means the pointer is over no drop area; the invalid cursor is then shown and
            // any old indicator removed.
            Target target = targets.Contains(mousePos);

            if (target != null)
            {
                tabControl.Cursor = validCursor;
            }
            else
            {
                tabControl.Cursor = invalidCursor;
            }

            // Has target changed?
            if (target != currentTarget)
            {
                // Remove old indicator
                if (currentTarget != null)
                {
                    App.Ui.Rendering.FrameRenderer.DrawFrame(currentTarget.HitArea, FrameWidth);
                }
                // Display new indicator
                if (target != null)
                {
                    App.Ui.Rendering.FrameRenderer.DrawFrame(target.HitArea, FrameWidth);
                }
                // Update target
                currentTarget = target;
            }
        }

        /// <summary>
        /// Runs the chosen action once the drag ends. With no current target it only clears the
        /// indicator.
        /// </summary>
        public void Exit()
        {
            // Remove all indicators
            ClearHighlight();

            // Target defined?
            if (currentTarget != null)
            {
                // Perform action depending on target value
                switch (currentTarget.Action)
                {
                    // Merge moves the source's pages into the owner.
                    case Target.DropAction.Merge:
                        source.MergeInto(currentTarget.Owner);
                        break;
                    // For the side inserts the owner receives the source; the flag is true for
                    // left and top and false for right and bottom.
                    case Target.DropAction.DockLeft:
                        currentTarget.Owner.InsertHorizontal(source, true);
                        break;
                    case Target.DropAction.DockRight:
                        currentTarget.Owner.InsertHorizontal(source, false);
                        break;
                    case Target.DropAction.DockTop:
                        currentTarget.Owner.InsertVertical(source, true);
                        break;
                    case Target.DropAction.DockBottom:
                        currentTarget.Owner.InsertVertical(source, false);
                        break;
                    // Outer targets act only on the source. Their Owner is the source anyway, as
                    // CreateFormTargets is passed it.
                    case Target.DropAction.OuterLeft:
                        source.DockOuterHorizontal(true);
                        break;
                    case Target.DropAction.OuterRight:
                        source.DockOuterHorizontal(false);
                        break;
                    case Target.DropAction.OuterTop:
                        source.DockOuterVertical(true);
                        break;
                    case Target.DropAction.OuterBottom:
                        source.DockOuterVertical(false);
                        break;
                }

                // Make sure source has selection
                host.ActiveContent.EnsureSelection();
            }
        }

        /// <summary>
        /// Draws the current frame a second time to remove it, but keeps currentTarget, so Exit can
        /// still act on it.
        /// </summary>
        public void ClearHighlight()
        {
            if (currentTarget != null)
            {
                App.Ui.Rendering.FrameRenderer.DrawFrame(currentTarget.HitArea, FrameWidth);
            }
        }

        /// <summary>
        /// For a client width of 900, thirdWidth is 300. leftArea then spans X to X+300 and
        /// rightArea starts at Right-300. Integer division leaves any remainder in the middle
        /// third: a width of 100 gives 33, 34 and 33.
        /// </summary>
        private void CreateFormTargets(DockHost host, DockContent content)
        {
            // Get bounds of entire form
            Rectangle formBounds = host.RectangleToScreen(host.ClientRectangle);

            // Define the available targets
            int thirdWidth = formBounds.Width / 3;
            int thirdHeight = formBounds.Height / 3;

            // Defines areas on left or right of form
            Rectangle leftArea = new Rectangle(formBounds.X, formBounds.Y, thirdWidth, formBounds.Height);
            Rectangle rightArea = new Rectangle(formBounds.Right - thirdWidth, formBounds.Y, thirdWidth, formBounds.Height);

            // Defines areas on top or bottom of form
            Rectangle topArea = new Rectangle(formBounds.X, formBounds.Y, formBounds.Width, thirdHeight);
            Rectangle bottomArea = new Rectangle(formBounds.X, formBounds.Bottom - thirdHeight, formBounds.Width, thirdHeight);

            // Defines thin areas along the edge of the form
            Rectangle leftEdge = new Rectangle(formBounds.X, formBounds.Y, EdgeWidth, formBounds.Height);
            Rectangle rightEdge = new Rectangle(formBounds.Right - EdgeWidth, formBounds.Y, EdgeWidth, formBounds.Height);

            Rectangle topEdge = new Rectangle(formBounds.X, formBounds.Y, formBounds.Width, EdgeWidth);
            Rectangle bottomEdge = new Rectangle(formBounds.X, formBounds.Bottom - EdgeWidth, formBounds.Width, EdgeWidth);

            // Add to collection of targets
            targets.Add(new Target(leftEdge, leftArea, content, Target.DropAction.OuterLeft));
            targets.Add(new Target(rightEdge, rightArea, content, Target.DropAction.OuterRight));
            targets.Add(new Target(topEdge, topArea, content, Target.DropAction.OuterTop));
            targets.Add(new Target(bottomEdge, bottomArea, content, Target.DropAction.OuterBottom));
        }

        /// <summary>
        /// Adds up to six targets for one content. These are a header merge and four side inserts,
        /// plus a whole-page merge when the content is another page that accepts drops.
        /// </summary>
        private void CreatePageTargets(DockContent content)
        {
            // Access as a tab control
            TabControl pageControl = content.ContentControl as TabControl;

            // Get dimensions of this page
            Rectangle pageBounds = pageControl.RectangleToScreen(pageControl.ClientRectangle); ;

            // Not the same as the source window and can accept drops?
            if ((content != source) && content.AllowDrop)
            {
                // Allow a dock over the entire window
                Rectangle headerBounds = pageControl.RectangleToScreen(pageControl.HeaderRectangle);
                // The header strip is the target and the indicator outlines the whole page. This
                // merge is added before the side inserts.
                targets.Add(new Target(headerBounds, pageBounds, content, Target.DropAction.Merge));
            }

            // Different styles of insert depending on source
            if ((content != source) || ((content == source) && (source.TabPages.Count > 1)))
            {
                // Define the available targets
                int thirdWidth = pageBounds.Width / 3;
                int thirdHeight = pageBounds.Height / 3;

                Rectangle left = new Rectangle(pageBounds.X, pageBounds.Y, thirdWidth, pageBounds.Height);
                Rectangle right = new Rectangle(pageBounds.Right - thirdWidth, pageBounds.Y, thirdWidth, pageBounds.Height);
                Rectangle top = new Rectangle(pageBounds.X, pageBounds.Y, pageBounds.Width, thirdHeight);
                Rectangle bottom = new Rectangle(pageBounds.X, pageBounds.Bottom - thirdHeight, pageBounds.Width, thirdHeight);

                // Add to collection of targets
                targets.Add(new Target(left, left, content, Target.DropAction.DockLeft));
                targets.Add(new Target(right, right, content, Target.DropAction.DockRight));
                targets.Add(new Target(top, top, content, Target.DropAction.DockTop));
                targets.Add(new Target(bottom, bottom, content, Target.DropAction.DockBottom));
            }

            // Allow a window insert over the entire window
            if ((content != source) && content.AllowDrop)
            {
                // Covers the whole page as the merge target; it is added last, after the side
                // areas that lie inside it.
                targets.Add(new Target(pageBounds, pageBounds, content, Target.DropAction.Merge));
            }
        }

        /// <summary>
        /// Draws a frame of the same 4-pixel width as FrameWidth, for callers outside the
        /// controller.
        /// </summary>
        static internal void DrawFrame(System.Drawing.Rectangle rect)
        {
            App.Ui.Rendering.FrameRenderer.DrawFrame(rect, 4);
        }
    }
}
