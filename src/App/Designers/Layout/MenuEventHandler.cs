namespace App.Designers.Layout
{
	internal delegate void MenuEventHandler(CommandHost item);
}
