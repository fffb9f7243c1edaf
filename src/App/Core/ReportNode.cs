using System;
using System.Collections;

namespace App.Core {
	/// <summary>
	/// One step of a Recorder's progress tree: its share of the parent (Amount), the progress
	/// made in it, its child steps and the warnings logged while it was current, grouped by
	/// message.
	/// </summary>
	internal class ReportNode : IEnumerable {
		private string description;
		private ReportNode parent;
		private double amount;
		private double progress;
		private ArrayList categories = ArrayList.Synchronized(new ArrayList());
		private Hashtable subcategories = new Hashtable();

		public ReportNode(string description, ReportNode parent, double amount) {
			this.description = description;
			this.parent = parent;
			this.amount = amount;
		}

		public string Description {
			get { return description; }
		}

		public ReportNode Parent {
			get { return parent; }
		}

		public double Amount {
			get { return amount; }
		}

		/// <summary>
		/// The share of the whole run this step stands for: its amount times its parent's weight.
		/// </summary>
		public double Weight {
			get { return parent == null ? amount : amount * parent.Weight; }
		}

		public double Progress {
			get { return progress; }
			set { progress = value; }
		}

		public IList Categories {
			get { return categories; }
		}

		public IDictionary Subcategories {
			get { return subcategories; }
		}

		/// <summary>
		/// The warnings logged in this step and in all its child steps.
		/// </summary>
		public int CountMessages() {
			int count = 0;
			foreach(IDictionary entries in subcategories.Values)
				count += entries.Count;
			foreach(ReportNode child in categories)
				count += child.CountMessages();
			return count;
		}

		public bool IsSynchronized {
			get { return categories.IsSynchronized; }
		}

		public object SyncRoot {
			get { return categories.SyncRoot; }
		}

		public IEnumerator GetEnumerator() {
			return categories.GetEnumerator();
		}
	}
}
