using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace App.Core {
	/// <summary>
	/// Base of the settings objects. The nested attributes describe how a property is stored in
	/// the configuration file (key, group, kind of value, units, named values) and which methods
	/// of the object answer type-conversion and access questions for it. A PropertyGrid shows
	/// the properties through these attributes: a property whose Group or Dependency is the key
	/// of another property is shown inside that one.
	/// </summary>
	internal abstract class ConfigurableObject : ICustomTypeDescriptor {
		private ConfigurableObject parentNode;

		/// <summary>
		/// The settings object this one was derived from, if any.
		/// </summary>
		[Browsable(false)]
		public ConfigurableObject ParentNode {
			get { return parentNode; }
			set { parentNode = value; }
		}

		#region ICustomTypeDescriptor

		public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
		public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
		public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
		public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
		public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
		public PropertyDescriptor GetDefaultProperty() { return null; }
		public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
		public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
		public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
		public PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
		public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

		/// <summary>
		/// The browsable properties that are not shown inside another one: public properties,
		/// and non-public ones that carry a ConfigProperty.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes) {
			return GetChildProperties(null);
		}

		internal PropertyDescriptorCollection GetChildProperties(string parentKey) {
			ArrayList all = new ArrayList();
			Hashtable keys = new Hashtable();
			foreach (PropertyInfo info in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				MethodInfo getter = info.GetGetMethod(true);
				ConfigPropertyAttribute config = (ConfigPropertyAttribute)Attribute.GetCustomAttribute(info, typeof(ConfigPropertyAttribute));
				if (getter == null || info.GetIndexParameters().Length > 0 || (!getter.IsPublic && config == null)) {
					continue;
				}
				ConfigPropertyDescriptor descriptor = new ConfigPropertyDescriptor(this, info, config);
				all.Add(descriptor);
				keys[descriptor.Key] = descriptor;
			}
			ArrayList shown = new ArrayList();
			foreach (ConfigPropertyDescriptor descriptor in all) {
				string parent = descriptor.ParentKey;
				if (parent != null && !keys.Contains(parent)) {
					parent = null;
				}
				if (parent == parentKey && descriptor.IsBrowsable) {
					shown.Add(descriptor);
				}
			}
			return new PropertyDescriptorCollection((PropertyDescriptor[])shown.ToArray(typeof(PropertyDescriptor)));
		}

		/// <summary>
		/// Runs the method marked to answer kind or access for the property key. The method's
		/// parameters are filled by type from the given values, and its last, out parameter is
		/// the result. False when no method answers.
		/// </summary>
		internal bool CallHandler(string key, ConfigSupportKind kind, AccessMode access, object[] values, out object result) {
			result = null;
			for (Type type = GetType(); type != null; type = type.BaseType) {
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					foreach (ConfigHandlerAttribute handler in method.GetCustomAttributes(typeof(ConfigHandlerAttribute), false)) {
						if (handler.Property != key || (kind != ConfigSupportKind.None ? handler.Support != kind : handler.Access != access)) {
							continue;
						}
						ParameterInfo[] parameters = method.GetParameters();
						object[] args = new object[parameters.Length];
						for (int i = 0; i < parameters.Length - 1; i++) {
							foreach (object value in values) {
								if (value != null && parameters[i].ParameterType.IsInstanceOfType(value) && (parameters[i].ParameterType != typeof(object) || !(value is PropertyDescriptor || value is ITypeDescriptorContext || value is CultureInfo || value is Type))) {
									args[i] = value;
									break;
								}
							}
						}
						object handled = method.Invoke(this, args);
						result = args[args.Length - 1];
						return !(handled is bool) || (bool)handled;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A property of a settings object as the PropertyGrid sees it.
		/// </summary>
		internal class ConfigPropertyDescriptor : PropertyDescriptor {
			private ConfigurableObject owner;
			private PropertyInfo info;
			private ConfigPropertyAttribute config;

			public ConfigPropertyDescriptor(ConfigurableObject owner, PropertyInfo info, ConfigPropertyAttribute config) : base(info.Name, (Attribute[])Attribute.GetCustomAttributes(info, typeof(Attribute))) {
				this.owner = owner;
				this.info = info;
				this.config = config;
			}

			/// <summary>
			/// The config key, else the tag of a child settings object, else the property's name.
			/// </summary>
			public string Key {
				get {
					ConfigTagAttribute tag = (ConfigTagAttribute)Attributes[typeof(ConfigTagAttribute)];
					return (config != null && config.Name != null) ? config.Name : (tag != null && tag.Name != null ? tag.Name : info.Name);
				}
			}

			public string ParentKey {
				get { return config == null ? null : (config.Group != null ? config.Group : config.Dependency); }
			}

			public ConfigurableObject Owner {
				get { return owner; }
			}

			internal object Ask(AccessMode access, object fallback) {
				object result;
				return owner.CallHandler(Key, ConfigSupportKind.None, access, new object[] { this }, out result) ? result : fallback;
			}

			public override bool IsBrowsable {
				get { return (bool)Ask(AccessMode.IsBrowsable, base.IsBrowsable); }
			}

			public override bool IsReadOnly {
				get {
					MethodInfo setter = info.GetSetMethod(true);
					return (bool)Ask(AccessMode.IsReadOnly, setter == null || (setter.IsPrivate && info.GetGetMethod(true).IsPublic));
				}
			}

			public override string Description {
				get { return (string)Ask(AccessMode.Description, base.Description); }
			}

			public override TypeConverter Converter {
				get { return new ConfigValueConverter(this, base.Converter); }
			}

			public override Type ComponentType {
				get { return info.DeclaringType; }
			}

			public override Type PropertyType {
				get { return info.PropertyType; }
			}

			/// <summary>
			/// The value is always the owner's: a property shown inside a group is handed the
			/// group's value as its component.
			/// </summary>
			public override object GetValue(object component) {
				return info.GetValue(owner, null);
			}

			public override void SetValue(object component, object value) {
				info.SetValue(owner, value, null);
				OnValueChanged(component, EventArgs.Empty);
			}

			public override bool CanResetValue(object component) {
				return false;
			}

			public override void ResetValue(object component) {
			}

			public override bool ShouldSerializeValue(object component) {
				return false;
			}
		}

		/// <summary>
		/// Converts a property's value through the owner's handlers, its named values and its
		/// units, and falls back to the converter of the property type.
		/// </summary>
		internal class ConfigValueConverter : TypeConverter {
			private ConfigPropertyDescriptor property;
			private TypeConverter fallback;

			public ConfigValueConverter(ConfigPropertyDescriptor property, TypeConverter fallback) {
				this.property = property;
				this.fallback = fallback;
			}

			private bool Call(ConfigSupportKind kind, out object result, params object[] values) {
				object[] all = new object[values.Length + 1];
				all[0] = property;
				values.CopyTo(all, 1);
				return property.Owner.CallHandler(property.Key, kind, AccessMode.None, all, out result);
			}

			private ValueNameAttribute[] Names {
				get {
					ArrayList names = new ArrayList(property.Attributes.Count);
					foreach (Attribute attribute in property.Attributes) {
						if (attribute is ValueNameAttribute) {
							names.Add(attribute);
						}
					}
					names.Sort(new NameOrder());
					return (ValueNameAttribute[])names.ToArray(typeof(ValueNameAttribute));
				}
			}

			private class NameOrder : IComparer {
				public int Compare(object x, object y) {
					return ((ValueNameAttribute)x).Order - ((ValueNameAttribute)y).Order;
				}
			}

			/// <summary>
			/// The unit the value is shown in: the one named by the units property, else the first.
			/// </summary>
			private UnitAttribute Unit {
				get {
					UnitsPropertyAttribute units = (UnitsPropertyAttribute)property.Attributes[typeof(UnitsPropertyAttribute)];
					string name = null;
					if (units != null) {
						foreach (PropertyInfo info in property.Owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
							ConfigPropertyAttribute config = (ConfigPropertyAttribute)Attribute.GetCustomAttribute(info, typeof(ConfigPropertyAttribute));
							if (config != null && config.Name == units.Key) {
								name = info.GetValue(property.Owner, null) as string;
							}
						}
					}
					UnitAttribute first = null;
					foreach (Attribute attribute in property.Attributes) {
						UnitAttribute unit = attribute as UnitAttribute;
						if (unit != null && first == null) {
							first = unit;
						}
						if (unit != null && unit.Name == name) {
							return unit;
						}
					}
					return first;
				}
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
				object result;
				if (Call(ConfigSupportKind.CanConvertFrom, out result, context, sourceType)) {
					return (bool)result;
				}
				return sourceType == typeof(string) || fallback.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
				object result;
				if (Call(ConfigSupportKind.CanConvertTo, out result, context, destinationType)) {
					return (bool)result;
				}
				return fallback.CanConvertTo(context, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
				object result;
				if (Call(ConfigSupportKind.ConvertFrom, out result, context, culture, value)) {
					return result;
				}
				string text = value as string;
				if (text != null) {
					foreach (ValueNameAttribute name in Names) {
						if (name.Name == text) {
							return name.Value;
						}
					}
					UnitAttribute unit = Unit;
					if (unit != null && property.PropertyType == typeof(double)) {
						ArrayList names = new ArrayList();
						foreach (Attribute attribute in property.Attributes) {
							if (attribute is UnitAttribute) {
								names.Add(((UnitAttribute)attribute).Name);
							}
						}
						double number = 0;
						int index = BoolConverter.ParseWithUnits(text, ref number, (string[])names.ToArray(typeof(string)));
						if (index < 0) {
							throw new FormatException("Invalid unit in '" + text + "'");
						}
						return number * FactorOf((string)names[index]);
					}
				}
				return fallback.ConvertFrom(context, culture, value);
			}

			private double FactorOf(string name) {
				foreach (Attribute attribute in property.Attributes) {
					UnitAttribute unit = attribute as UnitAttribute;
					if (unit != null && unit.Name == name) {
						return unit.Factor;
					}
				}
				return 1;
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
				object result;
				if (Call(ConfigSupportKind.ConvertTo, out result, context, culture, value, destinationType)) {
					return result;
				}
				if (destinationType == typeof(string)) {
					foreach (ValueNameAttribute name in Names) {
						if (Object.Equals(name.Value, value)) {
							return name.Name;
						}
					}
					UnitAttribute unit = Unit;
					if (unit != null && value is double) {
						return BoolConverter.ToString((double)value / unit.Factor, 4) + unit.Name;
					}
				}
				return fallback.ConvertTo(context, culture, value, destinationType);
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
				object result;
				if (Call(ConfigSupportKind.GetStandardValuesSupported, out result, context)) {
					return (bool)result;
				}
				return Names.Length > 0 || fallback.GetStandardValuesSupported(context);
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
				object result;
				if (Call(ConfigSupportKind.GetStandardValuesExclusive, out result, context)) {
					return (bool)result;
				}
				StrictValuesAttribute strict = (StrictValuesAttribute)property.Attributes[typeof(StrictValuesAttribute)];
				return strict != null ? strict.Strict : fallback.GetStandardValuesExclusive(context);
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
				object result;
				if (Call(ConfigSupportKind.GetStandardValues, out result, context)) {
					return new StandardValuesCollection((ICollection)result);
				}
				ValueNameAttribute[] names = Names;
				if (names.Length == 0) {
					return fallback.GetStandardValues(context);
				}
				object[] values = new object[names.Length];
				for (int i = 0; i < names.Length; i++) {
					values[i] = names[i].Value;
				}
				return new StandardValuesCollection(values);
			}

			/// <summary>
			/// A property has sub-properties when others are shown inside it, or when its value
			/// is itself a settings object.
			/// </summary>
			public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
				object result;
				if (Call(ConfigSupportKind.GetPropertiesSupported, out result, context)) {
					return (bool)result && property.Owner.GetChildProperties(property.Key).Count > 0;
				}
				return property.Owner.GetChildProperties(property.Key).Count > 0 || typeof(ConfigurableObject).IsAssignableFrom(property.PropertyType);
			}

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) {
				PropertyDescriptorCollection children = property.Owner.GetChildProperties(property.Key);
				if (children.Count == 0 && value is ConfigurableObject) {
					return ((ConfigurableObject)value).GetProperties(attributes);
				}
				return children;
			}
		}

		#endregion

		public enum ConfigValueKind {
			String,
			Boolean,
			Enum,
			Length,
		}

		public enum ConfigSupportKind {
			None,
			CanConvertFrom,
			CanConvertTo,
			ConvertFrom,
			ConvertTo,
			GetPropertiesSupported,
			GetStandardValuesSupported,
			GetStandardValuesExclusive,
			GetStandardValues,
		}

		public enum AccessMode {
			None,
			IsReadOnly,
			IsBrowsable,
			Description,
			Read,
		}

		/// <summary>
		/// Binds a property to its entry in the configuration file. Name, Key and Path are one
		/// value under the names the settings classes use; Group, ParentPath and Section likewise.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
		public class ConfigPropertyAttribute : Attribute {
			private string name;
			private string group;
			private string dependency;
			private ConfigValueKind type;
			private bool isGroup;
			private bool composite;
			private bool asRoot;

			public string Name {
				get { return name; }
				set { name = value; }
			}

			public string Key {
				get { return name; }
				set { name = value; }
			}

			public string Path {
				get { return name; }
				set { name = value; }
			}

			public string Group {
				get { return group; }
				set { group = value; }
			}

			public string ParentPath {
				get { return group; }
				set { group = value; }
			}

			public string Dependency {
				get { return dependency; }
				set { dependency = value; }
			}

			public string DependsOn {
				get { return dependency; }
				set { dependency = value; }
			}

			public ConfigValueKind Type {
				get { return type; }
				set { type = value; }
			}

			public bool IsGroup {
				get { return isGroup; }
				set { isGroup = value; }
			}

			public bool Composite {
				get { return composite; }
				set { composite = value; }
			}

			public bool AsRoot {
				get { return asRoot; }
				set { asRoot = value; }
			}

			public bool IsSwitch {
				get { return asRoot; }
				set { asRoot = value; }
			}
		}

		public class PropertyAttribute : ConfigPropertyAttribute {
		}

		public class ConfigKeyAttribute : ConfigPropertyAttribute {
		}

		/// <summary>
		/// Marks a method that answers a type-conversion (Support) or access (Access) question
		/// for the property named by Property (or Name, PropertyName, Key, Section).
		/// </summary>
		[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
		public class ConfigHandlerAttribute : Attribute {
			private string property;
			private ConfigSupportKind support;
			private AccessMode access;

			public string Property {
				get { return property; }
				set { property = value; }
			}

			public string Name {
				get { return property; }
				set { property = value; }
			}

			public string PropertyName {
				get { return property; }
				set { property = value; }
			}

			public string Key {
				get { return property; }
				set { property = value; }
			}

			public string Section {
				get { return property; }
				set { property = value; }
			}

			public string Path {
				get { return property; }
				set { property = value; }
			}

			public ConfigSupportKind Support {
				get { return support; }
				set { support = value; }
			}

			public ConfigSupportKind Kind {
				get { return support; }
				set { support = value; }
			}

			public AccessMode Access {
				get { return access; }
				set { access = value; }
			}
		}

		public class ConfigSupportAttribute : ConfigHandlerAttribute {
		}

		public class ConfigMethodAttribute : ConfigHandlerAttribute {
		}

		public class PropertyCallbackAttribute : ConfigHandlerAttribute {
		}

		public class ConfigConverterAttribute : ConfigHandlerAttribute {
		}

		/// <summary>
		/// Names the configuration section a child settings object is stored under.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
		public class ConfigTagAttribute : Attribute {
			private string name;

			public string Name {
				get { return name; }
				set { name = value; }
			}
		}

		/// <summary>
		/// The name a property or an enum member is shown under.
		/// </summary>
		[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Field)]
		public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute {
			public DisplayNameAttribute(string displayName) : base(displayName) {
			}

			/// <summary>
			/// The name itself, as the preferences' property grid and enum converter read it.
			/// </summary>
			public override string ToString() {
				return DisplayName;
			}
		}

		/// <summary>
		/// A named value of a property, shown in place of the value; Order sorts the list.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
		public class ValueNameAttribute : Attribute {
			private string name;
			private object value;
			private int order;

			public ValueNameAttribute(string name, object value, int order) {
				this.name = name;
				this.value = value;
				this.order = order;
			}

			/// <summary>
			/// Without a value the name is the value, as for the string properties that use it.
			/// </summary>
			public ValueNameAttribute(string name, int order) : this(name, name, order) {
			}

			public string Name {
				get { return name; }
			}

			/// <summary>
			/// Each instance is its own identity, so a PropertyDescriptor keeps all the names. Equality
			/// is identity too: the field comparison of Attribute sees no fields in the subclasses.
			/// </summary>
			public override object TypeId {
				get { return this; }
			}

			public override bool Equals(object obj) {
				return ReferenceEquals(this, obj);
			}

			public override int GetHashCode() {
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
			}

			public object Value {
				get { return value; }
			}

			public int Order {
				get { return order; }
			}
		}

		public class EnumValueAttribute : ValueNameAttribute {
			public EnumValueAttribute(string name, object value, int order) : base(name, value, order) {
			}

			public EnumValueAttribute(string name, int order) : base(name, order) {
			}
		}

		public class ConfigDefaultAttribute : ValueNameAttribute {
			public ConfigDefaultAttribute(string name, object value, int order) : base(name, value, order) {
			}
		}

		/// <summary>
		/// A unit a length property may be written in, with its size in the property's own unit.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
		public class UnitAttribute : Attribute {
			private string name;
			private double factor;

			public UnitAttribute(string name, double factor) {
				this.name = name;
				this.factor = factor;
			}

			public string Name {
				get { return name; }
			}

			public double Factor {
				get { return factor; }
			}

			public override object TypeId {
				get { return this; }
			}
		}

		/// <summary>
		/// The key of the property that holds the unit a length property was written in.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
		public class UnitsPropertyAttribute : Attribute {
			private string key;

			public UnitsPropertyAttribute(string key) {
				this.key = key;
			}

			public string Key {
				get { return key; }
			}
		}

		public class UnitsKeyAttribute : UnitsPropertyAttribute {
			public UnitsKeyAttribute(string key) : base(key) {
			}
		}

		/// <summary>
		/// True when only the named values are allowed, not free text.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
		public class StrictValuesAttribute : Attribute {
			private bool strict;

			public StrictValuesAttribute(bool strict) {
				this.strict = strict;
			}

			public bool Strict {
				get { return strict; }
			}
		}

		public class ListReadOnlyAttribute : StrictValuesAttribute {
			public ListReadOnlyAttribute(bool strict) : base(strict) {
			}
		}

		public class EnumEditorAttribute : StrictValuesAttribute {
			public EnumEditorAttribute(bool strict) : base(strict) {
			}
		}
	}
}
