/*
 * Records progress through a tree of nested steps and collects log entries for each step.
 * BeginProgress opens a child of the current node and makes it current. StepProgress advances that
 * node and a running overall total. EndProgress completes the node and returns to its parent, so
 * calls must pair up like brackets. Entries added to the shared ReportLog are filed under
 * whichever node is current, grouped by message and then by data text, and can be enumerated
 * across the tree or printed as an indented outline. Events report each start, step, close and
 * added entry.
 */
using System;
using System.Collections;
using System.IO;

namespace App.Core {
	/// <summary>
	/// Tracks the progress of nested conversion steps and collects their warnings.
	/// </summary>
	internal class Recorder {

		private ReportNode _Root;
		private ReportLog _Listener;
		private IDictionary _Factors = new Hashtable();
		/// <summary>
		/// ReportLog.Add throws entries whose Level exceeds this value instead of storing them.
		/// </summary>
		private double _MaxRelevance = 1000;

		public Recorder( string description) {
			_Listener = new ReportLog(this);
			// The root carries the full share of 1.0 and starts as the current node.
			_Root = new ReportNode(description, null, 1.0);
			_Current = _Root;
			// Default shares for named steps; BeginProgress(string) looks these up, and a step
			// missing here gets a share of zero.
			Factors[ "Formatting FO" ] = 1.0;
			Factors[ "Parsing FO" ] = 0.3;
		}

		public Recorder() : this("")  {}

		public IDictionary Factors {
			get {
				return _Factors;
			}
		}

		public ReportNode Root {
			get {
				return _Root;
			}
		}

		/// <summary>
		/// The node that BeginProgress appends to, StepProgress advances and ReportLog.Add files
		/// entries under.
		/// </summary>
		private ReportNode _Current;

		public ReportNode Current {
			get {
				return _Current;
			}
		}

		public void BeginProgress( string description,  double amount) {
			// The amount is used as given, with no clamping; EndProgress later adds it to the
			// parent's progress, capped at 1.0.
			ReportNode child = new ReportNode(description, Current, amount);
			if (_StartStatus != null) {
				_StartStatus(description, amount);
			}
			Current.Categories.Add(child);
			_Current = child;
		}

		private NodeStartedHandler _StartStatus;

		public event NodeStartedHandler NodeStarted {
			add {
				_StartStatus += value;
			}
			remove {
				_StartStatus -= value;
			}
		}

		public void BeginProgress( string description) {
			double factor= 0;

			// The share is used only when the stored value is a boxed double, and it is capped at
			// what the parent has left: with parent progress 0.8, "Parsing FO" gets min(0.3, 0.2)
			// = 0.2.
			if (Factors.Contains(description) && Factors[description] is double) {
				factor = Math.Min((double)Factors[description], 1.0-Current.Progress);
			}
			ReportNode child = new ReportNode(description, Current, factor);
			if (_StartStatus != null) {
				_StartStatus(description, factor);
			}
			Current.Categories.Add(child);
			_Current = child;
		}

		public event NodeClosedHandler NodeClosed {
			add {
				_EndStatus += value;
			}
			remove {
				_EndStatus -= value;
			}
		}

		/// <summary>
		/// Tops the step up to 1.0 first, so TotalProgress receives the unreported rest of its weight
		/// before the parent is credited.
		/// </summary>
		public void EndProgress() {
			StepProgress(1.0 - _Current.Progress);
			// The parent's progress rises directly by the child's share rather than through
			// StepProgress, so TotalProgress is not credited twice and no Progress event fires for
			// the parent.
			if (_Current.Parent != null)
				_Current.Parent.Progress = Math.Min(_Current.Parent.Progress + _Current.Amount, 1.0);
			if (_EndStatus != null) 
				_EndStatus( _Current.Description, _Current.Parent != null ? _Current.Parent.Description : null);
			// Calling this on the root leaves Current null; after that, StepProgress and
			// BeginProgress fail on the null node.
			_Current = _Current.Parent;
		}

		private NodeClosedHandler _EndStatus;

		private double _Total;

		public double TotalProgress {
			get {
				return _Total;
			}
		}

		public event ProgressHandler Progress {
			add {
				_UpdateStatus += value;
			}
			remove {
				_UpdateStatus -= value;
			}
		}

		/// <summary>
		/// Adds amount times the node's Weight to the overall total and amount to the node's own
		/// progress, each capped at 1.0; with amount 0.5 and Weight 0.2 the total rises by 0.1.
		/// </summary>
		public void StepProgress( double amount)  {
			_Total = Math.Min(_Total + amount*_Current.Weight, 1.0);
			_Current.Progress = Math.Min(_Current.Progress + amount, 1.0);
			if (_UpdateStatus != null)
				_UpdateStatus( _Current.Progress, _Total);
		}

		private ProgressHandler _UpdateStatus;

		public double MaxRelevance {
			get {
				return _MaxRelevance;
			}
			set {
				_MaxRelevance = value;
			}
		}

		public ReportLog Messages {
			get {
				return _Listener;
			}
		}

		/// <summary>
		/// Messages, Warnings, Errors and Entries all return the same log, so entries of every kind
		/// share one count and one tree.
		/// </summary>
		public ReportLog Warnings { get { return _Listener; } }

		public ReportLog Errors { get { return _Listener; } }

		public ReportLog Entries { get { return _Listener; } }

		/// <summary>
		/// Collects the warnings of all nodes of a Recorder.
		/// </summary>
		public class ReportLog : ICollection {
			#region Enumerator

			/// <summary>
			/// Walks the warnings of every node of the tree.
			/// </summary>
			public class ReportEnumerator : IEnumerator {

				/// <summary>
				/// Three nested cursors: over the nodes of the tree, over the message groups of one
				/// node, and over the entries of one group.
				/// </summary>
				private IEnumerator _Enumerator;
				private IEnumerator _StatusEnumerator;
				private IEnumerator _SourceEnumerator;

				public ReportEnumerator(IEnumerator enumerator) {
					_Enumerator = enumerator;
					_StatusEnumerator = null;
					_SourceEnumerator = null;
				}

				public void	Reset() {
					_Enumerator.Reset();
					_StatusEnumerator = null;
					_SourceEnumerator = null;
				}

				/// <summary>
				/// Before the first MoveNext and after Reset there is no entry cursor, so Current
				/// is null.
				/// </summary>
				public object Current {
					get{
						if (_SourceEnumerator != null) {
							return _SourceEnumerator.Current;
						} else {
							return null;
						}
					}
				}

				public bool	MoveNext() {
					// Resume within the current group, then try the node's remaining groups,
					// before moving on to the next node.
					if (_StatusEnumerator != null && _SourceEnumerator != null) {
						if (_SourceEnumerator.MoveNext()) {
							return true;
						}
					
						while (_StatusEnumerator.MoveNext()) {
							if (_StatusEnumerator.Current is ICollection) {
								_SourceEnumerator = ((IDictionary) _StatusEnumerator.Current).Values.GetEnumerator();
							}
							if (_SourceEnumerator.MoveNext()) {
								return true;
							}
						}
					}
					// Nodes and groups with nothing in them are passed over, so false comes back
					// only once the node cursor is exhausted.
					while (_Enumerator.MoveNext()) {
						if (_Enumerator.Current is ReportNode) {
							_StatusEnumerator = ((ReportNode) _Enumerator.Current).Subcategories.Values.GetEnumerator();
							while (_StatusEnumerator.MoveNext()) {
								if (_StatusEnumerator.Current is ICollection) {
									_SourceEnumerator = ((IDictionary) _StatusEnumerator.Current).Values.GetEnumerator();
								}
								if (_SourceEnumerator.MoveNext()) {
									return true;
								}			
							}
						}
					}
					return false;
				}
			}

			#endregion

			private ReportAddedHandler _WarningAdded;

			/// <summary>
			/// Manages the Recorder object.
			/// </summary>
			private Recorder _Status;

			/// <summary>
			/// Counter of Warnings
			/// </summary>
			private int _Count;

			public ReportLog(Recorder status) {
				_Status = status;
			}

			public event ReportAddedHandler ReportAdded {
				add {
					_WarningAdded += value;
				}
				remove {
					_WarningAdded -= value;
				}
			}

			/// <summary>
			/// Adds a warning to the current node.
			/// </summary>
			/// <remarks>Raises the ReportAdded event</remarks>
			public void Add(LogEntry warning) {
				// The event fires before the level check and the duplicate check, so it also
				// reports entries that are then thrown or dropped; null Data is passed as an empty
				// string.
				if (_WarningAdded != null) {
					string data = (warning.Data!=null) ? warning.Data.ToString() : "";
					_WarningAdded( warning.Message, warning.Source, data , warning.Level);
				}
				// An entry above MaxRelevance is thrown: an entry object that is itself an
				// Exception is thrown as is, and any other is wrapped with its ToString text;
				// nothing is stored.
				if (Parent.MaxRelevance < warning.Level) {
					if ((object)warning is Exception) 
						throw (Exception)(object)warning;
					else
						throw new Exception(warning.ToString());
				}
				
				// Once EndProgress has closed the root, Current is null and entries are neither
				// stored nor counted.
				if (Parent.Current != null) {
					Hashtable subcategory = null;		
					// Entries are grouped per node by Message, then keyed by Data text; a second
					// entry with the same message and data on the same node is discarded
					// uncounted, so two entries "Font missing" with data "Arial" leave Count at 1.
					if (!Parent.Current.Subcategories.Contains(warning.Message)) {
						subcategory = new Hashtable();
						Parent.Current.Subcategories[warning.Message] = subcategory;	
					} else {
						subcategory = (Hashtable) Parent.Current.Subcategories[warning.Message];
					}
					if (!subcategory.ContainsKey( (warning.Data!=null) ? warning.Data.ToString() : "")) {
						subcategory[ (warning.Data!=null) ? warning.Data.ToString() : "" ] = warning;
						_Count ++;
					} 
				}
			}

			/// <summary>
			/// Prints a node only when it or a descendant holds entries. A node without groups
			/// recurses with deep+1, so its description is printed later in a descendant's header
			/// chain. A node with groups prints the chain of deep ancestors down to itself, each
			/// one indent deeper. It then prints each message and its entries' Data one and two
			/// levels further in, and its children start fresh chains.
			/// </summary>
			protected static bool WriteTo( ReportNode status, int level, int deep, TextWriter writer) {
				if (status != null) {
					if (status.Subcategories.Count > 0) {
						ArrayList subcat = new ArrayList();
						ReportNode next = status;
						for (int i = 0; i < deep+1; i++) {
							subcat.Add(next);
							next = next.Parent;
						}
					
						// From the root (level -1, deep 0), a child "Parsing" holding entries
						// under an entry-less root is reached with level -1, deep 1: the root
						// prints unindented, "Parsing" with one two-space indent, messages with
						// two and data with three.
						for (int i=level; i < level+ deep+1; i++) {
							for (int n=0; n<=i; n++) {
								writer.Write("  ");
							}
							writer.WriteLine(((ReportNode)subcat[deep-i+level]).Description);
						}
						foreach (DictionaryEntry s in status.Subcategories) {
							for (int i=0; i<= level+deep+1; i++) {
								writer.Write("  ");
							}
							writer.WriteLine( s.Key );
							ICollection c = ((IDictionary) s.Value).Values;
							foreach (LogEntry w in c ) {
								for (int i=0; i<= level+deep+2; i++) {
									writer.Write("  ");
								}
								writer.WriteLine( w.Data );
							}
						}
						foreach (ReportNode child in status) {
							WriteTo(child, level + deep+2, 0, writer);
						}
						return true;
					} else {
						foreach (ReportNode child in status) {
							// After the first child prints, level moves past the printed chain and
							// deep becomes -1; later siblings then recurse with deep 0 and print
							// only their own description, and the method returns true.
							if (WriteTo(child, level, deep+1, writer)) {
								if (deep != -1) {
									level = level+deep+1;
									deep = -1;
								}
							}
						}
						return deep == -1;
					}
				}
				return false;
			}

			/// <summary>
			/// Starting at level -1 makes the outermost description print with no indent.
			/// </summary>
			public void WriteTo( TextWriter writer) {
				WriteTo(Parent.Root, -1, 0, writer);
			}

			#region Access to Properties
			public Recorder Parent {
				get {
					return _Status;
				}
			}

			public bool IsSynchronized {
				get {
					return Parent.Root != null && Parent.Root.IsSynchronized;
				}
			}

			/// <summary>
			/// Counts stored entries only; thrown, duplicate or unattached entries are not
			/// included.
			/// </summary>
			public int Count {
				get{
					return _Count;
				}
			}

			/// <summary>
			/// Copies entries in enumeration order from index on, and stops silently when the array
			/// is full instead of throwing.
			/// </summary>
			public void CopyTo( System.Array array,  int index) {
				foreach ( object obj in this) {
					if (index >= array.Length) {
						break;
					}
					array.SetValue(obj, index);
					index++;
				}
			}

			public object SyncRoot {
				get{
					if (Parent.Root != null)
						return Parent.Root.SyncRoot;
					return null;
				}
			}

			/// <summary>
			/// Returns Deep for ReportNode objects and Skip for anything else; GetEnumerator hands
			/// it to FilterEnumerable over the root.
			/// </summary>
			public static FilterEnumerable.FilterAction useStatus( Object obj) {
				if (obj is ReportNode) 
					return FilterEnumerable.FilterAction.Deep;
				return FilterEnumerable.FilterAction.Skip;
			}

			#endregion

			#region Creation of the enumerator
			public System.Collections.IEnumerator GetEnumerator() {
				return new ReportEnumerator(new FilterEnumerable(Parent.Root, new FilterEnumerable.FilterHandler(useStatus)));
			}

			#endregion

			public delegate void ReportAddedHandler(string message, string source, string data, double level);
		}

		/// <summary>
		/// current is the open node's own progress and total is TotalProgress.
		/// </summary>
		public delegate void ProgressHandler(double current, double total);

		public delegate void NodeStartedHandler(string description, double amount);

		public delegate void NodeClosedHandler(string description, string parent);
	}
}
