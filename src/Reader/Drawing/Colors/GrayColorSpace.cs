/*
 * Holds one gray level and an alpha as an IColor whose profile is the shared GrayKind instance;
 * ToRgb copies the level into all three channels, so 0.25 becomes (0.25, 0.25, 0.25) at the same
 * alpha.
 */
namespace Reader.Drawing.Colors
{
	/// <summary>
	/// A device gray colour: G from 0 (black) to 1 (white), with an alpha (1 is opaque).
	/// </summary>
	internal class GrayColorSpace : IColor
	{
		public class GrayKind : IColorProfile
		{
			public static readonly GrayKind Instance = new GrayKind();
			private GrayKind() {}
			public int ComponentCount {get {return 1;}}
			public string Name {get {return "DeviceGray";}}
		}

		private double g, alpha;

		public GrayColorSpace(double g) : this(g, 1) {}

		public GrayColorSpace(double g, double alpha) {
			this.g = g; this.alpha = alpha;
		}

		public double G {get {return g;}}
		public IColorProfile Profile {get {return GrayKind.Instance;}}
		public double[] Components {get {return new double[] {g};}}
		/// <summary>
		/// Flips the level and keeps alpha: 0.25 becomes 0.75.
		/// </summary>
		public IColor Complement {get {return new GrayColorSpace(1 - g, alpha);}}
		public IColor Inverse {get {return Complement;}}
		public RgbColor ToRgb() {return new RgbColor(g, g, g, alpha);}
		public double Alpha {get {return alpha;}}

		/// <summary>
		/// Equality is exact and type-bound, so an RgbColor of the same shade is not equal.
		/// </summary>
		public bool Equals(IColor other) {
			GrayColorSpace color = other as GrayColorSpace;
			return color != null && color.g == g && color.alpha == alpha;
		}
	}
}
