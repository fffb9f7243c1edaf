/*
 * Represents a color that paints with a pattern. PatternKind holds the document object and a
 * transform, and the color itself carries only that kind and an alpha value, with no components.
 */
using System;
using System.Xml.XPath;
using System.Drawing.Design;
using System.Resources;
using Reader.Drawing;
using App.Drawing.Document;

namespace Reader.Drawing.Colors
{
	internal class PatternColorSpace: IColor
	{
		public class PatternKind: IColorProfile
		{
			private App.Drawing.Document.DocumentObject document;
			private Reader.Drawing.AffineTransform transform;
			public int ComponentCount {get {return 0;}}
			public PatternKind(App.Drawing.Document.DocumentObject document, Reader.Drawing.AffineTransform transform) {
				this.document = document;
				// Cloned so that later changes to the caller's transform do not alter the stored
				// one.
				this.transform = transform.Clone();
			}
			#region Implementation of IColorProfile
			public string Name {get {return "PatternCS";}}
			#endregion
			public App.Drawing.Document.DocumentObject Document {get {return document;}}
			public Reader.Drawing.AffineTransform Transform {get {return transform;}}
		}
		private PatternColorSpace.PatternKind kind;
		private double alpha;
		public PatternColorSpace(PatternColorSpace.PatternKind kind, double alpha) {
			this.kind = kind;
			this.alpha = alpha;
		}
		#region Implementation of IColor
		public IColorProfile Profile {get {return kind;}}
		/// <summary>
		/// Returns a new empty array on each call, matching ComponentCount 0.
		/// </summary>
		public double[] Components {get {return new double[0];}}
		public IColor Complement {get {return this;}}
		public IColor Inverse {get {return this;}}
		/// <summary>
		/// No RGB value is derived from the pattern; the result is always RgbColor.Transparent.
		/// </summary>
		public RgbColor ToRgb() {return RgbColor.Transparent;}
		public double Alpha {get {return alpha;}}
		public bool Equals(IColor other) {
			// Equal only when both colors share the same PatternKind instance. Alpha is not
			// compared.
			return other != null && other is Reader.Drawing.Colors.PatternColorSpace && System.Object.ReferenceEquals(kind, ((Reader.Drawing.Colors.PatternColorSpace)other).kind);
		}
		#endregion
	}
}
