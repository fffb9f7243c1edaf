namespace Conversion {
	/// <summary>
	/// Control what user can do and what not with the PDF document
	/// </summary>
	internal class DocumentPermissions {
		
		/// <summary>
		/// Writes flags into the DocumentInfo shared with the writer, so changes reach the saved
		/// PDF. Every setter throws for formats other than PDF.
		/// </summary>
		internal DocumentPermissions(App.Core.DocumentInfo documentInfo, DestinationFormat format) {
			this.documentInfo = documentInfo;
			this.format = format;
		}

		public bool AllowCopy {
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.Print) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
						if (value) {
							documentInfo.Permissions |= App.Core.PermissionFlags.Print;
						} else {
							// Clearing this also clears AllowAccessibility, which keeps the rule
							// that accessibility is never on while this is off. The check skips
							// that work when the flag is already clear.
							if (AllowCopy) {
								documentInfo.Permissions &= ~App.Core.PermissionFlags.Print;
								AllowAccessibility = false;
							}
						}
					break;
					default:
						throw new System.InvalidOperationException(string.Format("{0} destinations don't support access permissions.", format));
				}
			}
		}
		
		public bool AllowPrinting {
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.Modify) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
					if (value) {
						documentInfo.Permissions |= App.Core.PermissionFlags.Modify;
					} else {
						documentInfo.Permissions &= ~App.Core.PermissionFlags.Modify;
					}
					break;
					default:
						throw new System.InvalidOperationException(string.Format("{0} destinations don't support access permissions.", format));
				}
			}
		}
		
		public bool AllowAccessibility {
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.PrintHighQuality) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
					if (value) {
						documentInfo.Permissions |= App.Core.PermissionFlags.PrintHighQuality;
						// Turning this on also turns AllowCopy on, the mirror of the rule in
						// AllowCopy. This causes no recursion, because AllowCopy calls back only
						// when it is being set to false.
						AllowCopy = true;
					} else {
						documentInfo.Permissions &= ~App.Core.PermissionFlags.PrintHighQuality;
					}
					break;
					default:
						throw new System.InvalidOperationException(string.Format("{0} destinations don't support access permissions.", format));
				}
			}
		}
		
		public bool AllowEditing {
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.Extract) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
					if (value) {
						// Enabling adds both Annotate and Extract, but disabling clears only
						// Extract, so Annotate stays set once it has been granted.
						documentInfo.Permissions |= App.Core.PermissionFlags.Annotate | App.Core.PermissionFlags.Extract;
					} else {
						documentInfo.Permissions &= ~App.Core.PermissionFlags.Extract;
					}
					break;
					default:
						throw new System.InvalidOperationException(string.Format("{0} destinations don't support access permissions.", format));
				}
			}
		}
		private App.Core.DocumentInfo documentInfo;
		private DestinationFormat format;
	}
}
