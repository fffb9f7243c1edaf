/*
 * Enumerates the parts of style selectors: condition kinds, combinators, pseudo-classes and
 * attribute operators. ICondition reports its kind and tests an element with Matches.
 */
using System;
using Core.Model;

namespace Core.Model.Conditions
{
    [Flags]
    internal enum PageSelector : int
    {
        /// <summary>
        /// None is bit 1, not 0, so it can be combined with the other flags; a zero value has no
        /// name.
        /// </summary>
        None = 1,
        Left = 2,
        Right = 4,
        First = 8,
    }

    internal interface ICondition
    {
        ConditionKind Kind { get; }

        bool Matches(ModelElement element);
    }

    /// <summary>
    /// Descendant, Child and Adjacent have different numbers here (6, 7, 8) than in Combinator (0,
    /// 1, 2), so casting between the two enums does not map names.
    /// </summary>
    internal enum ConditionKind : int
    {
        Universal = 0,
        Element = 1,
        Id = 2,
        Class = 3,
        Attribute = 4,
        PseudoClass = 5,
        Descendant = 6,
        Child = 7,
        Adjacent = 8,
        PseudoElement = 9,
    }

    internal enum Combinator : int
    {
        Descendant = 0,
        Child = 1,
        Adjacent = 2,
        Sibling = 3,
    }

    internal enum SelectorTarget : int
    {
        None = 0,
        Tag = 1,
        Universal = 2,
    }

    internal enum PseudoClass : int
    {
        None = 0,
        Left = 1,
        Right = 2,
        Checked = 3,
        Disabled = 4,
        Empty = 5,
        Enabled = 6,
        FirstChild = 7,
        FirstOfType = 8,
        LastChild = 9,
        LastOfType = 10,
        Focus = 11,
        Hover = 12,
        Active = 13,
        NthChild = 14,
        NthLastChild = 15,
        NthOfType = 16,
        Link = 17,
        NthLastOfType = 18,
        OnlyChild = 19,
        OnlyOfType = 20,
        Not = 21,
        Lang = 22,
        Visited = 23,
        Blank = 24,
        Root = 25,
        First = 26,
        Target = 27,
        Last = 28,
    }

    internal enum AttributeOperator : int
    {
        Exists = 0,
        Equals = 1,
        Includes = 2,
        StartsWith = 3,
        EndsWith = 4,
        Contains = 5,
    }
}
