using System.IO;

namespace App.Drawing.Document.Xps
{
	/// <summary>
	/// The markup of one canvas. It is read back from the start once its Access is Read; set back
	/// to Write, it goes on at the end.
	/// </summary>
	internal class LayerStream : MemoryStream
	{
		private AccessMode access = AccessMode.Write;

		public AccessMode Access
		{
			get { return access; }
			set
			{
				access = value;
				if (access == AccessMode.Write)
					Position = Length;
			}
		}
	}
}
