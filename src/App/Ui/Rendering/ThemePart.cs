/*
 * Draws and measures the visual-style parts of one class through a new VisualStyleRenderer on each
 * call, built from the class name and the caller's part and state. It also relays system
 * preference changes: visual-style changes raise StyleChanged and colour changes raise
 * ColorMapChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace App.Ui.Rendering
{
	/// <summary>
	/// Draws the parts of one visual-styles class (such as "TreeView" or "Button") of the current
	/// theme. Where visual styles are off, IsThemed is false and the callers draw by hand.
	/// </summary>
	internal class ThemePart
	{
		private Control owner;
		private string className;

		public event EventHandler StyleChanged;
		public event EventHandler ColorMapChanged;

		public ThemePart(Control owner, string className)
		{
			this.owner = owner;
			this.className = className;
			Microsoft.Win32.SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
		}

		public bool IsThemed
		{
			// Evaluated on each read, so a theme switch is seen at once. Test it before drawing,
			// as VisualStyleRenderer throws for an element that is not defined.
			get { return VisualStyleRenderer.IsSupported && VisualStyleRenderer.IsElementDefined(VisualStyleElement.CreateElement(className, 1, 1)); }
		}

		public void DrawThemeBackground(Graphics g, Rectangle bounds, int part, int state)
		{
			new VisualStyleRenderer(className, part, state).DrawBackground(g, bounds);
		}

		public void DrawThemeBackground(Graphics g, Rectangle bounds, Rectangle clip, int part, int state)
		{
			new VisualStyleRenderer(className, part, state).DrawBackground(g, bounds, clip);
		}

		public Size GetThemePartSize(Graphics g, int part, int state, App.Ui.Win32.Result size)
		{
			return new VisualStyleRenderer(className, part, state).GetPartSize(g, ThemeSizeType.True);
		}

		private void OnUserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
		{
			// The owner control, not this object, is the sender, so handlers receive the control
			// being themed.
			if (e.Category == Microsoft.Win32.UserPreferenceCategory.VisualStyle && StyleChanged != null)
				StyleChanged(owner, EventArgs.Empty);
			if (e.Category == Microsoft.Win32.UserPreferenceCategory.Color && ColorMapChanged != null)
				ColorMapChanged(owner, EventArgs.Empty);
		}
	}
}
