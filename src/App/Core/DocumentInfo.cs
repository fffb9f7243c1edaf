using System;

namespace App.Core {
	/// <summary>
	/// The security settings a document is saved with: the user and owner passwords (null for
	/// none) and the permission bits granted to the user.
	/// </summary>
	internal class DocumentInfo {
		private string userPassword;
		private string ownerPassword;
		private PermissionFlags permissions;

		public DocumentInfo() : this(PermissionFlags.AllowAll) {
		}

		public DocumentInfo(PermissionFlags permissions) {
			this.permissions = permissions;
		}

		public string UserPassword {
			get { return userPassword; }
			set { userPassword = value; }
		}

		public string OwnerPassword {
			get { return ownerPassword; }
			set { ownerPassword = value; }
		}

		public PermissionFlags Permissions {
			get { return permissions; }
			set { permissions = value; }
		}
	}
}
