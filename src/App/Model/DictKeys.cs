namespace App.Model
{
	/// <summary>
	/// Keys of the font dictionaries: the CFF DICT operators (an escaped operator 12 x is 1200 + x),
	/// and FontInfo, the Type 1 sub-dictionary whose entries CFF keeps in the Top DICT.
	/// </summary>
	enum DictKeys
	{
		FontInfo = -1,
		Version = 0,
		Notice = 1,
		FullName = 2,
		FamilyName = 3,
		Weight = 4,
		FontBBox = 5,
		BlueValues = 6,
		OtherBlues = 7,
		FamilyBlues = 8,
		FamilyOtherBlues = 9,
		StdHW = 10,
		StdVW = 11,
		UniqueID = 13,
		XUID = 14,
		Charset = 15,
		Encoding = 16,
		CharStrings = 17,
		Private = 18,
		Subrs = 19,
		DefaultWidthX = 20,
		NominalWidthX = 21,
		Copyright = 1200,
		IsFixedPitch = 1201,
		ItalicAngle = 1202,
		UnderlinePosition = 1203,
		UnderlineThickness = 1204,
		PaintType = 1205,
		CharstringType = 1206,
		FontMatrix = 1207,
		StrokeWidth = 1208,
		SyntheticBase = 1220,
		PostScript = 1221,
		BaseFontName = 1222,
		BaseFontBlend = 1223,
		ROS = 1230,
		CIDFontVersion = 1231,
		CIDFontRevision = 1232,
		CIDFontType = 1233,
		CIDCount = 1234,
		UIDBase = 1235,
		FDArray = 1236,
		FDSelect = 1237,
		FontName = 1238
	}
}
