/*
 * Declares a default-or-alternate mode switch and a disposable processor that writes to a
 * DocumentWriter or renders a list of items.
 */
using System;
using System.Collections;

namespace Core.Drawing.Document.Alt
{
	internal enum AlternateMode
	{
		Default,
		Alt
	}
}

namespace Core.Drawing.Document.Alt.Graphics
{
	internal interface IGraphicsProcessor : IDisposable
	{
		void Process( DocumentWriter writer );

		void RenderAll( ArrayList items );
	}
}
