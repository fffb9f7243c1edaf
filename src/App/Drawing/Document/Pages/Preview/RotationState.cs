namespace App.Drawing.Document.Pages.Preview
{
	/// <summary>
	/// The orientation of a previewed page: a number of quarter turns after an optional flip.
	/// </summary>
	internal class RotationState
	{
		private RenderFlags rotation;

		public RotationState(RenderFlags rotation)
		{
			this.rotation = rotation;
		}

		public RenderFlags Rotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		/// <summary>
		/// Turns and flips the page further by flags and returns the orientation that results.
		/// A flip after turning reverses the turns made so far; Normal leaves the orientation as
		/// it is.
		/// </summary>
		public RenderFlags Apply(RenderFlags flags)
		{
			int turns = (int)rotation & 3;
			if ((flags & RenderFlags.Flip) != 0)
				turns = -turns;
			turns = (turns + ((int)flags & 3)) & 3;
			RenderFlags flip = (rotation ^ flags) & RenderFlags.Flip;
			rotation = (RenderFlags)turns | flip;
			return rotation;
		}
	}
}
