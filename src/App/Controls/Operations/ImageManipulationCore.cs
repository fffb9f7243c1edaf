/*
 * Declares delegates that load DocumentSettings by path, supply them with no argument, or receive
 * them. Also defines a task contract with Execute, an owning Recorder and an Error property.
 */
using System;
using System.Drawing.Imaging;


using System.Windows.Forms;

using Conversion;
using App.Core;

using App.Controls.Common;
using App.Controls.Common.Registration;

namespace App.Controls.Operations
{
	internal delegate DocumentSettings ResourceLoader( string path );
	internal delegate DocumentSettings ResourceProvider();
	internal delegate void ItemCallback( DocumentSettings settings );

	internal interface ITask
	{
		void Execute();

		Recorder Owner { get; }

		Exception Error { get; }
	}
}
