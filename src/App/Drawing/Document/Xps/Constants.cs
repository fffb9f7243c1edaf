/*
 * Contract for exporting a resource of a given ResourceKind into a zip archive stream or as XML,
 * with WriteXml returning a bool; also declares the read and write access modes.
 */
using System;

namespace App.Drawing.Document.Xps
{
	internal interface IDocumentExporter
	{
		ResourceKind Type { get; }
		string Extension2 { get; }

		string FileName { get; set; }

		void WriteArchive( App.Compression.Options.ZipOutputStream stream );
		bool WriteXml( System.Xml.XmlTextWriter writer );
	}

	internal enum AccessMode
	{
		Read, Write
	}

	internal enum ResourceKind
	{
		Font,
		Image,
		Color,
		Form,
		Annotation,
	}
}
