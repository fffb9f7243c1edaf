namespace Drawing.Document.Pdf
{
	internal enum ScrollDirection
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	internal enum PageLayout2
	{
		Default,
		Continuous,
		Facing,
		Spread,
		Thumbnails
	}

	internal enum ViewOptions
	{
		None,
		Compressed,
		Encrypted,
		Tagged
	}
}
