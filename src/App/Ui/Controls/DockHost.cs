using System.Collections;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// The area whose tabbed panes can be re-docked by dragging a tab. It lists its panes and
	/// carries out the drops a TabDragController decides on.
	/// </summary>
	internal abstract class DockHost : Panel
	{
		private DockContent activeContent;

		public DockContent ActiveContent
		{
			get { return activeContent; }
			set { activeContent = value; }
		}

		public DockContent FirstContent()
		{
			return NextContent(null);
		}

		/// <summary>
		/// The pane after the given one, in the order of AllContents; null after the last.
		/// </summary>
		public DockContent NextContent(DockContent content)
		{
			ArrayList contents = AllContents();
			if (content != null && !contents.Contains(content))
				return null;
			int index = (content == null) ? 0 : contents.IndexOf(content) + 1;
			return (index < contents.Count) ? (DockContent)contents[index] : null;
		}

		/// <summary>
		/// The visible panes inside this host.
		/// </summary>
		protected virtual ArrayList AllContents()
		{
			ArrayList contents = new ArrayList();
			AddContents(this, contents);
			return contents;
		}

		protected static void AddContents(Control parent, ArrayList contents)
		{
			foreach (Control control in parent.Controls)
			{
				if (!control.Visible)
					continue;
				if (control is DockContent)
					contents.Add(control);
				else
					AddContents(control, contents);
			}
		}

		/// <summary>Moves the source's selected page into the target's tabs.</summary>
		public abstract void Merge(DockContent source, DockContent target);

		/// <summary>Moves the source's selected page into a new pane beside the target.</summary>
		public abstract void Insert(DockContent source, DockContent target, bool horizontal, bool before);

		/// <summary>Moves the source's selected page into a new pane at an outer edge of the host.</summary>
		public abstract void DockOuter(DockContent source, bool horizontal, bool before);
	}
}
