namespace App.Ui.Captions
{
	/// <summary>
	/// Layout record of hidden content: where it was docked, so it can be shown there again.
	/// </summary>
	internal abstract class BlockBase
	{
		private Restore restore;
		private DockingMode dockingMode;
		private Content content;

		public BlockBase()
		{
		}

		public BlockBase(DockingMode dockingMode, Content content)
		{
			this.dockingMode = dockingMode;
			this.content = content;
		}

		public BlockBase(Restore restore, DockingMode dockingMode, Content content) : this(dockingMode, content)
		{
			this.restore = restore;
		}

		public Restore Restore
		{
			get { return restore; }
		}

		public DockingMode DockingMode
		{
			get { return dockingMode; }
		}

		public Content Content
		{
			get { return content; }
		}

		public abstract void Render(CaptionBar captionBar);
	}
}
