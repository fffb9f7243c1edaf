using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using App.Designers.Layout;
using DisplayNameAttribute = App.Core.ConfigurableObject.DisplayNameAttribute;

namespace App.Controls.Configuration {
	/// <summary>
	/// Identifies the readonly status of the property
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field), Serializable]
	sealed class ReadOnlyPropertyAttribute : Attribute {
		private bool m_IsReadOnly;
		public bool IsReadOnly { get { return m_IsReadOnly; } set { m_IsReadOnly = value; } }
		public ReadOnlyPropertyAttribute(bool readOnly) {
			m_IsReadOnly = readOnly;
		}
		/// <summary>
		/// Set the readonly status of the property
		/// </summary>
		/// <param name="descriptor">Property descriptior</param>
		/// <param name="readOnly">Boolean flag to set the status</param>
		public static void SetReadOnlyProperty(PropertyDescriptor descriptor, bool readOnly) {
			// Has no effect when the property carries no ReadOnlyPropertyAttribute; the attribute
			// can only be toggled here, not added.
			ReadOnlyPropertyAttribute attribute = descriptor.Attributes[typeof(ReadOnlyPropertyAttribute)] as ReadOnlyPropertyAttribute;
			if (attribute != null)
				attribute.IsReadOnly = readOnly;
		}
		/// <summary>
		/// Set the readonly  property based on the display name
		/// </summary>
		/// <param name="o">Object implementing the property</param>
		/// <param name="name">Property name</param>
		/// <param name="readOnly">Boolean flag to set the status</param>
		public static void SetReadOnlyPropertyByName(object o, string name, bool readOnly) {
			// Matches the first property whose display name equals name and stops there, even if
			// that property has no ReadOnlyPropertyAttribute. Nothing happens when no name
			// matches. The attribute instance is changed in place, and that instance is what
			// WrappedPropertyDescriptor.IsReadOnly reads.
			PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(o, true);
			foreach (PropertyDescriptor descriptor in descriptors) {
				if (new WrappedPropertyDescriptor(descriptor).DisplayName == name) {
					ReadOnlyPropertyAttribute attribute = descriptor.Attributes[typeof(ReadOnlyPropertyAttribute)] as ReadOnlyPropertyAttribute;
					if (attribute == null)
						break;
					else
						attribute.IsReadOnly = readOnly;
					break;
				}
			}
		}
		/// <summary>
		/// Same as the overload above, but the property's category must also equal category
		/// exactly.
		/// </summary>
		public static void SetReadOnlyPropertyByName(object o, string name, string category, bool readOnly) {
			PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(o, true);
			foreach (PropertyDescriptor descriptor in descriptors) {
				if (new WrappedPropertyDescriptor(descriptor).DisplayName == name && descriptor.Category == category) {
					ReadOnlyPropertyAttribute attribute = descriptor.Attributes[typeof(ReadOnlyPropertyAttribute)] as ReadOnlyPropertyAttribute;
					if (attribute == null)
						break;
					else
						attribute.IsReadOnly = readOnly;
					break;
				}
			}
		}
	}
	/// <summary>
	/// Enum type converter that supports DisplayNameAttribute
	/// </summary>
	class EnumConverter : System.ComponentModel.EnumConverter {
		Type m_EnumType;

		public EnumConverter(Type type) : base(type) {
			m_EnumType = type;
		}

		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destType) {
			return destType == typeof(string);
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType) {
			// Enum.GetName returns null for a value with no named member, such as a combined flags
			// value, and GetField then throws.
			System.Reflection.FieldInfo fi = m_EnumType.GetField(Enum.GetName(m_EnumType, value));
			DisplayNameAttribute dna = (DisplayNameAttribute)Attribute.GetCustomAttribute(fi, typeof(DisplayNameAttribute));

			if (dna != null)
				return dna.ToString();
			else
				return value.ToString();
		}

		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type srcType) {
			return srcType == typeof(string);
		}

		/// <summary>
		/// Display names are tried first; otherwise the text is parsed as a member name,
		/// case-sensitively. A null or unmatched string makes Enum.Parse throw.
		/// </summary>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			string s = value as string;

			if (s != null) {
				foreach (System.Reflection.FieldInfo fi in m_EnumType.GetFields()) {
					DisplayNameAttribute dna = (DisplayNameAttribute)Attribute.GetCustomAttribute(fi, typeof(DisplayNameAttribute));

					if ((dna != null) && (s.Equals(dna.ToString())))
						return Enum.Parse(m_EnumType, fi.Name);
				}
			}

			return Enum.Parse(m_EnumType, s);
		}
	}
	/// <summary>
	/// Boolean converter that changes representation to Yes/No
	/// </summary>
	class BooleanConverter : System.ComponentModel.BooleanConverter {
		/// <summary>
		/// destType is not checked, and value must be a bool or the cast throws.
		/// </summary>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType) {
			if ((bool)value == false)
				return "No";
			else
				return "Yes";
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			// Only the exact string "Yes" gives true; "yes", "True" or any other text gives false.
			return (string)value == "Yes";
		}
	}

	/// <summary>
	/// Converter to make properties appear as a single expandable class
	/// </summary>
	class ExpandableNestedConverter : ExpandableObjectConverter {
		/// <summary>
		/// Wraps each property so that display names and read-only overrides also apply inside the
		/// expanded node.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, Attribute[] attributes) {
			PropertyDescriptorCollection tempCol = TypeDescriptor.GetProperties(value, true);
			PropertyDescriptorCollection outputCol = new PropertyDescriptorCollection(null);
			for (int i = 0; i < tempCol.Count; i++) {
				outputCol.Add(new WrappedPropertyDescriptor(tempCol[i]));
			}
			return outputCol;
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType) {
			if (destType == typeof(string) && value != null) {
				return value.ToString();
			}
			// Returns null for a null value or for any target type other than string.
			return null;
		}
	}
	#region WrappedPropertyDescriptor class
	class WrappedPropertyDescriptor : PropertyDescriptor {
		PropertyDescriptor m_Descriptor;

		public WrappedPropertyDescriptor(PropertyDescriptor descriptor) : base(descriptor) {
			m_Descriptor = descriptor;
		}

		#region Overrides
		public override string Category {
			get {
				return m_Descriptor.Category;
			}
		}

		/// <summary>
		/// Returns the DisplayNameAttribute text if present, otherwise the raw property name.
		/// SetReadOnlyPropertyByName matches against this same value.
		/// </summary>
		public override string DisplayName {
			get {
				DisplayNameAttribute attr;
				attr = (DisplayNameAttribute)m_Descriptor.Attributes[typeof(DisplayNameAttribute)];
				if (attr != null)
					return attr.ToString();
				else
					return m_Descriptor.Name;
			}
		}

		public override Type ComponentType {
			get {
				return m_Descriptor.ComponentType;
			}
		}

		/// <summary>
		/// A ReadOnlyPropertyAttribute on the property overrides the inner descriptor's read-only
		/// state. It is read on every call, so later changes to it take effect.
		/// </summary>
		public override bool IsReadOnly {
			get {
				ReadOnlyPropertyAttribute attr = m_Descriptor.Attributes[typeof(ReadOnlyPropertyAttribute)] as ReadOnlyPropertyAttribute;
				if (attr != null)
					return attr.IsReadOnly;
				else
					return m_Descriptor.IsReadOnly;
			}
		}

		public override Type PropertyType {
			get {
				return m_Descriptor.PropertyType;
			}
		}

		/// <summary>
		/// A component may arrive as a SortedTypeDescriptor, which is the grid's property owner.
		/// Each accessor unwraps it, because the inner descriptor expects the real object.
		/// </summary>
		public override bool CanResetValue(object component) {
			if (component is SortedTypeDescriptor)
				return m_Descriptor.CanResetValue(((SortedTypeDescriptor)component).Component);
			else
				return m_Descriptor.CanResetValue(component);
		}

		public override object GetValue(object component) {
			if (component is SortedTypeDescriptor)
				return m_Descriptor.GetValue(((SortedTypeDescriptor)component).Component);
			else
				return m_Descriptor.GetValue(component);
		}

		public override void ResetValue(object component) {
			if (component is SortedTypeDescriptor)
				m_Descriptor.ResetValue(((SortedTypeDescriptor)component).Component);
			else
				m_Descriptor.ResetValue(component);
		}

		public override void SetValue(object component, object value) {
			if (component is SortedTypeDescriptor)
				m_Descriptor.SetValue(((SortedTypeDescriptor)component).Component, value);
			else
				m_Descriptor.SetValue(component, value);
		}

		public override bool ShouldSerializeValue(object component) {
			if (component is SortedTypeDescriptor)
				return m_Descriptor.ShouldSerializeValue(((SortedTypeDescriptor)component).Component);
			else
				return m_Descriptor.ShouldSerializeValue(component);
		}

		#endregion
		}
	#endregion
	#region CustomTypeDescriptor classes
	/// <summary>
	/// Presents an object to the property grid with its properties in ObjectAttribute order, each
	/// wrapped for display names and read-only overrides. The list is built once in the constructor
	/// and returned for every query, ignoring any attribute filter.
	/// </summary>
	class SortedTypeDescriptor : ICustomTypeDescriptor {
	object m_object;
		PropertyDescriptorCollection m_Properties;

		public SortedTypeDescriptor(object obj) {
			m_object = obj;
			// Passing true skips any custom type descriptor the object supplies.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(obj, true);
			ArrayList propList = new ArrayList();
			foreach (PropertyDescriptor p in properties) {
				propList.Add(p);
			}
			propList.Sort(0, propList.Count, new PriorityComparer());
			m_Properties = new PropertyDescriptorCollection(null);
			foreach (PropertyDescriptor p in propList) {
				m_Properties.Add(new WrappedPropertyDescriptor(p));
			}
		}

		public object Component {
			get {
				return m_object;
			}
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes() {
			return new AttributeCollection(null);
		}


		string ICustomTypeDescriptor.GetClassName() {
			return null;
		}

		string ICustomTypeDescriptor.GetComponentName() {
			return null;
		}

		TypeConverter ICustomTypeDescriptor.GetConverter() {
			return null;
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() {
			return null;
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() {
			return null;
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) {
			return null;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() {
			return new EventDescriptorCollection(null);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) {
			return new EventDescriptorCollection(null);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() {
			return m_Properties;
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) {
			return m_Properties;
		}

		/// <summary>
		/// Returning this makes the grid hand this wrapper to each descriptor as the component, and
		/// WrappedPropertyDescriptor unwraps it back to the real object.
		/// </summary>
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) {
			return this;
		}


	}
	#endregion
	#region PropertyDescriptorComparer
	class PriorityComparer : IComparer {
		#region IComparer Members

		/// <summary>
		/// Properties compare by ObjectAttribute.Index only when both carry the attribute; if
		/// either lacks it, they compare equal. Example: indices 3 and 1 give 2, so the second
		/// sorts first. ArrayList.Sort is not stable, so equal items may come out in any order.
		/// </summary>
		public int Compare(object x, object y) {
			AttributeCollection aX = (x as PropertyDescriptor).Attributes;
			AttributeCollection aY = (y as PropertyDescriptor).Attributes;
			int iAX = 0;
			int iAY = 0;
			ObjectAttribute oaX = aX[typeof(ObjectAttribute)] as ObjectAttribute;
			ObjectAttribute oaY = aY[typeof(ObjectAttribute)] as ObjectAttribute;
			if (oaX != null && oaY != null) {
				iAX = oaX.Index;
				iAY = oaY.Index;
			}
			return (iAX - iAY);
		}

		#endregion
	}
	#endregion
	/// <summary>
	/// A group of mergeable documents.
	/// </summary>
	[Serializable]
	internal class DocumentGroup {
		protected string m_Header;
		protected ArrayList m_Documents;
		protected object tag = null;
		protected bool m_Active;
		protected bool m_CanContainDocumentGroups;

		public string Header { get {return m_Header;} set {m_Header = value;}}
		/// <summary>
		/// The member documents of this group
		/// </summary>
		public ArrayList Documents {
			get {return m_Documents;}
		}
		/// <summary>
		/// Arbitrary object, you can append custom state data to the group
		/// </summary>
		public object Tag {get {return tag;} set {tag = value;}}
		public bool Active {get {return m_Active;}}
		public bool CanContainDocumentGroups {get {return m_CanContainDocumentGroups;}}

		/// <summary>
		/// Create a new empty instance of a document group
		/// </summary>
		public DocumentGroup(string documentHeader, bool active, bool canContainDocumentGroups) {
			// A null or empty header is replaced by a time-stamped default.
			if (documentHeader != null && documentHeader != string.Empty) {
				m_Header = documentHeader;
			} else {
				m_Header = defaultGroupHeader();
			}
			m_Active = active;
			m_CanContainDocumentGroups = canContainDocumentGroups;
			m_Documents = new ArrayList();
		}

		/// <summary>
		/// Adds a new document to the list
		/// </summary>
		public void AddDocument(string documentHeader, string templatePath, string outputPath) {
			// Documents and nested groups share one list, so Documents may hold both Document2 and
			// DocumentGroup items. Active gates documents only, and CanContainDocumentGroups gates
			// groups only.
			if (m_Active) 
				m_Documents.Add(new Document2(documentHeader, templatePath, outputPath));
			else 
				throw new Exception("Cannot add document to the group that doesn't accept documents.");
		}
		/// <summary>
		/// Add document to the group
		/// </summary>
		/// <param name="addMe">information object</param>
		public void AddDocument(Document2 addMe) {
			if(m_Active)
				m_Documents.Add(addMe);
			else
				throw new Exception("Cannot add document to the group that doesn't accept documents.");
		}
		/// <summary>
		/// Adds a new group to the list
		/// </summary>
		public void AddGroup(DocumentGroup addMe) {
			if (m_CanContainDocumentGroups)
				m_Documents.Add(addMe);
			else
				throw new Exception("Cannot add document group to the group that doesn't accept document groups.");
		}

		/// <summary>
		/// The default group header that will be applied if none is specified by the user.
		/// </summary>
		/// <returns>The default group header (the current date and time).</returns>
		public static string defaultGroupHeader() {
			// Uses the current culture's short formats, so the text differs by locale. The two
			// separate reads of the clock can straddle a minute boundary.
			return "Documents Group (" + DateTime.Now.ToShortDateString() + ", " + DateTime.Now.ToShortTimeString() + ")";
		}
	}
	/// <summary>
	/// Recently used documents, subjects and groups.
	/// </summary>
	[Serializable]
	internal class DocumentHistory {
		protected ArrayList recentDocumentsList;
		protected ArrayList recentSubjectsList;
		protected ArrayList groupSettingsList;
		protected ArrayList additionalList;
		/// <summary>
		/// Maximum length for each recent list.
		/// </summary>
		protected int depth = 8;
		protected bool recentItems;
		protected string recentLocation;

		public ArrayList RecentDocumentsList {
			get {
				return recentDocumentsList;
			}
		}
		public System.Collections.ArrayList RecentSubjectsList {
			get {
				return this.recentSubjectsList;
			}
		}
		public System.Collections.ArrayList RecentGroupsList {
			get {
				return this.groupSettingsList;
			}
		}
		public System.Collections.ArrayList AdditionalList {
			get {
				return this.additionalList;
			}
		}
		public int RecentListDepth {
			get {
				return depth;
			}
			set {
				depth = value;
			}
		}

		public enum ShowDocumentMode {
			[DisplayName("Show Nearest Document")]    ShowNearest,
			[DisplayName("Show First Document")]      ShowFirst,
			[DisplayName("Show Last Document")]       ShowLast,
			[DisplayName("Show Previous Active Document")] ShowPrevious,
		}

		public bool ShowRecentList {
			get {
				return this.recentItems;
			}
			set {
				this.recentItems = value;
			}
		}
		public string RecentSelectDir {
			get {
				return this.recentLocation;
			}
			set {
				this.recentLocation = value;
			}
		}

		/// <summary>
		/// Add a file to the recent lists.
		/// </summary>
		public void AddRecentDocument(string document, string subject, string groupInfo) {
			// Keeps a move-to-front list: an existing equal entry is removed, the new one goes to
			// index 0, and the tail is cut to depth. Example: with depth 8 and 8 entries, a new
			// document drops the oldest, while re-adding an existing one only reorders. depth must
			// be at least 0, because a negative depth removes from an empty list and throws.
			if (document != null) {
				if (recentDocumentsList.Contains(document)) //Item is already on list
					recentDocumentsList.Remove(document); //Remove the old one
				recentDocumentsList.Insert(0, document); //Put the new one on the top
				//Trim the list to length
				while (recentDocumentsList.Count > depth)
					this.recentDocumentsList.RemoveAt(recentDocumentsList.Count - 1);
			}

			// The subject is recorded even when document is null.
			if (subject != null) {
				if (recentSubjectsList.Contains(subject)) //Item is already on list
					recentSubjectsList.Remove(subject); //Remove the old one
				this.recentSubjectsList.Insert(0, subject); //Put the new one on the top
																										//Trim the list to length
				while (recentSubjectsList.Count > depth)
					this.recentSubjectsList.RemoveAt(recentSubjectsList.Count - 1);
			}
			// Document2 equality decides which earlier entry is replaced.
			if (document != null) {
				Document2 newMergeInfo = new Document2(document, subject, groupInfo);
				foreach (Document2 mi in this.groupSettingsList)
					if (newMergeInfo.Equals(mi)) {
						this.groupSettingsList.Remove(mi);
						// Breaking right after Remove is required, because continuing the foreach
						// over a modified ArrayList would throw.
						break;
					}
				this.groupSettingsList.Insert(0, newMergeInfo);
				//Trim the list to length
				while (groupSettingsList.Count > depth)
					this.groupSettingsList.RemoveAt(groupSettingsList.Count - 1);
			}
		}

		/// <summary>
		/// Create a new set of empty recent lists.
		/// </summary>
		public DocumentHistory() {
			this.groupSettingsList = new System.Collections.ArrayList();
			this.recentDocumentsList = new ArrayList();
			this.recentSubjectsList = new ArrayList();
			this.additionalList = new ArrayList();
			this.recentLocation = System.String.Empty;
		}
	}
	/// <summary>
	/// Index of the menu bar groups and their entries, kept between sessions
	/// </summary>
	[Serializable]
	internal class DocumentTreeIndex {
		protected Hashtable groupStates;
		protected Hashtable selectedChildren;
		protected ArrayList expandedGroups;
		protected bool restoreLayout = true;

		public Hashtable GroupStates {
			get {
				return groupStates;
			}
		}
		public Hashtable SelectedChildren {
			get {
				return selectedChildren;
			}
		}
		public ArrayList ExpandedGroups {
			get {
				return expandedGroups;
			}
			set {
				expandedGroups = value;
			}
		}
		public bool RestoreLayout {
			get {
				return restoreLayout;
			}
			set {
				restoreLayout = value;
			}
		}

		/// <summary>
		/// Snapshots only top-level group items: the keys of expanded groups and, for each group,
		/// the keys of every checked checkable descendant at any depth. Duplicate group keys make
		/// Hashtable.Add throw.
		/// </summary>
		public DocumentTreeIndex(MenuBar menuBar) {
			groupStates = new Hashtable();
			selectedChildren = new Hashtable();
			expandedGroups = new ArrayList();
			ArrayList children;
			foreach (CommandHost group in menuBar.Items) {
				if (group.IsGroup) {
					if (group.IsExpanded)
						expandedGroups.Add(group.Key);
					children = new ArrayList();
					CollectSelectedChildren(group, children);
					selectedChildren.Add(group.Key, children);
				}
			}
		}

		/// <summary>
		/// Walks depth-first, adding a parent before its children.
		/// </summary>
		protected void CollectSelectedChildren(CommandHost parent, ArrayList list) {
			foreach (CommandHost child in parent.Items) {
				if (child.IsCheckable && child.IsChecked)
					list.Add(child.Key);
				if (child.Items.Count > 0)
					CollectSelectedChildren(child, list);
			}
		}

		public void CaptureGroupStates(MenuBar menuBar) {
			// Cleared first so that a repeated capture does not hit Hashtable.Add on existing
			// keys.
			groupStates.Clear();
			foreach (CommandHost group in menuBar.Items) {
				if (group.IsGroup)
					groupStates.Add(group.Key, group.State.Value);
			}
		}
	}
	/// <summary>
	/// Serializable key/value store
	/// </summary>
	[Serializable]
	internal class SettingsStore : ICloneable {
		protected Hashtable MyConfigPreferences;
		protected DocumentHistory MyConfig;
		protected DocumentTreeIndex MySchema;

		/// <summary>
		/// Return the recent documents data for this session.
		/// </summary>
		public DocumentHistory AppConfig {
			get {
				return this.MyConfig;
			}
		}
		/// <summary>
		/// Return the menu index for this session.
		/// </summary>
		public DocumentTreeIndex Schema {
			get {
				return this.MySchema;
			}
		}

		public System.Collections.ICollection DictKeys {
			get {
				return this.MyConfigPreferences.Keys;
			}
		}

		/// <summary>
		/// Create a new preferences object
		/// </summary>
		/// <param name="menuBar">Menu bar from which the menu index is built.</param>
		public SettingsStore(MenuBar menuBar) {
			MyConfigPreferences = new Hashtable();
			MyConfig = new DocumentHistory();
			MySchema = new DocumentTreeIndex(menuBar);
		}

		/// <summary>
		/// Add a value wit the supplied key to the hashtable.
		/// </summary>
		/// <param name="prop">Property to store</param>
		/// <param name="value">Value to assign to the property during storage</param>
		public void SetProperty(string prop, object value) {
			// Remove-then-Add replaces an existing value, since Hashtable.Add alone would throw on
			// a duplicate key. A null prop throws.
			if (this.MyConfigPreferences.ContainsKey(prop))
				this.MyConfigPreferences.Remove(prop);
			this.MyConfigPreferences.Add(prop, value);
		}
		/// <summary>
		/// Return the value stored in a key/value pair.
		/// </summary>
		/// <param name="prop">Property to retrieve from the local store.</param>
		/// <returns>The value associated with the key.</returns>
		public object GetProperty(string prop) {
			// A missing key and a stored null both return null; use HasProperty to tell them
			// apart.
			if (this.MyConfigPreferences.ContainsKey(prop))
				return this.MyConfigPreferences[prop];
			else
				return null;
		}
		/// <summary>
		/// Check to see if a key exists
		/// </summary>
		/// <param name="prop">Query value to locate</param>
		/// <returns>Boolean value indicating presence or absence of a value for the key supplied in the store.</returns>
		public bool HasProperty(string prop) {
			return this.MyConfigPreferences.ContainsKey(prop);
		}

		/// <summary>
		/// A missing file yields a fresh store built from the menu bar. The FileNotFoundException
		/// catch covers the file vanishing between Exists and OpenRead; other I/O errors still
		/// propagate.
		/// </summary>
		public static SettingsStore LoadFromFile(string filePath, MenuBar menuBar) {
			try {
				if (System.IO.File.Exists(filePath)) {
					using (System.IO.FileStream textStore = System.IO.File.OpenRead(filePath)) {
						return LoadFromStream(textStore, menuBar);
					}
				} else {
					return new SettingsStore(menuBar);
				}
			}
			catch (System.IO.FileNotFoundException) {
				return new SettingsStore(menuBar);
			}
		}

		/// <summary>
		/// Create a new instance of the preferences object from a stream.
		/// </summary>
		/// <param name="inStream">Stream from which the preferences object is read.</param>
		/// <param name="menuBar">Menu bar used when a new object has to be created.</param>
		/// <returns>A new instance of the preferences object from the stream.</returns>
		public static SettingsStore LoadFromStream(System.IO.Stream inStream, MenuBar menuBar) {
			// Any failure while deserializing, including a corrupt or foreign file, is swallowed
			// and replaced by a fresh store. The menu bar is used only for that fallback; a loaded
			// store keeps the menu index it was saved with.
			try {
				System.Runtime.Serialization.Formatters.Soap.SoapFormatter Serializer = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
				SettingsStore Loaded = (SettingsStore)Serializer.Deserialize(inStream);
				return Loaded;
			}
			catch {
				return new SettingsStore(menuBar);
			}
		}

		/// <summary>
		/// Serializes into memory before calling File.Create, so a serialization failure throws
		/// before the existing file is truncated. Only a complete image is ever written.
		/// </summary>
		public static void WriteToFile(string filePath, SettingsStore data) {
			using (System.IO.MemoryStream memStream = new System.IO.MemoryStream()) {
				WriteToStream(memStream, data);
				using (System.IO.FileStream textStore = System.IO.File.Create(filePath)) {
					memStream.WriteTo(textStore);
				}
			}
		}

		public static void WriteToStream(System.IO.Stream outStream, SettingsStore data) {
			System.Runtime.Serialization.Formatters.Soap.SoapFormatter Serializer = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter();
			Serializer.Serialize(outStream, data);
		}

		#region ICloneable Members

		/// <summary>
		/// Create a new instance of the preferences object from a current instance with same data.
		/// </summary>
		public object Clone() {
			// Deep copy by SOAP round trip. Every value stored with SetProperty, and everything
			// reachable from the history and index, must be serializable by SoapFormatter, or
			// Serialize throws here. Rewinding to 0 is required because the stream sits at its end
			// after writing.
			using (System.IO.MemoryStream memStream = new System.IO.MemoryStream()) {
				WriteToStream(memStream, this);
				memStream.Seek(0, System.IO.SeekOrigin.Begin);
				return LoadFromStream(memStream, null);
			}
			}
		#endregion
			}
	/// <summary>
	/// A configurable object that works on the settings for the current session
	/// </summary>
	/// <remarks>User preference pages should inherit from this class in order to be willing to save additional values in the peristent data store.
	/// </remarks>
	internal abstract class ConfigurationHolder {
		protected SettingsStore appSettings;

		/// <summary>
		/// Return the current value of the working copy of the persistent data.
		/// </summary>
		[BrowsableAttribute(false)]
		public SettingsStore ApplicationSettings {
			get {
				return appSettings;
			}
		}

		/// <summary>
		/// Return the recent documents data of the settings.
		/// </summary>
		[BrowsableAttribute(false)]
		public DocumentHistory AppConfig {
			get {
				return appSettings.AppConfig;
			}
		}

		/// <summary>
		/// Return the menu index of the settings.
		/// </summary>
		[BrowsableAttribute(false)]
		public DocumentTreeIndex Schema {
			get {
				return appSettings.Schema;
			}
		}

		/// <summary>
		/// Create a new instnace of the page.
		/// </summary>
		/// <param name="applicationSettings">Application settings object to work on.</param>
		public ConfigurationHolder(SettingsStore applicationSettings) {
			appSettings = applicationSettings;
		}
		/// <summary>
		/// Create a copy from an existing page
		/// </summary>
		public ConfigurationHolder Clone() {
			// MemberwiseClone is shallow, so fields declared in derived classes stay shared with
			// the source. Only the settings store is replaced by an independent copy, so edits on
			// the clone reach the original only through explicit copying.
			ConfigurationHolder newPage = MemberwiseClone() as ConfigurationHolder;
			newPage.appSettings = (SettingsStore)appSettings.Clone();
			return newPage;
		}
	}
	}
