/*
 * Declares the public events of the GroupedTreeView control and the protected methods that raise
 * the numbered property-change events. The node events report selection, actions, expansion and
 * clicks on nodes, and the drag events report drag-and-drop over nodes. The numbered
 * PropertyChangedNN events carry no data of their own. Each is tied to one property only through
 * the On...Changed raiser below that invokes it. The only state involved is the delegate field
 * behind each event, and a subscriber hears a change only if it attached before the raiser ran.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace App.Ui.Controls
{
    internal partial class GroupedTreeView : System.Windows.Forms.Control
	{
        #region Events


        #region Nodes
        /// <summary>
        /// Fires when a node is selected
        /// </summary>
        [Category("Nodes")]
        public event NodeEventHandler NodeSelected;

        /// <summary>
        /// Handlers need a method matching the NodeActionHandler delegate type, which is a
        /// different type from the NodeEventHandler used by NodeSelected and NodeExpanded.
        /// </summary>
        [Category("Nodes")]
        public event NodeActionHandler NodeAction;

        /// <summary>
        /// NodeExpanded uses the same NodeEventHandler delegate type as NodeSelected, so one method
        /// can be attached to both events.
        /// </summary>
        [Category("Nodes")]
        public event NodeEventHandler NodeExpanded;

        /// <summary>
        /// The plain EventHandler signature gives handlers only a sender and an EventArgs, so any
        /// information about which node was clicked has to be read from the control itself.
        /// </summary>
        [Category("Nodes")]
        public event EventHandler NodeClick;

        #endregion

        #region Drag And Drop
        /// <summary>
        /// Handlers receive the standard Windows Forms DragEventArgs. Its Effect property is
        /// writable, so a handler can set the allowed drop effect. All three drag events sit in the
        /// "Nodes" designer category, so the property grid lists them with the node events even
        /// though the code groups them in their own region.
        /// </summary>
        [Category("Nodes")]
        public event DragEventHandler NodeDragEnter;

        /// <summary>
        /// Has the same DragEventHandler signature as NodeDragEnter, so one method can handle
        /// enter, over and drop if it does not need to tell them apart.
        /// </summary>
        [Category("Nodes")]
        public event DragEventHandler NodeDragOver;

        /// <summary>
        /// A handler attached here receives the same DragEventArgs type as the enter and over
        /// handlers.
        /// </summary>
        [Category("Nodes")]
        public event DragEventHandler NodeDragDrop;

        #endregion

        #region  Property Bindings
        /// <summary>
        /// The numbered events carry no property name and are raised with EventArgs.Empty. The
        /// property each one reports is fixed only by the raiser that invokes it: PropertyChanged01
        /// is raised by OnVerticalScrollBarVisibilityChanged. Renaming, renumbering or swapping an
        /// event here, or in its raiser, silently changes what existing subscribers are notified
        /// about.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged01;

        /// <summary>
        /// Raised by OnHorizontalScrollBarVisibilityChanged, so subscribers to this event hear
        /// about horizontal scroll bar changes and not vertical ones.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged02;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged03;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged04;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged05;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged06;

        /// <summary>
        /// Raised by OnGroupFontChanged, which is separate from the raisers for the hot and
        /// selected group font styles (PropertyChanged30 and PropertyChanged32).
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged07;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged08;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged09;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged10;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged11;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged12;

        /// <summary>
        /// Raised by OnGroupBackColorChanged. The broader OnGroupColorsChanged raises
        /// PropertyChanged12 instead, so a subscriber needs both events to hear about every group
        /// colour raiser.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged13;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged14;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged15;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged16;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged17;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged18;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged19;

        /// <summary>
        /// Raised by OnGroupSelectedForeColorChanged, the last of the per-colour group raisers,
        /// which run from PropertyChanged13 through PropertyChanged20.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged20;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged21;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged22;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged23;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged24;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged25;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged26;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged27;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged28;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged29;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged30;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged31;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged32;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged33;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged34;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged35;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged36;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged37;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged38;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged39;

        /// <summary>
        /// Raised by OnGroupClickExpandActionChanged. The double-click variant uses
        /// PropertyChanged41, and the node-level click actions use PropertyChanged49 and
        /// PropertyChanged50.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged40;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged41;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged42;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged43;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged44;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged45;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged46;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged47;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged48;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged49;

        /// <summary>
        /// Raised by OnNodeDoubleClickExpandActionChanged, which is distinct from the group
        /// double-click setting reported through PropertyChanged41.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged50;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged51;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged52;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged53;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged54;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged55;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged56;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged57;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged58;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged59;

        /// <summary>
        /// Raised by OnIndicatorDisplayChanged.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler PropertyChanged60;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged61;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged62;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged63;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged64;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged65;

        [Category("Property Changed")]
        public event EventHandler PropertyChanged66;

        #endregion  

            #endregion // end of Events

        #region Property change raisers
        /// <summary>
        /// Every raiser follows the same pattern. It reads the event's delegate field and invokes
        /// it only when at least one handler is attached, so with no subscribers the call does
        /// nothing. Handlers get the control as sender and EventArgs.Empty, so they must read the
        /// new value from the property themselves. The methods are protected virtual, so a subclass
        /// can override them; an override that does not call the base method stops that numbered
        /// event from firing.
        /// </summary>
        protected virtual void OnVerticalScrollBarVisibilityChanged() { if (PropertyChanged01 != null) PropertyChanged01(this, EventArgs.Empty); }
        protected virtual void OnHorizontalScrollBarVisibilityChanged() { if (PropertyChanged02 != null) PropertyChanged02(this, EventArgs.Empty); }
        protected virtual void OnMouseWheelScrollingChanged() { if (PropertyChanged03 != null) PropertyChanged03(this, EventArgs.Empty); }
        /// <summary>
        /// Group selection is reported on PropertyChanged04, while node selection
        /// (OnAllowNodeSelectionChanged) uses PropertyChanged55. The two flags are never reported
        /// on the same event.
        /// </summary>
        protected virtual void OnAllowGroupSelectionChanged() { if (PropertyChanged04 != null) PropertyChanged04(this, EventArgs.Empty); }
        protected virtual void OnGroupTextRenderingHintChanged() { if (PropertyChanged05 != null) PropertyChanged05(this, EventArgs.Empty); }
        /// <summary>
        /// Reports group font changes on PropertyChanged06. A subscriber that only watches this
        /// event will not hear the separate hot and selected font-style raisers.
        /// </summary>
        protected virtual void OnGroupFontChanged() { if (PropertyChanged06 != null) PropertyChanged06(this, EventArgs.Empty); }
        /// <summary>
        /// Group edit-on-delayed-click is reported on PropertyChanged07, while the node equivalent
        /// uses PropertyChanged56.
        /// </summary>
        protected virtual void OnGroupEditOnDelayedClickChanged() { if (PropertyChanged07 != null) PropertyChanged07(this, EventArgs.Empty); }
        protected virtual void OnShowGroupArrowsChanged() { if (PropertyChanged08 != null) PropertyChanged08(this, EventArgs.Empty); }
        /// <summary>
        /// The three group child paddings (left, top, bottom) each raise their own event, 09, 10
        /// and 11. A change reported by one of them reaches only that event's subscribers.
        /// </summary>
        protected virtual void OnGroupChildLeftPaddingChanged() { if (PropertyChanged09 != null) PropertyChanged09(this, EventArgs.Empty); }
        protected virtual void OnGroupChildTopPaddingChanged() { if (PropertyChanged10 != null) PropertyChanged10(this, EventArgs.Empty); }
        protected virtual void OnGroupChildBottomPaddingChanged() { if (PropertyChanged11 != null) PropertyChanged11(this, EventArgs.Empty); }
        /// <summary>
        /// OnGroupColorsChanged raises PropertyChanged12, which is separate from the per-colour
        /// raisers below it. A subscriber to PropertyChanged12 hears nothing when only, for
        /// example, OnGroupLineColorChanged is called.
        /// </summary>
        protected virtual void OnGroupColorsChanged() { if (PropertyChanged12 != null) PropertyChanged12(this, EventArgs.Empty); }
        protected virtual void OnGroupBackColorChanged() { if (PropertyChanged13 != null) PropertyChanged13(this, EventArgs.Empty); }
        protected virtual void OnGroupForeColorChanged() { if (PropertyChanged14 != null) PropertyChanged14(this, EventArgs.Empty); }
        protected virtual void OnGroupLineColorChanged() { if (PropertyChanged15 != null) PropertyChanged15(this, EventArgs.Empty); }
        protected virtual void OnGroupHotTrackBackColorChanged() { if (PropertyChanged16 != null) PropertyChanged16(this, EventArgs.Empty); }
        protected virtual void OnGroupSelectedBackColorChanged() { if (PropertyChanged17 != null) PropertyChanged17(this, EventArgs.Empty); }
        protected virtual void OnGroupSelectedInactiveBackColorChanged() { if (PropertyChanged18 != null) PropertyChanged18(this, EventArgs.Empty); }
        protected virtual void OnGroupHotTrackForeColorChanged() { if (PropertyChanged19 != null) PropertyChanged19(this, EventArgs.Empty); }
        protected virtual void OnGroupSelectedForeColorChanged() { if (PropertyChanged20 != null) PropertyChanged20(this, EventArgs.Empty); }
        /// <summary>
        /// Group expand-on-drag-hover is reported on PropertyChanged21, while the node-level
        /// setting uses PropertyChanged59.
        /// </summary>
        protected virtual void OnGroupExpandOnDragHoverChanged() { if (PropertyChanged21 != null) PropertyChanged21(this, EventArgs.Empty); }
        protected virtual void OnImageBoxLineColorChanged() { if (PropertyChanged22 != null) PropertyChanged22(this, EventArgs.Empty); }
        protected virtual void OnImageBoxBackColorChanged() { if (PropertyChanged23 != null) PropertyChanged23(this, EventArgs.Empty); }
        protected virtual void OnImageBoxSelectedBackColorChanged() { if (PropertyChanged24 != null) PropertyChanged24(this, EventArgs.Empty); }
        protected virtual void OnImageBoxColumnBackColorChanged() { if (PropertyChanged25 != null) PropertyChanged25(this, EventArgs.Empty); }
        /// <summary>
        /// Although its name mentions the group background gradient, this raiser sits among the
        /// image box raisers and fires PropertyChanged26. The group-level gradient change is
        /// reported separately by OnGroupBackgroundGradientChanged on PropertyChanged36.
        /// </summary>
        protected virtual void OnGroupBackgroundGradientImageBoxChanged() { if (PropertyChanged26 != null) PropertyChanged26(this, EventArgs.Empty); }
        /// <summary>
        /// The image box gradient direction and colour mode (27, 28) are separate from the group
        /// gradient direction and colour mode (34, 35).
        /// </summary>
        protected virtual void OnImageBoxGradientDirectionChanged() { if (PropertyChanged27 != null) PropertyChanged27(this, EventArgs.Empty); }
        protected virtual void OnImageBoxGradientColorModeChanged() { if (PropertyChanged28 != null) PropertyChanged28(this, EventArgs.Empty); }
        protected virtual void OnGroupBordersChanged() { if (PropertyChanged29 != null) PropertyChanged29(this, EventArgs.Empty); }
        /// <summary>
        /// Each font style and its matching "Use" flag have their own events. For example, the hot
        /// style uses 30 and UseGroupHotFontStyle uses 31, so watching only one of the pair misses
        /// the other.
        /// </summary>
        protected virtual void OnGroupHotFontStyleChanged() { if (PropertyChanged30 != null) PropertyChanged30(this, EventArgs.Empty); }
        protected virtual void OnUseGroupHotFontStyleChanged() { if (PropertyChanged31 != null) PropertyChanged31(this, EventArgs.Empty); }
        protected virtual void OnGroupSelectedFontStyleChanged() { if (PropertyChanged32 != null) PropertyChanged32(this, EventArgs.Empty); }
        protected virtual void OnUseGroupSelectedFontStyleChanged() { if (PropertyChanged33 != null) PropertyChanged33(this, EventArgs.Empty); }
        protected virtual void OnGroupGradientDirectionChanged() { if (PropertyChanged34 != null) PropertyChanged34(this, EventArgs.Empty); }
        protected virtual void OnGroupGradientColorModeChanged() { if (PropertyChanged35 != null) PropertyChanged35(this, EventArgs.Empty); }
        protected virtual void OnGroupBackgroundGradientChanged() { if (PropertyChanged36 != null) PropertyChanged36(this, EventArgs.Empty); }
        /// <summary>
        /// Left padding and height padding for groups raise 37 and 38. These are distinct from the
        /// child paddings reported on 09 to 11.
        /// </summary>
        protected virtual void OnGroupLeftPaddingChanged() { if (PropertyChanged37 != null) PropertyChanged37(this, EventArgs.Empty); }
        protected virtual void OnGroupHeightPaddingChanged() { if (PropertyChanged38 != null) PropertyChanged38(this, EventArgs.Empty); }
        protected virtual void OnGroupHotTrackChanged() { if (PropertyChanged39 != null) PropertyChanged39(this, EventArgs.Empty); }
        protected virtual void OnGroupClickExpandActionChanged() { if (PropertyChanged40 != null) PropertyChanged40(this, EventArgs.Empty); }
        protected virtual void OnGroupDoubleClickExpandActionChanged() { if (PropertyChanged41 != null) PropertyChanged41(this, EventArgs.Empty); }
        /// <summary>
        /// Reported on PropertyChanged42.
        /// </summary>
        protected virtual void OnCollapseOthersOnGroupExpandChanged() { if (PropertyChanged42 != null) PropertyChanged42(this, EventArgs.Empty); }
        protected virtual void OnFillSpareSpaceChanged() { if (PropertyChanged43 != null) PropertyChanged43(this, EventArgs.Empty); }
        protected virtual void OnShowGroupImageBoxChanged() { if (PropertyChanged44 != null) PropertyChanged44(this, EventArgs.Empty); }
        /// <summary>
        /// The image box visibility and layout settings each fire their own event. The group image
        /// box uses 44, the image box column 45, the border 46, the width 47 and the gap 48.
        /// </summary>
        protected virtual void OnShowImageBoxColumnChanged() { if (PropertyChanged45 != null) PropertyChanged45(this, EventArgs.Empty); }
        protected virtual void OnShowImageBoxBorderChanged() { if (PropertyChanged46 != null) PropertyChanged46(this, EventArgs.Empty); }
        protected virtual void OnImageBoxWidthChanged() { if (PropertyChanged47 != null) PropertyChanged47(this, EventArgs.Empty); }
        protected virtual void OnImageBoxGapChanged() { if (PropertyChanged48 != null) PropertyChanged48(this, EventArgs.Empty); }
        protected virtual void OnNodeClickExpandActionChanged() { if (PropertyChanged49 != null) PropertyChanged49(this, EventArgs.Empty); }
        protected virtual void OnNodeDoubleClickExpandActionChanged() { if (PropertyChanged50 != null) PropertyChanged50(this, EventArgs.Empty); }
        protected virtual void OnFullRowSelectChanged() { if (PropertyChanged51 != null) PropertyChanged51(this, EventArgs.Empty); }
        /// <summary>
        /// Reported on PropertyChanged52.
        /// </summary>
        protected virtual void OnUpdateImmediatelyChanged() { if (PropertyChanged52 != null) PropertyChanged52(this, EventArgs.Empty); }
        protected virtual void OnShowNodeTooltipsChanged() { if (PropertyChanged53 != null) PropertyChanged53(this, EventArgs.Empty); }
        protected virtual void OnUseNodeSpecificTooltipsChanged() { if (PropertyChanged54 != null) PropertyChanged54(this, EventArgs.Empty); }
        /// <summary>
        /// Node selection permission is reported on PropertyChanged55, which is independent of
        /// group selection on PropertyChanged04.
        /// </summary>
        protected virtual void OnAllowNodeSelectionChanged() { if (PropertyChanged55 != null) PropertyChanged55(this, EventArgs.Empty); }
        protected virtual void OnNodeEditOnDelayedClickChanged() { if (PropertyChanged56 != null) PropertyChanged56(this, EventArgs.Empty); }
        /// <summary>
        /// Node label editing and node expansion permissions raise 57 and 58 respectively.
        /// </summary>
        protected virtual void OnAllowNodeLabelEditChanged() { if (PropertyChanged57 != null) PropertyChanged57(this, EventArgs.Empty); }
        protected virtual void OnAllowNodeExpansionChanged() { if (PropertyChanged58 != null) PropertyChanged58(this, EventArgs.Empty); }
        protected virtual void OnNodeExpandOnDragHoverChanged() { if (PropertyChanged59 != null) PropertyChanged59(this, EventArgs.Empty); }
        protected virtual void OnIndicatorDisplayChanged() { if (PropertyChanged60 != null) PropertyChanged60(this, EventArgs.Empty); }
        protected virtual void OnNodeVerticalGapChanged() { if (PropertyChanged61 != null) PropertyChanged61(this, EventArgs.Empty); }
        /// <summary>
        /// Minimum and maximum node height each raise their own event, 62 and 63. A change to one
        /// bound notifies only that bound's subscribers.
        /// </summary>
        protected virtual void OnMinNodeHeightChanged() { if (PropertyChanged62 != null) PropertyChanged62(this, EventArgs.Empty); }
        protected virtual void OnMaxNodeHeightChanged() { if (PropertyChanged63 != null) PropertyChanged63(this, EventArgs.Empty); }
        /// <summary>
        /// Changes to the image list are reported on PropertyChanged64, separately from the image
        /// index.
        /// </summary>
        protected virtual void OnImageListChanged() { if (PropertyChanged64 != null) PropertyChanged64(this, EventArgs.Empty); }
        /// <summary>
        /// OnImageIndexChanged fires PropertyChanged65.
        /// </summary>
        protected virtual void OnImageIndexChanged() { if (PropertyChanged65 != null) PropertyChanged65(this, EventArgs.Empty); }
        #endregion


        }
}
