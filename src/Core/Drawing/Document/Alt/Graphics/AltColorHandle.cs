using System;
using App.Core;
using Reader.Drawing;
using Reader.Drawing.Colors; using Core.Drawing.Document.Alt.Resources;

namespace  Core.Drawing.Document.Alt.Graphics
{
	/// <summary>
	/// Summary description for AltColorHandle.
	/// </summary>
	internal class AltColorHandle : IDisposable
	{
		/// <summary>
		/// The resource is reference counted here and released once in Dispose. A gradient is bound
		/// to these bounds, replacing the shared resource's colour until the last handle on it is
		/// released.
		/// </summary>
		public static AltColorHandle Create (ColorReference reference, ResourceSet resources, BoundingBox bounds)
		{
			AltColorHandle handle = new AltColorHandle ();
			(handle.colorResource = resources[reference.Color]).AddRef ();

			if ((handle.colorResource.Color as IColor).Profile.Name == "GradientCS")
			{
				handle.colorResource.Color = (handle.colorResource.Color as GradientBrush).Resolve(bounds, GradientBrush.DefaultMode);
			}

			return handle;
		}

		/// <summary>
		/// Can be called more than once; only the first call releases the resource.
		/// </summary>
		public void Dispose ()
		{
			if (colorResource != null)
			{
				colorResource.Release ();
			}
			colorResource = null;
		}

		internal ColorResource colorResource;
	}
}
