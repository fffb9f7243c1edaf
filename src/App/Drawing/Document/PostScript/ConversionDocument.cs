using App.Core;

namespace App.Drawing.Document.PostScript
{
	/// <summary>
	/// The document a PostScriptWriter writes for: the writer logs its font problems to Log.
	/// </summary>
	internal interface ConversionDocument
	{
		Recorder Log { get; }
	}
}
