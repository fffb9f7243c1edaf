/*
 * A clickable command with text and an image that works either as a plain push button or as a
 * toggle whose Pushed state flips on each click. Clicks arrive through Activate or PerformClick
 * and reach the overridden OnClick. A change to the button style or the pushed state raises its
 * own event and then Refreshed, so a host can repaint. Draw chooses the text and image from the
 * style's display mode and passes them, with the button kind and pushed flag, to MenuPainter.
 */
namespace App.Controls.Commands {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using App.Ui.Rendering;

	[ToolboxItem(false)]
	internal class ButtonCommand : TextCommand, IButtonCommand {
		public ButtonCommand() {
			Initialize();
		}
		/// <summary>
		/// The base constructors run first and set Text to "Text" and Image to null, so the values
		/// assigned here replace those defaults. Initialize runs after the handlers are attached,
		/// but it only touches the button style and the pushed state.
		/// </summary>
		public ButtonCommand(Image image, EventHandler executed, EventHandler click) {
			Image = image;
			if(executed != null)
				Executed += executed;

			if(click != null)
				Click += click;

			Initialize();
		}
		public ButtonCommand(Image image, string text, EventHandler executed, EventHandler click) {
			Image = image;
			Text = text;
			if(executed != null)
				Executed += executed;

			if(click != null)
				Click += click;

			Initialize();
		}
		/// <summary>
		/// Passes the two distribution flags to CommandBase, while the other constructors take the
		/// base default of true for both.
		/// </summary>
		public ButtonCommand(bool distributeTag, bool distributeCommand) : base(distributeTag, distributeCommand) {
			Initialize();
		}
		/// <summary>
		/// Both resets go through the setters, so StyleChanged or PushedChanged fires only when the
		/// field differs from the default.
		/// </summary>
		private void Initialize() {
			ResetButtonStyle();
			ResetPushed();
		}
		[Category("Behavior")]
		[DefaultValue(typeof(ButtonKind), "PushButton")]
		[Description("Determine how the button operates.")]
		public ButtonKind ButtonStyle {
			get {
				return _ButtonTypes;
			}
			set {
				if(_ButtonTypes != value) {
					_ButtonTypes = value;
					OnStyleChanged();
				}
			}
		}
		public void ResetButtonStyle() {
			ButtonStyle = ButtonKind.PushButton;
		}
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Indicates if the button is pushed or not.")]
		public bool Pushed {
			get {
				return _ButtonPushed;
			}
			set {
				if(_ButtonPushed != value) {
					_ButtonPushed = value;
					OnPushedChanged();
				}
			}
		}
		public void ResetPushed() {
			Pushed = false;
		}
		public override void Activate() {
			PerformClick();
		}
		public override void Draw(Graphics graphics, IChildStyle style, Rectangle bounds, ItemState state, bool vertical) {
			string text;
			if(style.DisplayMode == ContentMode.ImageOnly)
				text = string.Empty;
			else
				text = Text;
			ImageHolder image;
			if(style.DisplayMode == ContentMode.TextOnly)
				image = ImageHolder.Empty;
			else
				image = ImageContent;
			BarOrientation orientation = style.ButtonOrientation;
			// An active style is always drawn horizontally, which matches TextCommand.Measure
			// treating IsActive like a horizontal bar, so the drawn item fits its measured size.
			if(style.IsActive)
				orientation = BarOrientation.Horizontal;

			MenuPainter.DrawItem(graphics, style.Style, orientation, bounds, state, Enabled, style.TextPlacement, style.Font, style.ForeColor, style.DisabledForeColor, text, image, null, style.HighlightColor, style.HighlightBorderColor, style.PressedColor, style.PressedBorderColor, style.CheckedColor, style.CheckedBorderColor, style.ImageMarginColor, _ButtonTypes, _ButtonPushed, false);
		}
		public override object Clone() {
			// The clone links back to this command through Original, and CopyFrom writes fields
			// directly, so the clone raises no change events.
			ButtonCommand clone = new ButtonCommand();
			clone.Original = this;
			clone.CopyFrom(this);
			return clone;
		}
		public override void CopyFrom(CommandBase source) {
			base.CopyFrom(source);
			ButtonCommand buttonSource = source as ButtonCommand;
			_ButtonPushed = buttonSource._ButtonPushed;
			_ButtonTypes = buttonSource._ButtonTypes;
		}
		protected virtual void OnStyleChanged() {
			if(styleChanged != null)
				styleChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected virtual void OnPushedChanged() {
			if(pushedChanged != null)
				pushedChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected override void OnClick() {
			// The toggle happens before base.OnClick, so Click handlers already see the new Pushed
			// value, and PushedChanged and Refreshed have fired by then.
			if(_ButtonTypes == ButtonKind.ToggleButton)
				Pushed = !Pushed;
			base.OnClick();
		}

		public event EventHandler StyleChanged {
			add {
				styleChanged = (EventHandler)System.Delegate.Combine(styleChanged, value);
			}
			remove {
				styleChanged = (EventHandler)System.Delegate.Remove(styleChanged, value);
			}
		}
		public event EventHandler PushedChanged {
			add {
				pushedChanged = (EventHandler)System.Delegate.Combine(pushedChanged, value);
			}
			remove {
				pushedChanged = (EventHandler)System.Delegate.Remove(pushedChanged, value);
			}
		}

		private bool _ButtonPushed;
		private ButtonKind _ButtonTypes;
		
		private EventHandler styleChanged;
		private EventHandler pushedChanged;
	}

}
