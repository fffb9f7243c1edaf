using System;
using System.ComponentModel;

namespace App.Core {
	/// <summary>
	/// Base of the settings objects. The nested attributes describe how a property is stored in
	/// the configuration file (key, group, kind of value, units, named values) and which methods
	/// of the object answer type-conversion and access questions for it.
	/// </summary>
	internal abstract class ConfigurableObject {
		private ConfigurableObject parentNode;

		/// <summary>
		/// The settings object this one was derived from, if any.
		/// </summary>
		[Browsable(false)]
		public ConfigurableObject ParentNode {
			get { return parentNode; }
			set { parentNode = value; }
		}

		public enum ConfigValueKind {
			String,
			Boolean,
			Enum,
			Length,
		}

		public enum ConfigSupportKind {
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

			public ValueNameAttribute(string name, int order) : this(name, order, order) {
			}

			public string Name {
				get { return name; }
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
