using System.Windows.Forms;

namespace App.Ui.Rendering
{
	internal class ControlCollectionHelper
	{
		/// <summary>
		/// Removes the control if the collection holds it.
		/// </summary>
		public static void Remove(Control.ControlCollection controls, Control control)
		{
			if ((control != null) && controls.Contains(control))
				controls.Remove(control);
		}
	}
}
