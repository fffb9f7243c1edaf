/*
 * Adds a text label and an image to a command. A real change raises TextChanged or ImageChanged
 * and then Refreshed. Clicks go from PerformClick through the overridable OnClick to the Click
 * event. Measure sizes the item from the image, the measured text and the bar orientation, then
 * adds fixed border and padding.
 */
namespace App.Controls.Commands {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using App.Ui.Rendering;

	internal abstract class TextCommand : CommandBase {
		public TextCommand() {
			Initialize();
		}
		public TextCommand(bool distributeTag, bool distributeCommand) : base(distributeTag, distributeCommand) {
			Initialize();
		}
		/// <summary>
		/// The image holder must exist before ResetImage runs, because the Image setter reads and
		/// writes through it.
		/// </summary>
		private void Initialize() {
			_Image = new ImageHolder();
			ResetText();
			ResetImage();
		}
		[Category("Appearance")]
		[Description("The text contained in the command.")]
		[DefaultValue("Text")]
		[Localizable(true)]
		public string Text {
			get {
				return _Text;
			}
			set {
				if(_Text != value) {
					_Text = value;
					OnTextChanged();
				}
			}
		}
		public void ResetText() {
			Text = "Text";
		}
		[Category("Appearance")]
		[Description("The image contained in the command.")]
		[DefaultValue(null)]
		[Localizable(true)]
		public Image Image {
			get {
				return _Image.Image;
			}
			set {
				if(_Image.Image != value) {
					_Image.Image = value;
					OnImageChanged();
				}
			}
		}
		public void ResetImage() {
			Image = null;
		}
		public void PerformClick() {
			OnClick();
		}
		/// <summary>
		/// For example, if GetImageSize returns 16x16 at style value 0, the width becomes 17. Text
		/// measuring 40x13 on the right of a horizontal bar adds 40 plus 1 spacing, for a width of
		/// 58, and the height stays 16. Border and padding then add 4 to each dimension, giving
		/// 62x20. With no image and empty text, the result is 4x4.
		/// </summary>
		public override Size Measure(Graphics graphics, IChildStyle style, bool vertical) {
			int width = 0;
			int height = 0;
			if(Image != null && style.DisplayMode != ContentMode.TextOnly) {
				Size imageSize = GetImageSize(style.Style);
				width = imageSize.Width;
				height = imageSize.Height;
				// Only style value 0 and one other named style get the extra image width.
				if(style.Style == 0 || style.Style == VisualStyle.Office2003)
					width += ImageExtraWidth;
			}
			if(Text.Length > 0 && style.DisplayMode != ContentMode.ImageOnly) {
				Size textSize = MenuPainter.MeasureTextSize(graphics, style.Font, Text);
				if(style.ButtonOrientation == BarOrientation.Horizontal || style.IsActive) {
					switch(style.TextPlacement) {
						case Side.Left :
						case Side.Right :
							width += textSize.Width;
							if(Image != null)
								width += TextSpacing;
							if(height < textSize.Height)
								height = textSize.Height;
							break;
						case Side.Top :
						case Side.Bottom :
							height += PaddingHeight + textSize.Height;
							if(Image != null)
								height += PaddingHeight;
							if(width < textSize.Width)
								width = textSize.Width;
							break;
					}
				}
				else {
					// On a vertical bar the text's width and height swap roles: with left or right
					// placement the text width adds to the height, and with top or bottom
					// placement the text height adds to the width.
					switch(style.TextPlacement) {
						case Side.Left :
						case Side.Right :
							height += textSize.Width;
							if(Image != null)
								height += TextSpacing;
							if(width < textSize.Height)
								width = textSize.Height;
							break;
						case Side.Top :
						case Side.Bottom :
							width += textSize.Height;
							if(Image != null)
								width += PaddingHeight;
							if(height < textSize.Width)
								height = textSize.Width;
							break;
					}
				}
			}
			width += BorderWidth * 2 + PaddingWidth * 2;
			height += BorderHeight * 2 + PaddingHeight * 2;
			return new Size(width, height);
		}
		/// <summary>
		/// Fields are copied directly rather than through the setters, so the target raises no
		/// TextChanged, ImageChanged or Refreshed events.
		/// </summary>
		public override void CopyFrom(CommandBase source) {
			base.CopyFrom(source);
			TextCommand textSource = source as TextCommand;
			_Text = textSource._Text;
			_Image = textSource._Image;
		}
		protected ImageHolder ImageContent {
			get {
				return _Image;
			}
		}
		protected Size ImageSize {
			get {
				return _Image.ImageSize;
			}
		}
		protected Size GetImageSize(VisualStyle style) {
			return _Image.GetImageSize(style);
		}

		public event EventHandler TextChanged {
			add {
				textChanged = (EventHandler)System.Delegate.Combine(textChanged, value);
			}
			remove {
				textChanged = (EventHandler)System.Delegate.Remove(textChanged, value);
			}
		}
		public event EventHandler ImageChanged {
			add {
				imageChanged = (EventHandler)System.Delegate.Combine(imageChanged, value);
			}
			remove {
				imageChanged = (EventHandler)System.Delegate.Remove(imageChanged, value);
			}
		}
		public event EventHandler Click {
			add {
				click = (EventHandler)System.Delegate.Combine(click, value);
			}
			remove {
				click = (EventHandler)System.Delegate.Remove(click, value);
			}
		}
		protected virtual void OnTextChanged() {
			if(textChanged != null)
				textChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		protected virtual void OnImageChanged() {
			if(imageChanged != null)
				imageChanged(this, EventArgs.Empty);
			OnRefreshed();
		}
		/// <summary>
		/// ButtonCommand overrides this method to flip Pushed for toggle buttons before calling it.
		/// </summary>
		protected virtual void OnClick() {
			if(click != null)
				click(this, EventArgs.Empty);
		}

		private string _Text;
		private ImageHolder _Image;

		/// <summary>
		/// All six sizes are 1, so border and padding add 4 to both the width and the height of
		/// every measured item.
		/// </summary>
		private static readonly int BorderWidth = 1;
		private static readonly int BorderHeight = 1;
		private static readonly int PaddingWidth = 1;
		private static readonly int PaddingHeight = 1;
		private static readonly int TextSpacing = 1;
		private static readonly int ImageExtraWidth = 1;

		private EventHandler textChanged;
		private EventHandler imageChanged;
		private EventHandler click;
	}
}
