using System;

namespace App.Markers
{
	internal class BorderEffect
	{
		private PdfDictionary dictionary = null;
		public PdfDictionary Dictionary { get { return dictionary; } set { dictionary = value; } }

		public BorderEffect(PdfDictionary dictionary) { this.dictionary = dictionary; }



		/// <summary>The kind of the border effect.</summary>
		public EffectKind Kind
		{
			get
			{
				PdfName style = dictionary["S"] as PdfName;

				// A missing S entry, or one that is not a name, reads as None.
				if (style == null) return EffectKind.None;

				switch (style.Value)
				{
					case "S":
						return EffectKind.None;
					case "C":
						return EffectKind.Cloudy;
					default:
						// A missing entry reads as None, but an unrecognized name raises an
						// exception.
						throw new System.Exception("Unknown border effect");
				}
			}
			set
			{
				// Any kind other than Cloudy, including values outside the two handled cases, is
				// written as S.
				string name = "S";
				switch (value)
				{
					case EffectKind.None:
						name = "S";
						break;
					case EffectKind.Cloudy:
						name = "C";
						break;
				}
				dictionary["S"] = PdfFactory.CreateName(name);
			}
		}

		/// <summary>The intensity of the border effect.</summary>
		public int Intensity
		{
			get
			{
				PdfNumber number = dictionary["I"] as PdfNumber;
				// A missing intensity reads as 0.
				if (number == null) return 0;

				return number.IntValue;
			}
			set
			{
				dictionary["I"] = PdfFactory.CreateInteger(value);
			}
		}
	}
}
