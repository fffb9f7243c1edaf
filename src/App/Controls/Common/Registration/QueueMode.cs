/*
 * Two-state queuing switch; Disabled is 0, so unset fields default to it.
 */
namespace App.Controls.Common.Registration
{
	internal enum QueueMode
	{
		Disabled,
		Enabled
	}
}
