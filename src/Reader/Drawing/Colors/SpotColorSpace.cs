/*
 * Describes a spot color by its spot name and tint, backed by a base color that supplies
 * Complement, Inverse, ToRgb and Alpha. Every spot color reports the one shared SpotKind profile,
 * so Equals decides equality from the names, the tint and the components.
 */
using System;
using System.Xml.XPath;
using System.Drawing.Design;
using System.Resources;
using System.EnterpriseServices;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace Reader.Drawing.Colors
{
	internal struct SpotColorSpace : IColor
	{
		/// <summary>
		/// The private constructor and the static field make Instance the only SpotKind object.
		/// </summary>
		public class SpotKind : IColorProfile
		{
			public static Reader.Drawing.Colors.SpotColorSpace.SpotKind Instance {get {return instance;}}
			private SpotKind() {}
			#region Implementation of IColorProfile
			public int ComponentCount {get {return 2;}}
			#endregion
			#region Implementation of IColorProfile
			public string Name {get {return "Spot";}}
			#endregion
			private static Reader.Drawing.Colors.SpotColorSpace.SpotKind instance = new Reader.Drawing.Colors.SpotColorSpace.SpotKind();
		}
		private IColor baseSpace;
		private double[] components;
		private string name;
		private string spotName;
		private double tint;
		public SpotColorSpace(IColor baseSpace, string spotName, double tint, string name, params  double[] components) {
			this.baseSpace = baseSpace;
			this.components = components;
			this.name = name;
			this.tint = tint;
			this.spotName = spotName;
		}
		#region Implementation of IColor
		public IColor BaseSpace {get {return baseSpace;}}
		public double[] Components3 {get {return components;}}
		public string Name3 {get {return name;}}
		public string SpotName {get {return spotName;}}
		public double Tint {get {return tint;}}
		public IColorProfile Profile {get {return SpotKind.Instance;}}
		/// <summary>
		/// This accessor returns null. The stored values are read through Components3.
		/// </summary>
		public double[] Components {get {return null;}}
		public Reader.Drawing.Colors.IColor Complement {get {return baseSpace.Complement;}}
		public Reader.Drawing.Colors.IColor Inverse {get {return baseSpace.Inverse;}}
		public RgbColor ToRgb() {return baseSpace.ToRgb();}
		public double Alpha {get {return baseSpace.Alpha;}}
		public bool Equals(IColor other) {
			if (other != null && other is Reader.Drawing.Colors.SpotColorSpace) {
				Reader.Drawing.Colors.SpotColorSpace color = (Reader.Drawing.Colors.SpotColorSpace)other;
				// The spot name and the name must both match and the tint must be equal before
				// components are compared. The loop runs over this color's own component count.
				if (spotName.Equals(color.SpotName) && color.Tint == this.tint && this.name.Equals(color.Name3)) {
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
