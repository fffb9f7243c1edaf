namespace App.Model
{
	/// <summary>
	/// A node that a NodeFilter tests. Nothing in the program builds one yet.
	/// </summary>
	abstract class DocumentNode
	{
	}
}
