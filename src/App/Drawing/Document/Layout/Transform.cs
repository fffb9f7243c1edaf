/*
 * Models an index tree of entries and the choice items and conditions that decide what is shown.
 * EntryTree holds a root EntryList of Entry objects and, separately, a flat list and a name index
 * of ChoiceItem objects. An Entry either keeps its own name or takes it from a referenced
 * ChoiceItem, and it nests its own EntryList. ChoiceGroup links ChoiceItem objects so that
 * switching Show or Enabled on for one item switches it off for the others in its groups, like
 * radio buttons. CompositeCondition combines IVisibilityRule objects with and, or, or negation of
 * the first one.
 */
using System.Collections;

using App.Drawing.Document;

namespace App.Drawing.Document.Layout {
	#region class EntryTree

	/// <summary>存储生成页码索引的数据</summary>
	internal class EntryTree: IEnumerable {
		#region public class Entry

		/// <summary>
		/// An index entry; while Target is set, Name reads the target's current name, and the
		/// stored name comes back only once Target is cleared again.
		/// </summary>
		public class Entry {
			public Entry(string name, bool showSubItems) {
				this.name = name;
				this.showSubItems = showSubItems;
				
				subItems = new EntryList();
			}
			#region properties

			public string Name {
				get {
					if (target != null) {
						return target.Name;
					}
					return name;
				}
				set {
					name = value;
				}
			}
			
			public bool Checked {
				get {
					return showSubItems;
				}
				set {
					showSubItems = value;
				}
			}
			
			public ChoiceItem Target {
				get {
					return target;
				}
				set {
					target = value;
				}
			}

			/// <summary>
			/// subItems is assigned only in the constructor, so this is never null.
			/// </summary>
			public EntryList SubItems {
				get {
					return subItems;
				}
			}

			#endregion

			#region fields

			private string name;   // name
			private bool showSubItems;     // show-subindex
			private ChoiceItem target;     // ref.
			
			private EntryList subItems;   // subindex

			#endregion
		}

		#endregion

		#region public class EntryList

		/// <summary>
		/// Keeps entries in insertion order and, in parallel, a name lookup; when several entries
		/// share a name the list holds all of them while the lookup points at the one stored last.
		/// </summary>
		public class EntryList: IEnumerable {
			#region properties

			public int Count {
				get {
					return entries.Count;
				}
			}
			
			public Entry this[int position] {
				get {
					return entries[position] as Entry;
				}
			}
			
			/// <summary>
			/// Hashtable gives null for a missing key, so an unknown name returns null rather than
			/// throwing, while a null name throws ArgumentNullException.
			/// </summary>
			public Entry this[string name] {
				get {
					return index[name] as Entry;
				}
			}

			#endregion

			/// <summary>添加一个新条目。如果存在重复条目，则仍然添加成功，允许这种情况的本地目录并不总是等价于原文的对应，有些本地目录同名，有些本地目录在对单中出现多次</summary>
			/// <param name="name">条目名</param>
			/// <param name="showSubItems">是否显示子项</param>
			/// <returns>新添加的条目</returns>
			public Entry CreateEntry(string name, bool showSubItems) {
				// 添加新条目，不做同名检查
				Entry entry = new Entry(name, showSubItems);
				entries.Add(entry);

				// Overwrites any earlier entry under this name, so name lookup finds the newest
				// one while enumeration still yields both.
				index[name] = entry;

				return entry;
			}

			/// <summary>添加一个新条目。如果存在重名条目，则仅仅返回已存在的条目</summary>
			/// <param name="name">条目名</param>
			/// <param name="showSubItems">是否显示子项</param>
			/// <returns>新添加的条目</returns>
			public Entry Add(string name, bool showSubItems) {
				// Reuses an existing entry as is: Add("a", true) followed by Add("a", false)
				// returns the first entry, and its Checked stays true.
				Entry entry = this[name];

				if (entry == null) {
					entry = new Entry(name, showSubItems);
					entries.Add(entry);

					index[name] = entry;
				}

				return entry;
			}

			/// <summary>添加一个引用到目录项对象的条目</summary>
			/// <param name="item">目录项对象</param>
			/// <returns>新添加的条目</returns>
			public Entry Add(ChoiceItem item) {
				// 先查找一遍，保证不存在重复的引用
				foreach (Entry existing in entries) {
					// Matches by reference, so two distinct ChoiceItem objects with equal names
					// each get their own entry; the scan is linear in the entry count.
					if (object.ReferenceEquals(item, existing.Target)) {
						return existing;
					}
				}

				Entry entry = new Entry(string.Empty, true);
				entry.Target = item;
				entries.Add(entry);

				// Target is set first, so entry.Name is the item's name at this moment; renaming
				// the item later does not move this key.
				index[entry.Name] = entry;

				return entry;
			}

			public IEnumerator GetEnumerator() {
				return entries.GetEnumerator();
			}

			private ArrayList entries = new ArrayList();
			private Hashtable index = new Hashtable();
		}
		
		#endregion

		public EntryList Root {
			get {
				return root;
			}
		}
		
		public int Count {
			get {
				return list.Count;
			}
		}

		public ChoiceItem this[int position] {
			get {
				return list[position] as ChoiceItem;
			}
		}
		
		/// <summary>
		/// An index value is either one ChoiceItem or an ArrayList of items sharing the name, in
		/// which case the first wins; a missing key or any other value gives null.
		/// </summary>
		public ChoiceItem this[string name] {
			get {
				object found = index[name];
				ChoiceItem item = found as ChoiceItem;
				if (item != null) {
					return item;
				}

				ArrayList items = found as ArrayList;
				if (items != null) {
					return items[0] as ChoiceItem;
				}

				return null;
			}
		}

		public IEnumerator GetEnumerator() {
			return list.GetEnumerator();
		}

		/// <summary>
		/// Always returns a usable enumerator: over the stored list, over a new one-item list, or
		/// over an empty list when nothing is stored under the name.
		/// </summary>
		public IEnumerator GetEnumerator(string name) {
			object found = index[name];
			ArrayList items = found as ArrayList;
			if (items == null) {
				items = new ArrayList();
				if (found != null && found is ChoiceItem) {
					items.Add(found);
				}
			}

			return items.GetEnumerator();
		}

		/// <summary>
		/// root holds the entry hierarchy, while list and index hold ChoiceItem objects on their
		/// own; no code here links the two.
		/// </summary>
		protected EntryList root = new EntryList();
		protected ArrayList list = new ArrayList();	// entries
		protected Hashtable index = new Hashtable();	// indexes
	}

	#endregion

	/// <summary>一个包含处于逻辑连接关系的条件对象的容器对象，这些逻辑关系是and、or和not</summary>
	internal class CompositeCondition: IVisibilityRule {
		#region enum CombineMode

		/// <summary>表示逻辑运算类别</summary>
		public enum CombineMode {
			/// <summary>逻辑和</summary>
			All,
			/// <summary>逻辑或</summary>
			Any,
			/// <summary>逻辑非（负）</summary>
			NotFirst,

			/// <summary>绝对真</summary>
			Reserved3,
			Reserved4
		}
		
		#endregion

		/// <summary>
		/// Keeps the caller's array reference, so later changes to that array change what this
		/// condition evaluates.
		/// </summary>
		public CompositeCondition(CombineMode mode, params IVisibilityRule[] conditions) {
			this.mode = mode;
			items = conditions;
		}

		public IVisibilityRule[] Items {
			get {
				return items;
			}
		}
		
		/// <summary>该对象内部包含的条件项之间的逻辑运算符</summary>
		public CombineMode Mode {
			get {
				return mode;
			}
		}

		/// <summary>
		/// All stops at the first false child and is true when empty; Any stops at the first true
		/// child and is false when empty; NotFirst negates items[0] only, ignores the rest and is
		/// false when empty; Reserved3 and Reserved4 are always true.
		/// </summary>
		public bool Show {
			get {
				switch (mode) {
				case CombineMode.All:
					foreach (IVisibilityRule condition in items) {
						if (!condition.Show) {
							return false;
						}
					}

					return true;
				
				case CombineMode.Any:
					foreach (IVisibilityRule condition in items) {
						if (condition.Show) {
							return true;
						}
					}

					return false;

				case CombineMode.NotFirst:
					// Example: items {a, b} with a.Show false gives true whatever b says.
					return items.Length > 0 && !items[0].Show;

				default:
					return true;
				}
			}
		}
		
		/// <summary>
		/// Same table as Show, applied to each child's Enabled.
		/// </summary>
		public bool Enabled {
			get {
				switch (mode) {
				case CombineMode.All:
					foreach (IVisibilityRule condition in items) {
						if (!condition.Enabled) {
							return false;
						}
					}

					return true;
				
				case CombineMode.Any:
					foreach (IVisibilityRule condition in items) {
						if (condition.Enabled) {
							return true;
						}
					}

					return false;

				case CombineMode.NotFirst:
					return items.Length > 0 && !items[0].Enabled;

				default:
					return true;
				}
			}
		}

		/// <summary>
		/// Same table again, passing options down so that leaf ChoiceItem objects can consult it.
		/// </summary>
		public bool Visible(RenderOptions options) {
			switch (mode) {
			case CombineMode.All:
				foreach (IVisibilityRule condition in items) {
					if (!condition.Visible(options)) {
						return false;
					}
				}

				return true;
			
			case CombineMode.Any:
				foreach (IVisibilityRule condition in items) {
					if (condition.Visible(options)) {
						return true;
					}
				}

				return false;

			case CombineMode.NotFirst:
				return items.Length > 0 && !items[0].Visible(options);

			default:
				return true;
			}
		}

		private IVisibilityRule[] items;
		private CombineMode mode;
	}

	#region class ChoiceItem

	/// <summary>表示目录项的条目类</summary>
	internal class ChoiceItem: IVisibilityRule {
		/// <summary>
		/// Starts in no group; membership is added through ChoiceGroup.Add.
		/// </summary>
		public ChoiceItem(string itemName, bool isShown, bool isSelected) {
			name = itemName;
			show = isShown;
			selected = isSelected;
		}

		/// <summary>条目名</summary>
		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}
		
		/// <summary>索引样式</summary>
		public bool Enabled2 {
			get {
				return enabled;
			}
			set {
				enabled = value;
			}
		}
		
		/// <summary>该条目所属的分组。如果其下有其他页码对象，那么是不允许同时所属于多个分组的</summary>
		public ArrayList Groups {
			get {
				return groups;
			}
		}

		/// <summary>是否显示该条目。这个属性其实在分组和逻辑运算时才有实际意义</summary>
		public bool Show {
			get {
				return show;
			}
			set {
				// The field is stored first, then, only when true, every other member of each
				// group is set false. The recursive false assignments skip this loop, so nothing
				// cascades. Setting false never turns another item on, so a group can end up with
				// no item shown.
				if ((show = value) == true) {
					// 将在此条目所属的分组中的所有条目的Show属性设为false，重要的是保证此条目的值为真
					foreach (ChoiceGroup group in groups) {
						foreach (ChoiceItem other in group) {
							if (!object.ReferenceEquals(this, other)) {
								other.Show = false;
							}
						}
					}
				}
			}
		}
		
		/// <summary>是否从目录索引中排除。为真时，从目录索引中排除</summary>
		public bool Enabled {
			get {
				return selected;
			}
			set {
				// Same exclusive rule as Show, applied to the selected field through the other
				// items' Enabled.
				if ((selected = value) == true) {
					foreach (ChoiceGroup group in groups) {
						foreach (ChoiceItem other in group) {
							if (!object.ReferenceEquals(this, other)) {
								other.Enabled = false;
							}
						}
					}
				}
			}
		}

		public bool Visible(RenderOptions options) {
			// Visibility comes only from the RenderOptions indexer for this item, not from the
			// show or selected fields.
			return options[this];
		}

		protected string name;	// name
		protected bool show;		// show
		protected bool selected;		// exclude-from-toc
		protected bool enabled; // show-subindex

		protected ArrayList groups = new ArrayList();	// row groups
	}

	#endregion
	#region class ChoiceGroup

	/// <summary>分组的原始版本，一个目录项的集合</summary>
	internal class ChoiceGroup: IEnumerable {
		public int Count {
			get {
				return items.Count;
			}
		}

		/// <summary>判断此分组是否包含该目录项条目</summary>
		/// <param name="item">目录项</param>
		public bool Contains(ChoiceItem item) {
			return items.ContainsKey(item);
		}

		/// <summary>添加一个目录项条目到分组中。允许包含，但不会将它添加到分组中来，此时不算错误</summary>
		/// <param name="item">目录项</param>
		public void Add(ChoiceItem item) {
			// The Hashtable is used as a set keyed by item reference, so adding an item twice does
			// not list this group twice in item.Groups; a null item throws ArgumentNullException.
			if (!Contains(item)) {
				items[item] = true;
				item.Groups.Add(this);
			}
		}

		/// <summary>
		/// Hashtable key order is not insertion order, so members come out in no set order.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return items.Keys.GetEnumerator();
		}
		
		private Hashtable items = new Hashtable();
	}

	#endregion
}
