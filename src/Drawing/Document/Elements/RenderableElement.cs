/*
 * Base for drawable document elements. It keeps separate screen and print visibility flags and
 * combines them with an optional parent rule to decide visibility. Draw is empty for subclasses to
 * fill in, and disposal only records that it happened.
 */
using System;
using App.Drawing.Document;

namespace Drawing.Document.Elements {
	internal class RenderableElement: IDisposable {
		# region Fields and Attributes

		protected App.Drawing.Document.Layout.IVisibilityRule Parent;

		protected bool   PrintFlag;
		public    bool PrintVisible {
			get { return PrintFlag; }
			set { PrintFlag = value; }
		}

		protected bool   ShowFlag;
		public    bool Show {
			get { return ShowFlag; }
			set { ShowFlag = value; }
		}

		#endregion Fields and Attributes


		/// <summary>
		/// Uses the print flag when printing and the show flag otherwise. A null Parent counts as
		/// visible; any other parent rule must also pass.
		/// </summary>
		public bool Visible(RenderOptions options) {return (options.IsPrinting ? PrintFlag : ShowFlag) && (Parent == null || Parent.Visible(options));}


		public virtual void Draw( System.Drawing.Graphics graphics, System.Collections.Stack stack, PageAttributes attributes, RenderOptions options ) {}


		#region IDisposable Members

		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		# region bool IsDisposed

		protected bool IsDisposed;
		
		/// <summary>
		/// Only the first call changes state.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if( !IsDisposed ) {
				IsDisposed = true;
			}
		}
		#endregion bool IsDisposed

		#endregion IDisposable Members

	}
}
