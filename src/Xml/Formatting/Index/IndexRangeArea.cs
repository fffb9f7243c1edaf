/*
 * Places fo:index-range-begin and fo:index-range-end markers in the flow as zero-size nodes that
 * draw nothing. It also records the ranges they mark in the formatting state's per-key index range
 * tables. Format gives the node an empty box and stores an offset that ISplittable.Offset reads
 * back. Flow, when not repeated, opens a range under the begin element's id or closes one found
 * through the end element's ref-id, logging a warning for cases it cannot match, then hands off to
 * FlowHelper.Flow. Process runs that Flow with repeated false the first time and true afterwards,
 * so repeated Process calls on one instance record the range once. Most text and splitting members
 * are empty or return fixed values, so line breaking sees the marker as a blank, unbreakable
 * piece.
 */
namespace Xml.Formatting.Index {
    using App.Core;
    using App.Drawing.Charting;
    using App.Xml.Formatting.PageLayout;
    using Reader.Unicode;
    using Reader.Xml.Parsing;
    using Reader.Xml.Parsing.Elements;
    using Core.Xml;
    using App.Drawing.Document;
    using System.Collections;
    using Xml.Layout.Blocks;
    using Xml.Layout.Formatting;
    using Xml.Layout.Spans;
    
    class IndexRangeArea : ITextNode, ISplittable, FlowNode {
        /// <summary>
        /// Parent in the flow tree; it supplies the direction for Edges_, for the empty box and for
        /// the Direction property, and FlowNode.Parent can replace it.
        /// </summary>
        private FlowNode Parent_;
        private BlockLayout Layout_;
        private RegionSet Edges_;
        private LayoutBox Box_;
        private FoElement FO;
        /// <summary>
        /// Written by Format and by the ISplittable.Offset setter; stays 0 until one of them runs.
        /// </summary>
        private double Offset_ = 0;
        /// <summary>
        /// Copied from the context in Format and null until then; ITextNode.Characters returns it
        /// as is.
        /// </summary>
        private CharacterBuffer Characters_;
        /// <summary>
        /// Kept so Process can build a fresh ContentContext for its Flow call.
        /// </summary>
        private FormattingState State_;
        /// <summary>
        /// False until the first Process call, and passed as the repeated flag, so only the first
        /// Process call records the range.
        /// </summary>
        private bool Flowed_;
        /// <summary>
        /// The layout, the edge set in the parent's current direction and an empty box are all
        /// created here, before any Format call.
        /// </summary>
        public IndexRangeArea(FlowNode parent, FoElement element, FormattingState state) {
            Parent_ = parent;
            FO = element;
            State_ = state;
            Layout_ = new BlockLayout(this, state);
            Edges_ = new RegionSet(Parent_.Direction);
            Box_ = LayoutBox.CreateEmpty();
        }
        /// <summary>
        /// Takes the formatting state from context.State and passes the parent first, unlike its
        /// own parameter order.
        /// </summary>
        public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context) {
            return new IndexRangeArea(parent, element, context.State);
        }
        
        FlowNode FlowNode.Parent  {
            get {
                return Parent_;
            }
            set {
                Parent_ = value;
            }
        }
        
        INodeTraits FlowNode.Traits  {
            get {
                return Placements.Normal;
            }
        }
        
        /// <summary>
        /// Reports the node kind as an anchor for both element names; ElementName gives the actual
        /// element name, which Flow switches on.
        /// </summary>
        QualifiedName FlowNode.Name  {
            get {
                return NodeKinds.Anchor;
            }
        }
        
        public QualifiedName ElementName  {
            get {
                return FO.Name;
            }
        }
        
        /// <summary>
        /// Follows the parent, so reassigning Parent changes it, while Edges_ keeps the direction
        /// the parent had at construction.
        /// </summary>
        BidiDirection FlowNode.Direction  {
            get {
                return Parent_.Direction;
            }
        }
        
        bool FlowNode.IsAnonymous {
            get {
                return false;
            }
        }
        
        bool FlowNode.IsFinal {
            get {
                return false;
            }
        }

        
        /// <summary>
        /// Both line-edge flags are fixed true, whatever the marker's position in a line.
        /// </summary>
        bool FlowNode.AtLineStart {
            get {
                return true;
            }
        }
        
        bool FlowNode.AtLineEnd {
            get {
                return true;
            }
        }
        
        RegionSet FlowNode.Edges {
            get {
                return Edges_;
            }
        }
        
        FormattingContext FlowNode.StartBox {
            get {
                return Box_.StartBox;
            }
        }
        
        FormattingContext FlowNode.Box {
            get {
                return Box_.Box;
            }
        }
        
        LayoutBox FlowNode.LayoutBox {
            get {
                return Box_;
            }
        }
        
        FoElement FlowNode.SourceElement {
            get {
                return FO;
            }
        }
        
        /// <summary>
        /// Returns the same value as FlowNode.Box.
        /// </summary>
        FormattingContext FlowNode.ContentBox {
            get {
                return Box_.Box;
            }
        }
        
        BlockLayout FlowNode.LayoutContext {
            get {
                return Layout_;
            }
        }
        
        /// <summary>
        /// Position creation is left to the element itself.
        /// </summary>
        BlockObject FlowNode.GetPosition(ContentContext context, BlockObject parent) {
            return FO.CreatePosition(context, parent);
        }
        
        /// <summary>
        /// Marks the block as carrying an index range, then sets the empty box and the offset; it
        /// always reports true with a complete status.
        /// </summary>
        FormatResult FlowNode.Format(ContentContext context, BlockObject block) {
            (block as IndexRangeObject).HasIndexRange = true;
            Characters_ = context.Characters;
            // The marker's box is empty: it takes no room where the range sits.
            Box_.SetBox(FormattingContext.Create(Parent_.Direction, 0, 0, 0, 0), this);
            // The offset records the current position plus the minimum extent. For example, Add 12
            // and a minimum extent of 3 store 15, which ISplittable.Offset returns later.
            // Between blocks there is no line: the offset is 0.
            Offset_ = context.Current == null ? 0 : (context.Current.Add + context.Current.Space.Minimum);
            return FormatResult.Create(true, FormatStatus.Complete);
        }
        
        /// <summary>
        /// On a repeated call only FlowHelper.Flow runs; otherwise the element name picks the
        /// branch, and other names pass through the switch with no effect.
        /// </summary>
        bool FlowNode.Flow(ContentContext context, bool repeated) {
            Info.IndexRangeInfo indexRangeCountInfo;
            MasterReference idAttribute;
            Info.IndexRangeInfo indexRangeCountInfoRefId;
            MasterReference refIdAttribute;
            FoElement refIdNode;
            StringProperty refIdNodeIndexKeyAttribute;
            StringProperty indexKey;
            if (!repeated) {
                switch (FO.Name.Name) {
                        case "index-range-begin":
                            // Each lookup yields null when the element has no attributes or the
                            // value has another type, and both null cases are handled below.
                            indexKey = (FO.Attributes == null ? null : FO.Attributes[FoNames.IndexKey] as StringProperty);
                            idAttribute = (FO.Attributes == null ? null : FO.Attributes[FoNames.Id] as MasterReference);
                            if (((indexKey != null) 
                                        && (idAttribute != null))) {
                                // Ranges are grouped per index key, and within a key open ranges
                                // are keyed by the id's string form; a begin with index-key k and
                                // id r1 adds entry r1 to the table for k.
                                indexRangeCountInfo = context.State.IndexRanges[indexKey.Value];
                        // A second begin with the same key and id while the first is still open
                        // only logs a warning, and the first entry is kept.
                        if ((!indexRangeCountInfo.OpenRanges.Contains(idAttribute.ToString()))) {
                            indexRangeCountInfo.OpenRanges.Add(idAttribute.ToString(), new Info.Index(context, FO));
                        }
                        else {
                            context.State.Log.Entries.Add(new Warning("Opening non-closed index range.", "FO", ElementInfo.Create(FO)));
                        }
                    }
                    else {
                        // Missing id and missing key are reported separately, so a begin lacking
                        // both logs two warnings and records nothing.
                        if ((idAttribute == null)) {
                            context.State.Log.Entries.Add(new Warning("Unspecified id.", "FO", ElementInfo.Create(FO)));
                        }
                        if ((indexKey == null)) {
                            context.State.Log.Entries.Add(new Warning("Unspecified index-key", "FO", ElementInfo.Create(FO)));
                        }
                    }
                    break;
                        case "index-range-end":
                            refIdAttribute = (FO.Attributes == null ? null : FO.Attributes[FoNames.RefId] as MasterReference);
                            if ((refIdAttribute != null)) {
                                // The end finds its begin element through ref-id; the begin's
                                // index key, not the end's, selects the table.
                                refIdNode = (context.State.Factory.ElementsById[refIdAttribute.ToString()] as FoElement);
                                // If the referenced element is absent, is not an
                                // index-range-begin, or has no index-key, the end is dropped
                                // without a warning.
                                if (((refIdNode != null) 
                                            && (refIdNode.Name.Name == "index-range-begin"))) {
                                    refIdNodeIndexKeyAttribute = (refIdNode[FoNames.IndexKey] as StringProperty);
                                    if ((refIdNodeIndexKeyAttribute != null)) {
                                        indexRangeCountInfoRefId = context.State.IndexRanges[refIdNodeIndexKeyAttribute.Value];
                                        // Only a range still open under the same id is closed: Add
                                        // receives the stored begin entry, a new entry for this
                                        // end, and the local name of the ref-id's key.
                                        if (indexRangeCountInfoRefId.OpenRanges.Contains(refIdAttribute.ToString())) {
                                            indexRangeCountInfoRefId.Add(((Info.Index)(indexRangeCountInfoRefId.OpenRanges[refIdAttribute.ToString()])), new Info.Index(context, FO), refIdAttribute.Key.Name);
                                        }
                                        else {
                                            // Reached, for example, when this end is flowed before
                                            // its begin has been flowed.
                                            context.State.Log.Entries.Add(new Warning("Corresponding fo:index-range-begin not found.", "FO", ElementInfo.Create(FO)));
                                        }
                                    }
                                }
                            }
                            else {
                                context.State.Log.Entries.Add(new Warning("Unspecified ref-id.", "FO", ElementInfo.Create(FO)));
                            }
                            break;
                }
            }
            // The shared flow handling runs on every call, repeated or not, and its result is
            // returned.
            return FlowHelper.Flow(this, context, repeated);
        }
        
        /// <summary>
        /// Always false, even when force is set.
        /// </summary>
        bool FlowNode.Width(ContentContext context, BlockObject block, bool force) {
            return false;
        }
        
        /// <summary>
        /// The visitor and origin are unused; the call only triggers Flow.
        /// </summary>
        void FlowNode.Process(ILayoutVisitor visitor, DoublePoint origin) {
            // The marker is painted on the page it is laid out on, so the range is noted there.
            ((FlowNode)this).Flow(new ContentContext(State_), Flowed_);
            // Set after Flow, so later calls pass repeated true and skip recording.
            Flowed_ = true;
        }
        
        void FlowNode.ProcessAttributes(BackgroundPainter painter, DoublePoint origin) {
        }
        
        void FlowNode.Clear2(ClearancePainter painter, DoublePoint origin) {
        }
        
        /// <summary>
        /// The marker has no children and reports null rather than an empty collection.
        /// </summary>
        ICollection FlowNode.Children {
            get {
                return null;
            }
        }
        
        /// <summary>
        /// Resolves the element's font size against the layout environment's font size.
        /// </summary>
        double FlowNode.FontSize  {
            get {
                return FO.GetFontSize(Layout_.Environment.Font.Size);
            }
        }
        
        IFontFace FlowNode.Style  {
            get {
                return FO.Style;
            }
        }
        
        /// <summary>
        /// Depth and Owner are fixed, 0 and null, and not derived from the parent.
        /// </summary>
        int FlowNode.Depth {
            get {
                return 0;
            }
        }
        
        NodeOwner FlowNode.Owner {
            get {
                return null;
            }
        }
        
        /// <summary>
        /// Both conversions return the box unchanged, so local and parent coordinates coincide.
        /// </summary>
        FormattingContext FlowNode.ToParentBox(FormattingContext box) {
            return box;
        }
        
        FormattingContext FlowNode.ToLocalBox(FormattingContext box) {
            return box;
        }
        
        bool FlowNode.IsComplete {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// The marker offers no break opportunity inside itself.
        /// </summary>
        public bool CanBreak {
            get {
                return false;
            }
        }
        
        /// <summary>
        /// Null until Format has stored the context's buffer.
        /// </summary>
        CharacterBuffer ITextNode.Characters {
            get {
                return Characters_;
            }
        }
        
        /// <summary>
        /// Measuring, baseline, arranging and drawing do nothing, so the marker adds no size and
        /// paints nothing.
        /// </summary>
        void ITextNode.SetLayoutSize(BaselineTable metrics, double width, double height) {
        }
        
        void ITextNode.MeasureBounds(Alignment alignment, ref double width, ref double height, ref double ascent, ref double descent, ref double leading, double lineHeight, double baseline, int level) {
        }
        
        void ITextNode.ApplyBaseline(BaselineTable metrics, ref double width, ref double height, int start, int end, double baseline) {
        }
        
        void ITextNode.Arrange(BreakList arranger) {
        }
        
        ArrayList ITextNode.GetCharacterBoxes(bool includeAll) {
            return null;
        }
        
        void ITextNode.Draw(DrawingContext surface, double x, double y, double scale) {
        }
        
        /// <summary>
        /// Clearance is always 0; assigned values are discarded.
        /// </summary>
        public virtual double Clear {
            get {
                return 0;
            }
            set {
            }
        }
        
        void ISplittable.UpdatePosition(LineState line, ref BreakInfo position, bool first, ref double value, bool last, ContentContext context) {
        }
        
        void ISplittable.SetEdge(LineState line, bool last) {
        }
        
        /// <summary>
        /// Returns null: the marker is never split into two pieces.
        /// </summary>
        ISplittable ISplittable.Split(FlowNode first, FlowNode second, int index) {
            return null;
        }
        
        void ISplittable.AddLength(LengthList adjustment) {
        }
        
        /// <summary>
        /// Contributes no length to an adjustment: 0 for any input.
        /// </summary>
        double ISplittable.AdjustLength(double length, LengthList adjustment, int mode) {
            return 0;
        }
        
        /// <summary>
        /// Counts as blank for any trim setting, range or last flag.
        /// </summary>
        bool ISplittable.IsBlank(bool trim, ExtentRange range, bool last) {
            return true;
        }
        
        /// <summary>
        /// Always flagged; the setter ignores its value.
        /// </summary>
        bool ISplittable.IsFlagged {
            get {
                return true;
            }
            set {
            }
        }
    /// <summary>
    /// Returns what Format or the setter stored last, so a later Format overwrites a set value.
    /// </summary>
    double ISplittable.Offset {
        get {
            return Offset_;
        }
        set {
            Offset_ = value;
        }
    }
    }
}
