/*
 * Each setter raises Changed, even when the value is unchanged. The Reset methods go through the
 * setters, so they raise it too. DefaultValue together with the ResetXxx methods lets designers
 * tell a side that was set from one at its default. Width and Height sum opposite sides, so both
 * are 4 when every side is at its default of 2.
 */
using System;
using System.ComponentModel;

namespace App.Controls.Commands
{
	/// <summary>
	/// The space kept free around the commands of a CommandControl.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	internal class CommandBorder
	{
		private const int DefaultSize = 2;

		private int left = DefaultSize;
		private int right = DefaultSize;
		private int top = DefaultSize;
		private int bottom = DefaultSize;

		public event EventHandler Changed;

		[DefaultValue(DefaultSize)]
		public int Left
		{
			get { return left; }
			set { left = value; OnChanged(); }
		}

		[DefaultValue(DefaultSize)]
		public int Right
		{
			get { return right; }
			set { right = value; OnChanged(); }
		}

		[DefaultValue(DefaultSize)]
		public int Top
		{
			get { return top; }
			set { top = value; OnChanged(); }
		}

		[DefaultValue(DefaultSize)]
		public int Bottom
		{
			get { return bottom; }
			set { bottom = value; OnChanged(); }
		}

		[Browsable(false)]
		public int Width
		{
			get { return left + right; }
		}

		[Browsable(false)]
		public int Height
		{
			get { return top + bottom; }
		}

		public void ResetLeft()
		{
			Left = DefaultSize;
		}

		public void ResetRight()
		{
			Right = DefaultSize;
		}

		public void ResetTop()
		{
			Top = DefaultSize;
		}

		public void ResetBottom()
		{
			Bottom = DefaultSize;
		}

		protected void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
	}
}
