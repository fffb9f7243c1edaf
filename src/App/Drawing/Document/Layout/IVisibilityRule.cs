/*
 * A visibility rule with Show and Enabled flags, and a Visible test that returns a bool for given
 * RenderOptions.
 */
namespace App.Drawing.Document.Layout
{
	internal interface IVisibilityRule
	{
		bool Show { get; }
		bool Enabled { get; }

		bool Visible( RenderOptions options );
	}
}
