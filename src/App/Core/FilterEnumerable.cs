using System;
using System.Collections;

namespace App.Core {
	/// <summary>
	/// Walks a tree depth first, root included. The handler decides for each object whether it
	/// is returned and its children (when it is enumerable) are walked too, or it is skipped.
	/// </summary>
	internal class FilterEnumerable : IEnumerator {
		public enum FilterAction {
			Deep,
			Skip,
		}

		public delegate FilterAction FilterHandler(object item);

		private object root;
		private FilterHandler filter;
		private Stack pending = new Stack();
		private object current;

		public FilterEnumerable(object root, FilterHandler filter) {
			this.root = root;
			this.filter = filter;
			Reset();
		}

		public object Current {
			get { return current; }
		}

		public bool MoveNext() {
			while (pending.Count > 0) {
				IEnumerator level = (IEnumerator)pending.Peek();
				if (!level.MoveNext()) {
					pending.Pop();
					continue;
				}
				object item = level.Current;
				if (filter(item) == FilterAction.Deep) {
					current = item;
					if (item is IEnumerable) {
						pending.Push(((IEnumerable)item).GetEnumerator());
					}
					return true;
				}
			}
			current = null;
			return false;
		}

		public void Reset() {
			pending.Clear();
			pending.Push(new object[] { root }.GetEnumerator());
			current = null;
		}
	}
}
