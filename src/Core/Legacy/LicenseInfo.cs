/*
 * Holds a license key, an owner and a permission set, plus an isDefault flag. The flag stays true
 * only until a non-empty key or owner, or any permission set, is assigned.
 */
namespace Core.Legacy
{
	[System.Obsolete( "Usage of the Dalronia.Publisher namespace classes is recomended." )]
	internal class LicenseInfo
	{	
		public LicenseInfo()
		{
			permissions = PermissionSet.AllowAll;
			isDefault = true;
		}
		
		public LicenseInfo( PermissionSet permissionSet, string keyValue )
		{
			key = keyValue;
			permissions = permissionSet;
			isDefault = false;
		}
		
		public LicenseInfo( PermissionSet permissionSet, string keyValue, string ownerName )
		{
			key = keyValue;
			owner = ownerName;
			permissions = permissionSet;
			isDefault = false;
		}

		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
				// A null or empty key leaves isDefault as it was. Nothing here sets the flag back
				// to true.
				if( key != null && key.Length != 0 ) isDefault = false;
			}
		}

		public string Owner
		{
			get
			{
				return owner;
			}
			set
			{
				owner = value;
				if( owner != null && owner.Length != 0 ) isDefault = false;
			}
		}

		public PermissionSet Permissions
		{
			get
			{
				return permissions;
			}

			set
			{
				permissions = value;
				isDefault = false;
			}
		}
	
		private string		key;
		private string		owner;
		private PermissionSet		permissions;

		internal bool isDefault = true;
	}
}
