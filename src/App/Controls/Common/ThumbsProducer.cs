/*
 * Declares the callback signature for reporting a changed non-generic Queue.
 */
using App.Controls.Common.Registration;
using System.Collections;

namespace App.Controls.Common
{
	internal delegate void QueueChangedHandler( Queue queue );
}
