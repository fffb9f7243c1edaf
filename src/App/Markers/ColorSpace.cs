namespace App.Markers
{
	/// <summary>
	/// Base of the colour space views. A device space is a bare name, the others an array whose
	/// first item names the family. The family name is read as Family by the device and CIE
	/// spaces and as Name by the special spaces; each answers the other.
	/// </summary>
	internal abstract class ColorSpace : DictionaryWrapper
	{
		protected PdfArray array;

		internal ColorSpace(PdfObject obj) : base(obj)
		{
			array = obj as PdfArray;
		}

		/// <summary>
		/// The name or array that defines the space.
		/// </summary>
		public PdfObject Source
		{
			get { return baseObject; }
		}

		public abstract int ComponentCount { get; }

		public virtual string Family
		{
			get { return Name; }
		}

		public virtual string Name
		{
			get { return Family; }
		}

		/// <summary>
		/// The view for a colour space object, by its family; null for a family without one.
		/// </summary>
		public static ColorSpace Factory(PdfObject obj)
		{
			PdfName family = obj as PdfName;
			if (family == null && obj is PdfArray && ((PdfArray)obj).Count > 0)
				family = ((PdfArray)obj)[0] as PdfName;
			if (family == null)
				return null;
			switch (family.Value)
			{
				case "DeviceGray":
				case "G":
					return new DeviceGrayColorSpace(obj);
				case "DeviceRGB":
				case "RGB":
					return new DeviceRgbColorSpace(obj);
				case "DeviceCMYK":
				case "CMYK":
					return new DeviceCmykColorSpace(obj);
				case "CalGray":
					return new CalGrayColorSpace(obj);
				case "CalRGB":
					return new CalRgbColorSpace(obj);
				case "Lab":
					return new LabColorSpace(obj);
				case "Pattern":
					return new PatternColorSpace(obj);
				case "Separation":
					return new SeparationColorSpace(obj);
				case "DeviceN":
					return new DeviceNColorSpace(obj);
			}
			return null;
		}
	}
}
