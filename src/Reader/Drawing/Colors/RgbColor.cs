/*
 * Holds an RGB colour and alpha as an IColor whose profile is the shared RgbKind instance, and
 * converts to and from System.Drawing.Color by scaling between 0–255 bytes and 0–1 values.
 */
namespace Reader.Drawing.Colors
{
	/// <summary>
	/// A device RGB colour with components from 0 to 1 and an alpha (1 is opaque).
	/// </summary>
	internal class RgbColor : IColor
	{
		public class RgbKind : IColorProfile
		{
			public static readonly RgbKind Instance = new RgbKind();
			private RgbKind() {}
			public int ComponentCount {get {return 3;}}
			public string Name {get {return "DeviceRGB";}}
		}

		public static readonly RgbColor Transparent = new RgbColor(0, 0, 0, 0);

		private double r, g, b, alpha;

		public RgbColor(double r, double g, double b) : this(r, g, b, 1) {}

		public RgbColor(double r, double g, double b, double alpha) {
			this.r = r; this.g = g; this.b = b; this.alpha = alpha;
		}

		/// <summary>
		/// Each byte is divided by 255, so 128 becomes about 0.502.
		/// </summary>
		public static explicit operator RgbColor(System.Drawing.Color color) {
			return new RgbColor(color.R / 255.0, color.G / 255.0, color.B / 255.0, color.A / 255.0);
		}

		public static explicit operator System.Drawing.Color(RgbColor color) {
			return System.Drawing.Color.FromArgb(Byte(color.alpha), Byte(color.r), Byte(color.g), Byte(color.b));
		}

		/// <summary>
		/// Clamps to 0–1 before scaling and rounds: 1.2 gives 255, -0.1 gives 0, and 0.5 gives
		/// 127.5, which Math.Round takes to the even 128.
		/// </summary>
		private static int Byte(double value) {
			return (int)System.Math.Round(System.Math.Max(0, System.Math.Min(1, value)) * 255);
		}

		public double R {get {return r;}}
		public double G {get {return g;}}
		public double B {get {return b;}}
		public IColorProfile Profile {get {return RgbKind.Instance;}}
		public double[] Components {get {return new double[] {r, g, b};}}
		public IColor Complement {get {return new RgbColor(1 - r, 1 - g, 1 - b, alpha);}}
		public IColor Inverse {get {return Complement;}}
		/// <summary>
		/// Returns this instance, not a copy.
		/// </summary>
		public RgbColor ToRgb() {return this;}
		public double Alpha {get {return alpha;}}

		/// <summary>
		/// Compares all four values exactly, so a value off by rounding is unequal.
		/// </summary>
		public bool Equals(IColor other) {
			RgbColor color = other as RgbColor;
			return color != null && color.r == r && color.g == g && color.b == b && color.alpha == alpha;
		}
	}
}
