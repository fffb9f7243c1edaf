/*
 * Abstract, serializable model of toolbar layouts. It maps each toolbar id to a flat list holding
 * a show flag followed by button id and enabled pairs, and also keeps the ordered list of toolbar
 * ids and two edit flags. Subclasses supply button names, icon indices and defaults through the
 * virtual members. Load and Save write the whole object as SOAP, and Load returns null on any
 * failure. Clone gives a copy whose lists can be edited without touching the source.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;

namespace App.Controls.Common.Persistence{
	[Serializable]
	internal abstract class ToolbarConfiguration : ICloneable {

		// Toolbar id -> list of [show, buttonId, enabled, buttonId, enabled, ...]
		protected Hashtable buttonLayouts = new Hashtable();
		/// <summary>
		/// The order of ids here sets the order of toolbars in the customize dialog's combo box,
		/// which maps selections back by position.
		/// </summary>
		protected ArrayList groupIds = new ArrayList();
		protected bool canEdit = true;
		protected bool canReset = true;

		public Hashtable ButtonLayouts {
			get{
				return this.buttonLayouts;
			}
		}

		public ArrayList GroupIds {
			get{
				return this.groupIds;
			}
		}

		public bool CanEdit {
			get{
				return this.canEdit;
			}
			set{
				this.canEdit = value;
			}
		}

		public bool CanReset {
			get{
				return this.canReset;
			}
			set{
				this.canReset = value;
			}
		}

		protected ToolbarConfiguration(){
		}

		/// <summary>
		/// This returns null instead of throwing when the file is missing, unreadable or holds an
		/// object of another type, so callers must check the result.
		/// </summary>
		public static ToolbarConfiguration Load(string filename) {
			FileStream fs = null;

			try{
				fs = File.OpenRead(filename);
				SoapFormatter serializer = new SoapFormatter();
				ToolbarConfiguration config = (ToolbarConfiguration)serializer.Deserialize(fs);
				fs.Close();
				return config;
			}
			catch(Exception){
				if(fs != null){
					fs.Close();
				}
				return null;
			}
		}

		public void Save(string filename) {
			FileStream fs = null;

			try {
				fs = File.Create(filename);
				SoapFormatter serializer = new SoapFormatter();
				serializer.Serialize(fs,this);
				fs.Close();
			}
			catch(Exception){
				if(fs != null) {
					fs.Close();
				}
			}
		}

		/// <summary>
		/// The base version does nothing, so Reset has no effect unless a subclass overrides this.
		/// </summary>
		public virtual void ResetToDefaults() {
		}

		public virtual string GetButtonName(int buttonId) {
			return string.Empty;
		}

		/// <summary>
		/// A return of -1 gives the list item no image from the image list.
		/// </summary>
		public virtual int GetButtonIconIndex(int buttonId) {
			return -1;
		}

		// Copies the group list and every button layout list so the copy can be edited separately
		public object Clone() {
			// MemberwiseClone copies the list references, not the lists, so both collections are
			// replaced below.
			ToolbarConfiguration copy = (ToolbarConfiguration)this.MemberwiseClone();

			copy.groupIds = new ArrayList();
			foreach(object groupId in this.groupIds) {
				copy.groupIds.Add(groupId);
			}

			copy.buttonLayouts = new Hashtable();
			// Keys are enumerated as int, so a key of any other type would throw here. Entries are
			// boxed ints and bools, so copying each list's items is enough to make edits
			// independent.
			foreach(int toolbarId in this.buttonLayouts.Keys) {
				ArrayList source = (ArrayList)this.buttonLayouts[toolbarId];
				ArrayList layout = new ArrayList();
				foreach(object entry in source) {
					layout.Add(entry);
				}
				copy.buttonLayouts.Add(toolbarId, layout);
			}
			return copy;
		}
	}
}
