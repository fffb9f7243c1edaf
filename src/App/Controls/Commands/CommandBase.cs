/*
 * Abstract base for commands that holds shared state: enabled, overall visibility, visibility per
 * orientation, tooltip, position and tag, with each change reported through its own event. Every
 * setter compares the new value with the stored one and calls an On... method only on a real
 * change. The visibility, orientation, state, enabled and position notifications also raise
 * Refreshed, a single signal a host can use to repaint; tag, tooltip and execute notifications do
 * not. Subclasses supply Measure, Draw, Activate and Clone, and CopyFrom copies the shared fields
 * when a command is cloned.
 */
namespace App.Controls.Commands {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using App.Ui.Rendering;
	using App.Designers.Layout;

	internal abstract class CommandBase : Component, ICloneable {
		public CommandBase() {
			Initialize(true, true);
		}
		/// <summary>
		/// The parameterless constructor passes true for both flags, and these flags become the
		/// answers of IsAllowedIn.
		/// </summary>
		public CommandBase(bool distributeTag, bool distributeCommand) {
			Initialize(distributeTag, distributeCommand);
		}
		/// <summary>
		/// Runs during construction, while the fields still hold their defaults (false, null).
		/// ResetEnabled, ResetVisible, both orientation resets and ResetToolTipText therefore each
		/// change a value and raise their events through the setters. Handlers attached after
		/// construction never see these events.
		/// </summary>
		private void Initialize(bool distributeTag, bool distributeCommand) {
			_Tag = null;
			_DistributeTag = distributeTag;
			_DistributeCommand = distributeCommand;

			_Original = null;

			ResetEnabled();
			ResetVisible();
			ResetShowInVertical();
			ResetShowInHorizontal();
			ResetToolTipText();
			ResetPosition();
		}
		/// <summary>
		/// Hidden from the property grid. The setter compares object references, so assigning a
		/// separately boxed but equal value counts as a change and raises TagChanged.
		/// </summary>
		[Browsable(false)]
		public object Tag {
			get {
				return _Tag;
			}
			set {
				if(_Tag != value) {
					_Tag = value;
					OnTagChanged();
				}
			}
		}
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether command is enabled.")]
		public bool Enabled {
			get {
				return _Enabled;
			}
			set {
				if(_Enabled != value) {
					_Enabled = value;
					OnEnabledChanged();
				}
			}
		}
		public void ResetEnabled() {
			Enabled = true;
		}
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Determines whether command is visible or hidden.")]
		public bool Visible {
			get {
				return _Visible;
			}
			set {
				if(_Visible != value) {
					_Visible = value;
					OnVisibleChanged();
				}
			}
		}
		public void ResetVisible() {
			Visible = true;
		}
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Determines whether command is shown when in vertical direction.")]
		public bool ShowInVertical {
			get {
				return _ShowInVertical;
			}
			set {
				if(_ShowInVertical != value) {
					_ShowInVertical = value;
					OnOrientationChanged();
				}
			}
		}
		public void ResetShowInVertical() {
			ShowInVertical = true;
		}
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Determines whether command is shown when in horizontal direction.")]
		public bool ShowInHorizontal {
			get {
				return _ShowInHorizontal;
			}
			set {
				if(_ShowInHorizontal != value) {
					_ShowInHorizontal = value;
					OnOrientationChanged();
				}
			}
		}
		public void ResetShowInHorizontal() {
			ShowInHorizontal = true;
		}
		[Category("Appearance")]
		[DefaultValue("")]
		[Description("Tooltip text for display when mouse hovers over command.")]
		public string ToolTipText {
			get {
				return _ToolTipText;
			}
			set {
				if(_ToolTipText != value) {
					_ToolTipText = value;
					OnToolTipTextChanged();
				}
			}
		}
		public void ResetToolTipText() {
			ToolTipText = string.Empty;
		}
		[Category("Appearance")]
		[DefaultValue(typeof(Position), "Near")]
		[Description("Determines how to position command inside control.")]
		public Position Position {
			get {
				return _Position;
			}
			set {
				if(_Position != value) {
					_Position = value;
					OnPositionChanged();
				}
			}
		}
		public void ResetPosition() {
			Position = Position.Near;
		}
		/// <summary>
		/// Raises Executed only and does not go through the click path of TextCommand.
		/// </summary>
		public void Execute() {
			OnExecuted();
		}
		/// <summary>
		/// Requires both the general Visible flag and the flag for the given orientation. For
		/// example, a visible command with ShowInVertical false shows only when the orientation is
		/// Horizontal; any other orientation uses the vertical flag.
		/// </summary>
		public bool IsVisibleFor(BarOrientation orientation) {
			if(orientation == BarOrientation.Horizontal) {
				return Visible && ShowInHorizontal;
			}
			else {
				return Visible && ShowInVertical;
			}
		}
		/// <summary>
		/// The zero value of the orientation enum selects the tag flag, and every other value
		/// selects the command flag. Both flags are set at construction or by CopyFrom.
		/// </summary>
		public bool IsAllowedIn(BarOrientation orientation) {
			if(orientation == 0) {
				return _DistributeTag;
			}
			else {
				return _DistributeCommand;
			}
		}
		public abstract void Activate();

		public abstract Size Measure(Graphics graphics, IChildStyle style, bool vertical);

		public abstract void Draw(Graphics graphics, IChildStyle style, Rectangle bounds, ItemState state, bool vertical);

		/// <summary>
		/// Assigns fields directly rather than through the properties, so the target raises no
		/// change or Refreshed events. Original and Host are not copied.
		/// </summary>
		public virtual void CopyFrom(CommandBase source) {
			_Tag = source._Tag;
			_Enabled = source._Enabled;
			_Visible = source._Visible;
			_ShowInVertical = source._ShowInVertical;
			_ShowInHorizontal = source._ShowInHorizontal;
			_DistributeTag = source._DistributeTag;
			_DistributeCommand = source._DistributeCommand;
			_ToolTipText = source._ToolTipText;
			_Position = source._Position;
		}
		public abstract object Clone();

		/// <summary>
		/// Each event uses explicit accessors over a private delegate field, joined with
		/// Delegate.Combine and Delegate.Remove. Removing a handler that was never added leaves the
		/// field unchanged.
		/// </summary>
		public event EventHandler TagChanged {
			add {
				tagChanged = (EventHandler)System.Delegate.Combine(tagChanged, value);
			}
			remove {
				tagChanged = (EventHandler)System.Delegate.Remove(tagChanged, value);
			}
		}
		public event EventHandler EnabledChanged {
			add {
				enabledChanged = (EventHandler)System.Delegate.Combine(enabledChanged, value);
			}
			remove {
				enabledChanged = (EventHandler)System.Delegate.Remove(enabledChanged, value);
			}
		}
		public event EventHandler VisibleChanged {
			add {
				visibleChanged = (EventHandler)System.Delegate.Combine(visibleChanged, value);
			}
			remove {
				visibleChanged = (EventHandler)System.Delegate.Remove(visibleChanged, value);
			}
		}
		public event EventHandler OrientationChanged {
			add {
				orientationChanged = (EventHandler)System.Delegate.Combine(orientationChanged, value);
			}
			remove {
				orientationChanged = (EventHandler)System.Delegate.Remove(orientationChanged, value);
			}
		}
		public event EventHandler StateChanged {
			add {
				stateChanged = (EventHandler)System.Delegate.Combine(stateChanged, value);
			}
			remove {
				stateChanged = (EventHandler)System.Delegate.Remove(stateChanged, value);
			}
		}
		public event EventHandler ToolTipTextChanged {
			add {
				toolTipTextChanged = (EventHandler)System.Delegate.Combine(toolTipTextChanged, value);
			}
			remove {
				toolTipTextChanged = (EventHandler)System.Delegate.Remove(toolTipTextChanged, value);
			}
		}
		public event EventHandler PositionChanged {
			add {
				positionChanged = (EventHandler)System.Delegate.Combine(positionChanged, value);
			}
			remove {
				positionChanged = (EventHandler)System.Delegate.Remove(positionChanged, value);
			}
		}
		public event EventHandler Refreshed {
			add {
				refreshed = (EventHandler)System.Delegate.Combine(refreshed, value);
			}
			remove {
				refreshed = (EventHandler)System.Delegate.Remove(refreshed, value);
			}
		}
		public event EventHandler Executed {
			add {
				executed = (EventHandler)System.Delegate.Combine(executed, value);
			}
			remove {
				executed = (EventHandler)System.Delegate.Remove(executed, value);
			}
		}
		protected virtual void OnTagChanged() {
			if(tagChanged != null)
				tagChanged(this, EventArgs.Empty);
		}
		protected virtual void OnVisibleChanged() {
			if(visibleChanged != null)
				visibleChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected virtual void OnOrientationChanged() {
			if(orientationChanged != null)
				orientationChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected virtual void OnStateChanged() {
			if(stateChanged != null)
				stateChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected virtual void OnEnabledChanged() {
			if(enabledChanged != null)
				enabledChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected virtual void OnToolTipTextChanged() {
			if(toolTipTextChanged != null)
				toolTipTextChanged(this, EventArgs.Empty);
		}
		protected virtual void OnPositionChanged() {
			if(positionChanged != null)
				positionChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected virtual void OnRefreshed() {
			if(refreshed != null)
				refreshed(this, EventArgs.Empty);
		}
		protected virtual void OnExecuted() {
			if(executed != null)
				executed(this, EventArgs.Empty);
		}
		/// <summary>
		/// Clone implementations set this to the command the copy was made from.
		/// </summary>
		internal CommandBase Original {
			get {
				return _Original;
			}
			set {
				_Original = value;
			}
		}

		/// <summary>
		/// Backed by the protected host field so that subclasses can read it directly, and no event
		/// fires when it changes.
		/// </summary>
		public CommandHost Host {
			get {
				return host;
			}
			set {
				host = value;
			}
		}
		
		private object _Tag;
		private bool _Enabled;
		private bool _Visible;
		private bool _ShowInVertical;
		private bool _ShowInHorizontal;
		private bool _DistributeTag;
		private bool _DistributeCommand;
		private string _ToolTipText;
		private Position _Position;

		private CommandBase _Original;

		private EventHandler tagChanged;
		private EventHandler enabledChanged;
		private EventHandler visibleChanged;
		private EventHandler orientationChanged;
		private EventHandler stateChanged;
		private EventHandler toolTipTextChanged;
		private EventHandler positionChanged;
		private EventHandler refreshed;
		private EventHandler executed;

		protected CommandHost host;
	}
}
