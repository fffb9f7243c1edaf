/*
 * Forwards setting lookups, the setting count and an availability check to a ColorSpace source,
 * returning "", -1 or false when that source is null.
 */
namespace Core.Legacy
{
	internal class SettingsAdapter : App.Core.ConverterHost
	{
		private ColorSpace source;

		public SettingsAdapter( ColorSpace settingsSource ) { source = settingsSource; }

		public string GetSetting( string name )
		{
			if( source == null ) return "";
			return source.GetSetting( name );
		}

		public int GetSettingCount()
		{
			if( source == null ) return -1;
			return source.GetSettingCount();
		}

		public bool IsAvailable()
		{
			if( source == null ) return false;
			return source.IsAvailable();
		}
	}
}
