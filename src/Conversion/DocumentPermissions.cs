/*
 * Presents the Permissions flags of a DocumentInfo as four boolean properties. Each getter tests
 * one flag and each setter sets or clears it. Setters work only when the format given at
 * construction is Pdf2; any other format makes a setter throw InvalidOperationException, while
 * getters still read the flags. Copy and accessibility are coupled: granting accessibility also
 * grants copy, and revoking a granted copy also revokes accessibility.
 */
namespace Conversion {
	/// <summary>
	/// Control what user can do and what not with the PDF document
	/// </summary>
	internal class DocumentPermissions {
		
		/// <summary>
		/// The setters below write to the Permissions of the DocumentInfo passed here, and the
		/// getters read them back from it.
		/// </summary>
		internal DocumentPermissions(App.Core.DocumentInfo documentInfo, DestinationFormat format) {
			this.documentInfo = documentInfo;
			this.format = format;
		}

		public bool AllowCopy {
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.CopyContent) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
						if (value) {
							documentInfo.Permissions |= App.Core.PermissionFlags.CopyContent;
						} else {
							// Revoking copy clears accessibility only when copy was granted
							// before; if the copy flag is already clear, ExtractForAccessibility
							// is left as it is.
							if (AllowCopy) {
								documentInfo.Permissions &= ~App.Core.PermissionFlags.CopyContent;
								// The false branch of AllowAccessibility clears only its own flag
								// and does not call back into AllowCopy, so the two setters end
								// after one step.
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
			// Printing is tied to the PrintLowQuality flag alone.
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.PrintLowQuality) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
					if (value) {
						documentInfo.Permissions |= App.Core.PermissionFlags.PrintLowQuality;
					} else {
						documentInfo.Permissions &= ~App.Core.PermissionFlags.PrintLowQuality;
					}
					break;
					default:
						throw new System.InvalidOperationException(string.Format("{0} destinations don't support access permissions.", format));
				}
			}
		}
		
		public bool AllowAccessibility {
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.ExtractForAccessibility) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
					if (value) {
						documentInfo.Permissions |= App.Core.PermissionFlags.ExtractForAccessibility;
						// AllowCopy's true branch only ORs in CopyContent, so granting
						// accessibility sets both flags without the setters calling each other in
						// a loop.
						AllowCopy = true;
					} else {
						documentInfo.Permissions &= ~App.Core.PermissionFlags.ExtractForAccessibility;
					}
					break;
					default:
						throw new System.InvalidOperationException(string.Format("{0} destinations don't support access permissions.", format));
				}
			}
		}
		
		public bool AllowEditing {
			get { return (documentInfo.Permissions & App.Core.PermissionFlags.ModifyContents) != 0; }
			set {
				switch (format) {
					case DestinationFormat.Pdf2:
					if (value) {
						// Enabling adds both Annotate and ModifyContents, but disabling clears only
						// ModifyContents, so Annotate stays set once it has been granted.
						documentInfo.Permissions |= App.Core.PermissionFlags.Annotate | App.Core.PermissionFlags.ModifyContents;
					} else {
						documentInfo.Permissions &= ~App.Core.PermissionFlags.ModifyContents;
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
