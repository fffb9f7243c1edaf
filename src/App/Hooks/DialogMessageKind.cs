namespace App.Hooks
{
	/// <summary>
	/// Code of a CBT hook call (the HCBT_ values)
	/// </summary>
	internal enum DialogMessageKind
	{
		CreateWindow = 3, // HCBT_CREATEWND
		DestroyWindow = 4, // HCBT_DESTROYWND
		ActivateWindow = 5 // HCBT_ACTIVATE
	}
}
