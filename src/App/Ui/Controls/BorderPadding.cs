/*
 * Holds four side paddings that start at 0. Each setter raises PaddingChanged only when the value
 * really differs. The expandable converter lets a property grid show the four sides as
 * sub-entries.
 */
using System;
using System.ComponentModel;

namespace App.Ui.Controls
{
	/// <summary>
	/// Space between a control's border and what it draws inside; tells of every change.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	internal class BorderPadding
	{
		private int left, top, right, bottom;

		public event EventHandler PaddingChanged;

		[DefaultValue(0)]
		public int Left { get { return left; } set { if (left != value) { left = value; OnPaddingChanged(); } } }

		[DefaultValue(0)]
		public int Top { get { return top; } set { if (top != value) { top = value; OnPaddingChanged(); } } }

		[DefaultValue(0)]
		public int Right { get { return right; } set { if (right != value) { right = value; OnPaddingChanged(); } } }

		[DefaultValue(0)]
		public int Bottom { get { return bottom; } set { if (bottom != value) { bottom = value; OnPaddingChanged(); } } }

		/// <summary>
		/// Resetting goes through the setter, so it raises PaddingChanged only if that side was not
		/// already 0.
		/// </summary>
		public void ResetLeft() { Left = 0; }
		public void ResetTop() { Top = 0; }
		public void ResetRight() { Right = 0; }
		public void ResetBottom() { Bottom = 0; }

		private void OnPaddingChanged()
		{
			// With no subscriber the change is stored silently.
			if (PaddingChanged != null)
				PaddingChanged(this, EventArgs.Empty);
		}
	}
}
