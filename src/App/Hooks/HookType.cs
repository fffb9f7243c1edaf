namespace App.Hooks
{
	/// <summary>
	/// Kind of a Windows hook (the WH_ values of SetWindowsHookEx)
	/// </summary>
	internal enum HookType : int
	{
		Cbt = 5 // WH_CBT
	}
}
