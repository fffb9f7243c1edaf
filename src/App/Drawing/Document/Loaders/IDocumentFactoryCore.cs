/*
 * Contract for a document format handler that is named and matched by file extensions. CanOpen
 * tests a source in a given SourceFormat, and Open builds an IDocumentItem from it. Write and
 * preview support are exposed as flags, alongside thumbnail creation and a metadata dictionary.
 */
using System.Collections;
using System.Drawing;

using App.Drawing.Document;

using App.Core;

namespace App.Drawing.Document.Loaders
{
	/// <summary>
	/// Takes any number of untyped arguments, so callers and implementers must agree on their
	/// count, order and types.
	/// </summary>
	internal delegate bool PredicateCallback( params object[] args );

	internal interface IDocumentHandler
	{
		string Name { get; }

		string[] Extensions { get; }

		void Configure( ConfigNode config, bool enabled, string path );

		bool CanOpen( XmlSource source, SourceFormat format, Recorder recorder );

		bool SupportsWrite { get; }

		IDocumentItem Open( XmlSource source, DocumentModel document, Recorder recorder, ConfigNode config, PageBase page );

		bool SupportsPreview { get; }

		Image CreateThumbnail( XmlSource source, DocumentModel document );

		IDictionary Metadata { get; }
	}

	internal enum SourceFormat
	{
		None,
		Xml,
		Stream
	}
}
