/*
 * Enums, delegates and interfaces for a tree view with grouped nodes and for tab controls.
 * ITabBehavior does per-node work for a GroupedTreeView: measuring, positioning, clipping,
 * drawing, mouse and drag handling, expand and collapse checks, label editing and selection.
 * ITabPainter does collection-level work such as indents, bounds and connectors. ITabRenderer
 * draws a TabHeader and reports its colors, border width and style. The remaining enums choose
 * styles, visibility, scrolling, sorting and check box kinds.
 */
namespace App.Ui.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// Within this namespace this enum hides System.Windows.Forms.CheckState, even with the using
    /// directive. The order differs from the WinForms enum, where Checked is 1 and Indeterminate is
    /// 2. An integer cast from that enum therefore turns Checked (1) into Indeterminate.
    /// </summary>
    internal enum CheckState
    {
        Unchecked,
        Indeterminate,
        Checked
    }

    internal enum RenderMode
    {
        Default,
        System,
        Manual
    }

    /// <summary>
    /// Twenty members numbered 0 to 19 in declaration order, so inserting one shifts every later
    /// value.
    /// </summary>
    internal enum BorderStyle2
    {
        None,
        Theme,
        Solid,
        Dashed,
        Dotted,
        Double,
        Groove,
        Ridge,
        Inset,
        Outset,
        RaisedInner3D,
        RaisedOuter,
        SunkenInner,
        SunkenOuter,
        Etched,
        Adjust,
        Bump,
        Flat,
        Raised,
        Sunken
    }

    internal enum BoxStyle
    {
        Flat,
        Themed,
        Classic,
        Gradient
    }

    internal enum SelectionStyle
    {
        None,
        Highlight,
        Frame
    }

    /// <summary>
    /// The tree itself is passed as the sender, typed as GroupedTreeView rather than object.
    /// </summary>
    internal delegate void NodeActionHandler(GroupedTreeView tree, NodeEventArgs e);

    /// <summary>
    /// GetBounds returns a bool and takes the rectangle by ref, so an implementation can both
    /// report an outcome and change the caller's rectangle.
    /// </summary>
    internal interface ITabRenderer
    {
        bool CanDraw(TabHeader header);
        bool GetBounds(TabHeader header, ref System.Drawing.Rectangle bounds);
        void DrawHeader(TabHeader header, int state);
        System.Drawing.Color BackColor { get; }
        System.Drawing.Color ForeColor { get; }
        int BorderWidth { get; }
        App.Ui.Rendering.VisualStyle Style { get; }
    }

    /// <summary>
    /// Members are angles in degrees in 45-degree steps, apart from None at -1. LeftToRight has no
    /// explicit value and follows None, so it is 0.
    /// </summary>
    internal enum TextAngle
    {
        None = -1,
        LeftToRight,
        Diagonal45 = 45,
        BottomToTop = 90,
        Diagonal135 = 135,
        RightToLeft = 180,
        Diagonal225 = 225,
        TopToBottom = 270,
        Diagonal315 = 315
    }

    internal enum VisualTheme
    {
        Classic,
        Flat,
        Blue,
        Silver,
        Olive,
        System,
        Light,
        Dark
    }

    /// <summary>
    /// Each side is its own bit (1, 2, 4, 8) and All is their sum, 15, so sides combine with OR;
    /// for example, Left | Top is 3. The enum has no Flags attribute, so ToString of 3 prints "3"
    /// rather than the side names.
    /// </summary>
    internal enum DockFlags
    {
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        All = 15
    }

    internal enum ButtonDisplay
    {
        Never,
        Always,
        OnHover,
        OnSelected,
        OnHoverOrSelected
    }

    /// <summary>
    /// Hides System.Windows.Forms.TabAppearance inside this namespace. Both enums number Normal,
    /// Buttons and FlatButtons 0, 1 and 2.
    /// </summary>
    internal enum TabAppearance
    {
        Normal,
        Buttons,
        FlatButtons
    }

    internal enum HeaderVisibility
    {
        Always = 0,
        Never = 1,
        MultiplePages = 2,
        Auto = 3
    }

    /// <summary>
    /// TabControl and TabPage are looked up in App.Ui.Controls before the System.Windows.Forms
    /// using directive, so a type of the same name in this namespace would take their place.
    /// </summary>
    internal delegate void TabSelectionHandler(TabControl sender, TabPage oldPage, TabPage newPage);
    internal delegate void TabDragHandler(TabControl sender, TabPage page, System.Windows.Forms.MouseEventArgs e);
    internal delegate void TabMouseHandler(TabControl sender, System.Windows.Forms.MouseEventArgs e);
    internal delegate void TabPageMovedHandler(TabControl sender, TabPage page, int newIndex);
    internal delegate void TabPageActionHandler(TabControl sender, TabPage page);

    internal enum ScrollMode
    {
        Manual,
        Automatic,
        Disabled
    }

    /// <summary>
    /// Seven of the twelve members take both the tree and a NodeCollection. PrepareFrame,
    /// FinishFrame and SizeChanged take only the tree, and PaintAfterNodes and OnNodesChanged take
    /// an ArrayList of items instead of a collection.
    /// </summary>
    internal interface ITabPainter
    {
        void PrepareFrame(GroupedTreeView tree);
        void FinishFrame(GroupedTreeView tree);
        /// <summary>
        /// The returned Indent is measured with the Graphics passed in.
        /// </summary>
        App.Ui.Rendering.Indent GetIndent(GroupedTreeView tree, NodeCollection nodes, System.Drawing.Graphics graphics);
        void SetBounds(GroupedTreeView tree, NodeCollection nodes, System.Drawing.Rectangle bounds);
        bool IntersectsWith(GroupedTreeView tree, NodeCollection nodes, System.Drawing.Rectangle area);
        void DrawConnectors(GroupedTreeView tree, NodeCollection nodes, System.Drawing.Graphics graphics, System.Drawing.Rectangle clip, bool focused);
        bool MouseDown(GroupedTreeView tree, NodeCollection nodes, TreeNodeItem node, System.Windows.Forms.MouseButtons buttons, System.Drawing.Point point);
        bool ShouldIgnoreClick(GroupedTreeView tree, NodeCollection nodes, TreeNodeItem node, System.Drawing.Point point);
        void CollapseLevel(GroupedTreeView tree, NodeCollection nodes);
        void SizeChanged(GroupedTreeView tree);
        void PaintAfterNodes(GroupedTreeView tree, System.Drawing.Graphics graphics, System.Collections.ArrayList items);
        void OnNodesChanged(GroupedTreeView tree, System.Collections.ArrayList items);
    }

    internal enum IndentStyle
    {
        None,
        RootOnly,
        AllLevels,
        Grouped
    }

    internal enum LineStyle
    {
        Solid,
        Dot,
        Dash
    }

    /// <summary>
    /// Because None is -1, Circle is 0 and each later member counts up by one, ending with Custom
    /// at 38. A default field is therefore Circle, not None.
    /// </summary>
    internal enum TickMark
    {
        None = -1,
        Circle,
        FilledCircle,
        Square,
        FilledSquare,
        Diamond,
        FilledDiamond,
        TriangleUp,
        TriangleDown,
        TriangleLeft,
        TriangleRight,
        Star,
        FilledStar,
        Plus,
        Minus,
        Cross,
        ArrowUp,
        ArrowDown,
        ArrowLeft,
        ArrowRight,
        Flag,
        Pin,
        Bell,
        Clock,
        Lock,
        Unlock,
        Key,
        Heart,
        Bookmark,
        Note,
        Question,
        Tick,
        Info,
        Exclamation,
        Stop,
        Error,
        Help,
        Ok,
        Cancel,
        Custom
    }

    internal enum ConnectorMode
    {
        Never,
        RootOnly,
        ChildrenOnly,
        Everywhere
    }

    /// <summary>
    /// Every member takes the GroupedTreeView first, so one implementation can serve several trees.
    /// Most members also take the TreeNodeItem concerned. OnAttached, OnDetached, SizeChanged,
    /// GetNodeAt, DrawOverlay and OnNodeListChanged do not.
    /// </summary>
    internal interface ITabBehavior
    {
        void OnAttached(GroupedTreeView tree);
        void OnDetached(GroupedTreeView tree);
        System.Drawing.Size MeasureNode(GroupedTreeView tree, TreeNodeItem node, System.Drawing.Graphics graphics);
        System.Drawing.Rectangle PositionNode(GroupedTreeView tree, TreeNodeItem node, System.Drawing.Point location);
        void SetClipBounds(GroupedTreeView tree, TreeNodeItem node, System.Drawing.Rectangle bounds);
        bool IntersectsWith(GroupedTreeView tree, TreeNodeItem node, System.Drawing.Rectangle area, bool includeChildren);
        /// <summary>
        /// offsetX and offsetY are passed alongside the clip rectangle for positioning the drawing.
        /// </summary>
        void DrawNode(GroupedTreeView tree, TreeNodeItem node, System.Drawing.Graphics graphics, System.Drawing.Rectangle clip, int offsetX, int offsetY);
        bool MouseDown(GroupedTreeView tree, TreeNodeItem node, System.Windows.Forms.MouseButtons buttons, System.Drawing.Point point);
        bool MouseUp(GroupedTreeView tree, TreeNodeItem node, System.Windows.Forms.MouseButtons buttons, System.Drawing.Point point);
        bool HandleClick(GroupedTreeView tree, TreeNodeItem node, System.Drawing.Point point);
        void OnNodeCollapsed(GroupedTreeView tree, TreeNodeItem node);
        void OnNodeHidden(GroupedTreeView tree, TreeNodeItem node);
        void OnNodeSelectableChanged(GroupedTreeView tree, TreeNodeItem node);
        void UncheckSiblings(GroupedTreeView tree, TreeNodeItem node);
        void OnNodeChanged(GroupedTreeView tree, TreeNodeItem node);
        bool CanStartDrag(GroupedTreeView tree, TreeNodeItem node);
        bool CanCollapse(GroupedTreeView tree, TreeNodeItem node, bool all, bool userInitiated);
        bool CanExpand(GroupedTreeView tree, TreeNodeItem node, bool all, bool userInitiated);
        bool AllowsLabelEdit(GroupedTreeView tree, TreeNodeItem node);
        bool CanSelect(GroupedTreeView tree, TreeNodeItem node);
        void ResizeLabelEditor(GroupedTreeView tree, TreeNodeItem node);
        void SizeChanged(GroupedTreeView tree);
        TreeNodeItem GetNodeAt(GroupedTreeView tree, System.Drawing.Point point);
        void DragEnter(GroupedTreeView tree, TreeNodeItem node, System.Windows.Forms.DragEventArgs e);
        void DragOver(GroupedTreeView tree, TreeNodeItem node, System.Windows.Forms.DragEventArgs e);
        void DragLeave(GroupedTreeView tree, TreeNodeItem node);
        void DragDrop(GroupedTreeView tree, TreeNodeItem node, System.Windows.Forms.DragEventArgs e);
        void AutoExpandNode(GroupedTreeView tree, TreeNodeItem node);
        void DrawOverlay(GroupedTreeView tree, System.Drawing.Graphics graphics, System.Collections.ArrayList items);
        void OnNodeListChanged(GroupedTreeView tree, System.Collections.ArrayList items);
        System.Drawing.Font GetNodeFont(GroupedTreeView tree, TreeNodeItem node);
        System.Drawing.Rectangle GetTextBounds(GroupedTreeView tree, TreeNodeItem node);
    }

    /// <summary>
    /// The five names here match the first five of CheckBoxKind with the same values 0 to 4, so
    /// those convert between the two by cast. Inherit (5) has no counterpart here.
    /// </summary>
    internal enum CheckHitArea
    {
        None,
        CheckBox,
        RadioButton,
        Image,
        ThreeState
    }

    internal enum CheckBoxKind
    {
        None,
        CheckBox,
        RadioButton,
        Image,
        ThreeState,
        Inherit
    }

    internal enum ClickAction
    {
        None,
        Expand,
        Toggle
    }

    internal enum GroupColorStyle
    {
        None,
        Solid,
        Gradient,
        ControlProperties
    }

    internal enum ViewStyle
    {
        Tree,
        Explorer,
        Outlook,
        Grouped,
        Alternate,
        Office,
        Flat,
        List
    }

    internal enum ViewControllerKind
    {
        Default,
        Alternate
    }

    internal enum ScrollBarVisibility
    {
        Never,
        Always,
        WhenNeeded
    }

    internal enum MeasureUnit
    {
        Pixel,
        Node
    }

    internal enum GradientColorMode
    {
        Solid,
        LightToDark,
        DarkToLight,
        Custom,
        Themed,
        VeryLightToColor,
        Flat2,
        Raised2,
        Sunken2,
        LightFlat,
        Etched2
    }

    internal enum GroupBorderStyle
    {
        None,
        Line,
        Box,
        Rounded,
        AllEdges
    }

    /// <summary>
    /// Each of these handlers takes the tree as its first argument. NodeEventHandler receives the
    /// node and the WinForms DragEventArgs directly instead of a single event-args object.
    /// </summary>
    internal delegate void NodeActionHandler2(GroupedTreeView tree, NodeCancelEventArgs e);
    internal delegate void NodeChangeHandler(GroupedTreeView tree, LabelEditEventArgs e);
    internal delegate void NodeCheckEventHandler(GroupedTreeView tree, NodeDragEventArgs e);
    internal delegate void NodeEventHandler(GroupedTreeView tree, TreeNodeItem node, System.Windows.Forms.DragEventArgs e);

    /// <summary>
    /// Hides System.Windows.Forms.SortOrder inside this namespace. Both number None, Ascending and
    /// Descending 0, 1 and 2.
    /// </summary>
    internal enum SortOrder
    {
        None,
        Ascending,
        Descending
    }
}
