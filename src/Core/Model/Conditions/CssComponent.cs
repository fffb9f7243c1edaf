using System;
using System.Collections;

namespace Core.Model.Conditions
{
	/// <summary>
	/// A part of the style machinery that holds others by kind.
	/// </summary>
	internal abstract class CssComponent : IDisposable
	{
		public enum NodeKind
		{
			Sheet,
		}

		/// <summary>
		/// The parts held, by kind.
		/// </summary>
		protected Hashtable parts = new Hashtable();

		public abstract void Dispose();

		public abstract NodeKind Type
		{
			get;
		}

		public abstract CssComponent GetChild(NodeKind kind);
	}
}
