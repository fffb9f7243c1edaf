namespace App.Controls.Commands
{
	/// <summary>
	/// Marks a command that acts as a button.
	/// </summary>
	internal interface IButtonCommand
	{
	}
}
