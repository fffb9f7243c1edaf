using System.ComponentModel;
using System.Drawing;

using App.Ui.Rendering;

namespace App.Controls.Commands
{
    ///<summary>
    ///A command item that only reserves space and draws a separator between neighbouring items.
    ///</summary>
    [ToolboxItem(false)]
    internal class SpacerItem : CommandBase
    {
        public SpacerItem() : base(false, false)
        {
        }

        ///<summary>
        ///A spacer does nothing when activated.
        ///</summary>
        public override void Activate()
        {
        }

        ///<summary>
        ///Gets the size of the spacer for the visual style of the owner.
        ///</summary>
        ///<param name="graphic">The Graphics surface.</param>
        ///<param name="standAloneBox">The style of the owner.</param>
        ///<param name="focus">Whether the owner is focused.</param>
        ///<returns>The spacer size; otherwise Size.Empty for an unknown visual style.</returns>
        public override Size Measure(Graphics graphic, IChildStyle standAloneBox, bool focus)
        {
            switch (standAloneBox.Style)
            {
                case VisualStyle.Flat2:
                    // Width and height are always equal, so Flat2 reserves a 4 by 4 gap.
                    return new Size(_Small, _Small);    // Small size.

                case VisualStyle.Office2003:
                    return new Size(_ExtraLarge, _ExtraLarge);  // Extra large size.

                case VisualStyle.Standard:
                    return new Size(_Medium, _Medium);  // Medium size.
            }

            return Size.Empty;
        }

        ///<summary>
        ///Draws the separator.
        ///</summary>
        ///<param name="graphic">The Graphics surface.</param>
        ///<param name="standAloneBox">The style of the owner.</param>
        ///<param name="adornment">The bounds to draw in.</param>
        ///<param name="state">The state of the item.</param>
        ///<param name="focus">Whether the owner is focused.</param>
        public override void Draw(Graphics graphic, IChildStyle standAloneBox, Rectangle adornment, ItemState state, bool focus)
        {
            // State and focus are ignored, so the separator looks the same in every item state.
            MenuPainter.DrawSeparator(graphic, standAloneBox.Style, standAloneBox.ButtonOrientation, adornment, standAloneBox.SeparatorDarkColor, standAloneBox.SeparatorLightColor);
        }

        ///<summary>
        ///Creates a copy of the spacer item.
        ///</summary>
        ///<returns>A copy of the SpacerItem object.</returns>
        public override object Clone()
        {
            SpacerItem culture = new SpacerItem();
            Original = this;
            // SpacerItem has no instance fields of its own, so copying the base state is all the
            // copy needs.
            culture.CopyFrom(this);
            return culture;
        }

        /// <summary>
        /// Gap sizes rise from Flat2 (4) through Standard (5) to Office2003 (6). They are static,
        /// so a change here affects every spacer.
        /// </summary>
        private static readonly int _Small = 4;
        private static readonly int _Medium = 5;
        private static readonly int _ExtraLarge = 6;
    }
}
