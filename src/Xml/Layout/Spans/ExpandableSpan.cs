/*
 * Lets a layout region grow by borrowing free space (slack) from spans further out. Each span
 * wraps a cloned FormattingContext and forwards its geometry properties and Clone to it, while
 * Depth, Parent, Before and After link it to other spans. Expand runs rounds of ExpandStart and
 * ExpandEnd, each round reaching one level further out along the Before and After chains. Every
 * amount taken is reported back to the expanding span, which then shifts the edges of spans linked
 * to the giver. GetLength estimates reachable slack, and FixedLengthSpan and GapSpan replace it
 * with preset values.
 */
using System;
using App.Core;

namespace Xml.Layout.Spans
{
    internal class ExpandableSpan : FormattingContext
    {
        /// <summary>
        /// 0 without a Parent, otherwise Parent.Depth + 1; the expansion methods spend their
        /// startOrder budget by depth differences.
        /// </summary>
        internal int Depth;
        internal ExpandableSpan Parent;
        /// <summary>
        /// Next span outward on the start side: ExpandStart continues into it once its own
        /// StartSlack is spent.
        /// </summary>
        protected ExpandableSpan Before;
        protected ExpandableSpan After;
        /// <summary>
        /// How far Start may still move forward; ExpandStart lowers it as it moves Start.
        /// </summary>
        protected double StartSlack;
        protected double EndSlack;
        private FormattingContext originalRegion;
        /// <summary>
        /// Holds a clone of the region with zero slack and no Before/After links.
        /// </summary>
        public ExpandableSpan(FormattingContext original, ExpandableSpan parent)
        {
            this.originalRegion = original.Clone();
            this.Parent = parent;
            this.Depth = this.Parent == null ? 
                0 : this.Parent.Depth + 1;
        }

        public ExpandableSpan(FormattingContext original,
            FormattingContext originalParent, ExpandableSpan parent)
            : this(original, parent)
        {
            // Replaces the chained clone: the span starts at the parent's edges and may grow
            // toward the original's. For example, parent Start 10 and original Start 14 give
            // StartSlack 4, so ExpandStart can move Start from 10 up to 14.
            this.originalRegion = originalParent.Clone();
            StartSlack = original.Start - originalParent.Start;
            EndSlack = original.End - originalParent.End;
            // Once this span's slack is spent, both sides continue into the parent.
            this.Before = this.After = parent;
        }

        /// <summary>
        /// No Parent, so Depth stays 0 and Expand runs one round that spends only this span's own
        /// slack.
        /// </summary>
        public ExpandableSpan(FormattingContext accumulate, FormattingContext assign)
        {
            this.originalRegion = assign.Clone();
            StartSlack = accumulate.Start - assign.Start;
            EndSlack = accumulate.End - assign.End;
        }

        /// <summary>
        /// Sums free space reachable outward: own start and end slack, then start slack of every Before
        /// ancestor, then end slack along the After chain. Infinite slack is skipped so one
        /// unbounded side cannot make the total infinite.
        /// </summary>
        public virtual double GetLength()
        {
            double length = StartSlack + EndSlack;
            ExpandableSpan current = Before;
            ExpandableSpan after = After;
            for (; current != null; current = current.Before)
            {
                GapSpan gap = current as GapSpan;
                if (gap == null)
                {
                    if (!double.IsPositiveInfinity(current.StartSlack))
                    {
                        length += current.StartSlack;
                    }
                }
                else
                {
                    // A gap discards the sum so far and uses its assigned length, and the end-side
                    // walk restarts from the gap's After; the Before walk still goes on past the
                    // gap.
                    length = gap.GetLength();
                    after = current.After;
                }
            }
            for (current = after; current != null; current = current.After)
            {
                if (!double.IsPositiveInfinity(current.EndSlack))
                {
                    length += current.EndSlack;
                }
            }
            return length;
        }

        /// <summary>
        /// Copies the parent's region. A Fixed side sits Length inside the edge of the span passed
        /// as original and links to it; any other side sits Range.Minimum inside the parent's edge
        /// and links to the parent. Slack stays 0, so growth comes only through the links.
        /// </summary>
        public ExpandableSpan(ExpandableSpan parent, ExpandableSpan original,
            Spacing left, Spacing right)
        {
            this.originalRegion = parent.originalRegion.Clone();
            this.Parent = parent;
            this.Depth = parent.Depth + 1;
            switch (left.Type)
            {
                case Spacing.SpacingKind.Fixed:
                    originalRegion.Start = original.originalRegion.Start
                        - left.Length;
                    Before = original;
                    break;
                default:
                    originalRegion.Start = parent.originalRegion.Start
                        - left.Range.Minimum;
                    Before = parent;
                    break;
            }
            switch (right.Type)
            {
                case Spacing.SpacingKind.Fixed:
                    originalRegion.End = original.originalRegion.End
                        - right.Length;
                    After = original;
                    break;
                default:
                    originalRegion.End = parent.originalRegion.End
                        - right.Range.Minimum;
                    After = parent;
                    break;
            }
        }


        public override double MinLength
        {
            get
            {
                return originalRegion.MinLength;
            }
            set
            {
                originalRegion.MinLength = value;
            }
        }

        public override double MaxLength
        {
            get
            {
                return originalRegion.MaxLength;
            }
            set
            {
                originalRegion.MaxLength = value;
            }
        }

        public override double Start
        {
            get
            {
                return originalRegion.Start;
            }
            set
            {
                originalRegion.Start = value;
            }
        }

        public override double End
        {
            get
            {
                return originalRegion.End;
            }
            set
            {
                originalRegion.End = value;
            }
        }

        public override double Left
        {
            get
            {
                return originalRegion.Left;
            }
            set
            {
                originalRegion.Left = value;
            }
        }

        public override double Right
        {
            get
            {
                return originalRegion.Right;
            }
            set
            {
                originalRegion.Right = value;
            }
        }

        public override double Top
        {
            get
            {
                return originalRegion.Top;
            }
            set
            {
                originalRegion.Top = value;
            }
        }

        public override double Bottom
        {
            get
            {
                return originalRegion.Bottom;
            }
            set
            {
                originalRegion.Bottom = value;
            }
        }

        public override BidiDirection Direction
        {
            get
            {
                return originalRegion.Direction;
            }
        }

        /// <summary>
        /// Comes from the wrapped region, so the copy carries none of this span's slack, depth or
        /// links.
        /// </summary>
        public override FormattingContext Clone()
        {
            return originalRegion.Clone();
        }

        public override FormattingContext Clone(BidiDirection blockType)
        {
            return originalRegion.Clone(blockType);
        }

        public override FormattingContext Clone(BidiDirection blockType, int bits)
        {
            return originalRegion.Clone(blockType, bits);
        }

        /// <summary>
        /// Spends up to value from StartSlack, moves Start by the same amount and reports it to
        /// stopAt, then passes the rest to Before. Stepping out subtracts the depth difference from
        /// startOrder, and a negative budget spends nothing. Returns whatever no slack absorbed.
        /// </summary>
        protected virtual double ExpandStart(double value, 
            int startOrder, ExpandableSpan stopAt)
        {
            if (startOrder >= 0)
            {
                if (StartSlack > 0)
                {
                    if (StartSlack > value)
                    {
                        StartSlack -= value;
                        originalRegion.Start += value;
                        stopAt.OnFirstOtherOrderExtended(
                            this.Depth, value, stopAt);
                        return 0;
                    }
                    else
                    {
                        value -= StartSlack;
                        originalRegion.Start += StartSlack;
                        stopAt.OnFirstOtherOrderExtended(
                            this.Depth, StartSlack, stopAt);
                        StartSlack = 0;
                    }
                }
                // Reaching outward needs at least one level of budget, so round 0 uses only this
                // span's own slack.
                if (Before != null && startOrder >= 1)
                {
                    return Before.ExpandStart(value, 
                        startOrder - (this.Depth - Before.Depth), stopAt);
                }
            }
            return value;
        }

        /// <summary>
        /// Mirrors ExpandStart on the end side with EndSlack, After and OnSecondOtherOrderExtended.
        /// </summary>
        protected virtual double ExpandEnd(double value,
            int startOrder, ExpandableSpan stopAt)
        {
            if (startOrder >= 0)
            {
                if (EndSlack > 0)
                {
                    if (EndSlack > value)
                    {
                        EndSlack -= value;
                        originalRegion.End += value;
                        stopAt.OnSecondOtherOrderExtended(
                            this.Depth, value, stopAt);
                        return 0;
                    }
                    else
                    {
                        value -= EndSlack;
                        originalRegion.End += EndSlack;
                        stopAt.OnSecondOtherOrderExtended(
                            this.Depth, EndSlack, stopAt);
                        EndSlack = 0;
                    }
                }
                if (After != null && startOrder >= 1)
                {
                    return After.ExpandEnd(
                        value, startOrder - 
                        (this.Depth - After.Depth), stopAt);
                }
            }
            return value;
        }

        /// <summary>
        /// Runs on the expanding span after a span at depth order gave up value. It climbs through
        /// Parent while Depth exceeds order. A span whose Before has that depth shifts its Start by
        /// value and then re-notifies with its own, larger depth, so spans linked to it follow in
        /// turn.
        /// </summary>
        private void OnFirstOtherOrderExtended(int order, 
            double value, ExpandableSpan sender)
        {
            if (this.Depth > order)
            {
                if (Parent != null)
                {
                    Parent.OnFirstOtherOrderExtended(
                        order, value, sender);
                }
                if (Before != null && Before.Depth == order)
                {
                    originalRegion.Start += value;
                    sender.OnFirstOtherOrderExtended(
                        this.Depth, value, sender);
                }
            }
        }

        /// <summary>
        /// End-side counterpart: matches on After and shifts End.
        /// </summary>
        private void OnSecondOtherOrderExtended(int order,
            double value, ExpandableSpan sender)
        {
            if (this.Depth > order)
            {
                if (Parent != null)
                {
                    Parent.OnSecondOtherOrderExtended(order, value, sender);
                }
                if (After != null && After.Depth == order)
                {
                    originalRegion.End += value;
                    sender.OnSecondOtherOrderExtended(this.Depth, value, sender);
                }
            }
        }

        /// <summary>
        /// Round k reaches up to k levels out, until round Depth or until value is 0. Example:
        /// Depth 2 with own StartSlack 3, a Before at depth 1 with StartSlack 5, and no other
        /// slack. Expand(10) takes 3 in round 0, then 5 from Before in round 1, which also shifts
        /// this Start by 5, and returns 2.
        /// </summary>
        public double Expand(double value)
        {
            int startOrder = 0;
            while (startOrder <= this.Depth &&
                value > 0)
            {
                value = ExpandStart(
                    value, startOrder, this);
                value = ExpandEnd(
                    value, startOrder, this);
                startOrder++;
            }
            return value;
        }


        /// <summary>
        /// The first constructor argument becomes the base parent and the second the span that
        /// Fixed sides link to.
        /// </summary>
        public class FixedLengthSpan : ExpandableSpan
        {
            private double restriction;

            public FixedLengthSpan(ExpandableSpan original, ExpandableSpan ancestor,
                Spacing left, Spacing right,
                double width)
                : base(original, ancestor, left, right)
            {
                this.restriction = width;
            }


            protected override double ExpandStart(double value,
                int startOrder, ExpandableSpan stopAt)
            {
                // If Width already exceeds restriction the cap is negative, and the negative
                // amount passes into base.ExpandStart; the part above the cap joins the remainder.
                double capped = Math.Min(value, restriction - Width);
                // Example: restriction 100, Width 80, value 30 gives capped 20; the 10 above the
                // cap is added to base's remainder.
                return base.ExpandStart(capped, startOrder, stopAt) + (value - capped);
            }

            protected override double ExpandEnd(double value, 
                int startOrder, ExpandableSpan stopAt)
            {
                double capped = Math.Min(value, restriction - Width);
                return base.ExpandEnd(capped, startOrder, stopAt) + (value - capped);
            }

            /// <summary>
            /// Reports the fixed width, not summed slack.
            /// </summary>
            public override double GetLength()
            {
                return restriction;
            }
        }

        /// <summary>
        /// Inside another span's Before chain, base GetLength substitutes this preset length for
        /// the sum so far.
        /// </summary>
        public class GapSpan : ExpandableSpan
        {
            private double assigned;

            public GapSpan(ExpandableSpan region, ExpandableSpan ancestor,
                Spacing start, Spacing end,
                double height)
                : base(region, ancestor, start, end)
            {
                this.assigned = height;
            }

            public override double GetLength()
            {
                return assigned;
            }
        }
    }
}
