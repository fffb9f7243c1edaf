/*
 * Wraps a color from another color space together with an ICC profile reference, its own component
 * values and a name. Complement, Inverse, ToRgb and Alpha come straight from baseSpace. Equals
 * looks only at the profile object and the components.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Drawing.Design;
using System.Resources;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace Reader.Drawing.Colors
{
	internal struct IccBasedColorSpace : IColor
	{
		/// <summary>
		/// Profile descriptor that holds a path string and reports the fixed name ICCBased.
		/// </summary>
		public class IccBasedKind : IColorProfile
		{
			private string path;
			public IccBasedKind(string path) {this.path = path;}
			#region Implementation of IColorProfile
			public string Path {get {return path;}}
			#endregion
			#region Implementation of IColorProfile
			public int ComponentCount {get {return 2;}}
			#endregion
			#region Implementation of IColorProfile
			public string Name {get {return "ICCBased";}}
			#endregion
		}
		private IColor baseSpace;
		private Reader.Drawing.Colors.IccBasedColorSpace.IccBasedKind profile;
		private string name;
		private double[] components;
		/// <summary>
		/// components is stored as passed, so the params array is shared, not copied. Components
		/// and Components2 both return that same array.
		/// </summary>
		public IccBasedColorSpace(IColor baseSpace, string name, IccBasedColorSpace.IccBasedKind profile, params  double[] components)
		{
			this.baseSpace = baseSpace;
			this.components = components;
			this.name = name;
			this.profile = profile;
		}
		#region Implementation of IColor
		
		public IColor BaseSpace {get {return baseSpace;}}
		public double[] Components2 {get {return components;}}
		public string Name2 {get {return name;}}
		public IColorProfile Profile {get {return profile;}}
		public double[] Components {get {return components;}}
		public Reader.Drawing.Colors.IColor Complement {get {return baseSpace.Complement;}}
		public Reader.Drawing.Colors.IColor Inverse {get {return baseSpace.Inverse;}}
		public RgbColor ToRgb() {return baseSpace.ToRgb();}
		public double Alpha {get {return baseSpace.Alpha;}}
		public bool Equals(IColor other) {
			if (other != null && other is Reader.Drawing.Colors.IccBasedColorSpace) {
				Reader.Drawing.Colors.IccBasedColorSpace color = (Reader.Drawing.Colors.IccBasedColorSpace)other;
				// Profiles match only when they are the same IccBasedKind object, so two kinds
				// built from the same path still differ. The base color and the name are not
				// compared.
				if (System.Object.ReferenceEquals(color.profile, this.profile) && this.components.Length == color.components.Length) {
					for (int i = 0; i < this.components.Length; i++) {
						if (components[i] != color.components[i]) 
							return false;
					}
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
