using System;
using System.Drawing;

namespace App.Ui.Controls
{
    /// <summary>
    /// Provides a strongly typed collection of Target objects.
    /// </summary>
    internal class DropTargetList : App.Ui.Rendering.ItemCollectionBase
    {

        #region Helper Methods

        /// <summary>
        /// Adds a Target to the collection.
        /// </summary>
        /// <param name="value">The Target to add to the collection.</param>
        /// <returns>The value parameter.</returns>
        /// <remarks>
        /// This override provides a return value in addition to the simple
        /// Add action implemented by the base class.
        /// </remarks>
        public Target Add(Target value)
        {
            // Returning the same instance lets a caller create, add and keep a target in one
            // expression.
            List.Add(value);
            return value;
        }

        /// <summary>
        /// Adds a collection of Targets to the collection.
        /// </summary>
        /// <param name="value">An array of Target objects to add to the collection.</param>
        public void AddRange(Target[] value)
        {
            // Items go in one at a time through Add, so a failure partway leaves the earlier items
            // in the list. A null array throws before anything is added.
            for (int i = 0; i < value.Length; i++)
            {
                Add(value[i]);
            }
        }

        /// <summary>
        /// Removes a specific Target from the collection.
        /// </summary>
        /// <param name="value">
        /// The Target object to remove from the collection.
        /// </param>
        public void Remove(Target value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Inserts a Target into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index where value is to be inserted.</param>
        /// <param name="value">The Target object to insert.</param>
        public void Insert(int index, Target value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Returns true if value is found in the collection; otherwise, false.
        /// </summary>
        /// <param name="value">The Target to locate.</param>
        /// <returns>
        /// true if value is found in the collection; otherwise, false
        /// </returns>
        public bool Contains(Target value)
        {
            return List.Contains(value);
        }


        /// <summary>
        /// Returns the first target, in list order, whose Bounds hold the point, so when areas
        /// overlap the one nearer the front of the list wins. Returns null when no area matches or
        /// the list is empty.
        /// </summary>
        public Target Contains(Point pt)
        {
            foreach (Target value in this.List)
            {
                if (value.Bounds.Contains(pt)) return value;
            }
            return null;
        }


        /// <summary>
        /// Implements a "this" accessor 
        /// for <see cref="Target"/> objects.
        /// </summary>
        /// <param name="index"><see cref="System.Int32"/> index of the element to access.</param>
        public Target this[int index]
        {
            get
            {
                // The as cast yields null rather than throwing when the stored element is not a
                // Target.
                return List[index] as Target;
            }
        }

        /// <summary>
        /// Returns the zero-based index of the first occurrence of a
        /// value in the collection.
        /// </summary>
        /// <param name="value">
        /// An <see cref="Target"/> to locate in the collection.
        /// </param>
        /// <returns>
        /// The zero-based index of the first occurrence of the
        /// value if found; otherwise, -1.
        /// </returns>
        public int IndexOf(Target value)
        {
            return List.IndexOf(value);
        }

        #endregion
    }
}
