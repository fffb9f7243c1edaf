/*
 * Parent-control designer that reports a MenuBar's Items as its associated components and never
 * draws the design-time grid.
 */
namespace App.Designers.Layout
{
    using System.Collections;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    internal class ComponentHostDesigner : ParentControlDesigner
    {
        public override ICollection AssociatedComponents
        {
            get
            {
                // Only a MenuBar reports its Items; any other control falls back to the base
                // designer's list.
                if (base.Control is MenuBar)
                {
                    return ((MenuBar) base.Control).Items;
                }
                return base.AssociatedComponents;
            }
        }

        protected override bool DrawGrid
        {
            get
            {
                // False stops the base designer painting its grid.
                return false;
            }
        }
    }
}
