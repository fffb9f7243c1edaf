/*
 * Named, extension-tagged factory that builds a DocumentModel from a Recorder and ConfigNode, and
 * can be configured with a node, an enabled flag and a path.
 */
using Reader.Drawing;
using App.Drawing.Document;

using App.Core;

namespace App.Drawing.Document.Loaders
{
	internal interface ISourceFactory
	{
		DocumentModel Create( Recorder recorder, ConfigNode config );

		void Configure( ConfigNode config, bool enabled, string path );

		string Name { get; }

		string[] Extensions { get; }
	}
}
