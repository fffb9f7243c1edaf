namespace Reader.Drawing.Colors
{
	/// <summary>
	/// A device CMYK colour with components from 0 to 1 and an alpha (1 is opaque). ToRgb is the
	/// plain device conversion, each of R, G, B being (1 - ink) * (1 - black).
	/// </summary>
	internal class CmykColorSpace : IColor
	{
		public class CmykKind : IColorProfile
		{
			public static readonly CmykKind Instance = new CmykKind();
			private CmykKind() {}
			public int ComponentCount {get {return 4;}}
			public string Name {get {return "DeviceCMYK";}}
		}

		private double c, m, y, k, alpha;

		public CmykColorSpace(double c, double m, double y, double k) : this(c, m, y, k, 1) {}

		public CmykColorSpace(double c, double m, double y, double k, double alpha) {
			this.c = c; this.m = m; this.y = y; this.k = k; this.alpha = alpha;
		}

		public double Cyan {get {return c;}}
		public double Magenta {get {return m;}}
		public double Y {get {return y;}}
		public double Black {get {return k;}}
		public IColorProfile Profile {get {return CmykKind.Instance;}}
		public double[] Components {get {return new double[] {c, m, y, k};}}
		public IColor Complement {get {return new CmykColorSpace(1 - c, 1 - m, 1 - y, k, alpha);}}
		public IColor Inverse {get {return Complement;}}
		public RgbColor ToRgb() {return new RgbColor((1 - c) * (1 - k), (1 - m) * (1 - k), (1 - y) * (1 - k), alpha);}
		public double Alpha {get {return alpha;}}

		public bool Equals(IColor other) {
			CmykColorSpace color = other as CmykColorSpace;
			return color != null && color.c == c && color.m == m && color.y == y && color.k == k && color.alpha == alpha;
		}
	}
}
