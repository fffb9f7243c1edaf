using System.Collections;
using App.Core;
using App.Drawing.Charting;

namespace App.Rendering
{
	/// <summary>
	/// An svg element: the document (built from its text with the "svg" settings, reporting to
	/// the recorder) or an svg nested in it. The document keeps the ids of all its elements;
	/// those elements are its Definitions, where paint servers and markers are looked up.
	/// </summary>
	internal class SvgRootElement : SvgContainer
	{
		private Hashtable ids = new Hashtable();
		private ArrayList definitions = new ArrayList();
		private SvgOptions options;
		private Recorder recorder;

		public SvgRootElement(string text, SvgOptions options, Recorder recorder)
		{
			this.options = options;
			this.recorder = recorder;
			new SvgParser(this, recorder).Parse(text);
		}

		internal SvgRootElement()
		{
		}

		public override int Type
		{
			get { return 1; }
		}

		private SvgRootElement Document
		{
			get { return OwnerRoot == null || OwnerRoot == this ? this : OwnerRoot; }
		}

		public ArrayList Definitions
		{
			get { return Document.definitions; }
		}

		public Hashtable GetIdTable()
		{
			return Document.ids;
		}

		/// <summary>
		/// A later element with an id already taken replaces the earlier one.
		/// </summary>
		public void AddId(object id, object element)
		{
			Document.ids[id] = element;
			if (element is SvgNode)
				Document.definitions.Add(element);
		}

		/// <summary>
		/// The element with the id, given with or without its '#'; null if there is none.
		/// </summary>
		public object FindById(string id)
		{
			return id == null ? null : Document.ids[id.TrimStart('#')];
		}

		public IEnumerator GetChildren()
		{
			return Contents;
		}

		public SvgLengthAttribute GetX() { return new SvgLengthAttribute(GetAttribute("x"), 0); }
		public SvgLengthAttribute GetY() { return new SvgLengthAttribute(GetAttribute("y"), 0); }

		/// <summary>
		/// 100% where no width is given.
		/// </summary>
		public SvgLengthAttribute GetWidth() { return new SvgSizeAttribute(HasWidth ? GetAttribute("width") : "100%", 0); }
		public SvgLengthAttribute GetHeight() { return new SvgSizeAttribute(HasHeight ? GetAttribute("height") : "100%", 0); }

		public bool HasWidth
		{
			get { return GetAttribute("width") != null; }
		}

		public bool HasHeight
		{
			get { return GetAttribute("height") != null; }
		}

		public SvgViewBox ViewBox
		{
			get { return new SvgViewBox(GetAttribute("viewBox")); }
		}

		public SvgAspectRatio PreserveAspectRatio
		{
			get { return new SvgAspectRatio(GetAttribute("preserveAspectRatio")); }
		}

		public SvgOpacity Opacity
		{
			get { return new SvgOpacity(this); }
		}

		public SvgMaskingAttribute Masking
		{
			get { return new SvgMaskingAttribute(this); }
		}

		public SvgOptions Options
		{
			get { return Document.options; }
		}

		public Recorder ResourceResolver
		{
			get { return Document.recorder; }
		}

		/// <summary>
		/// The size a percentage width or height of the document is taken of: its viewBox.
		/// </summary>
		public double DefaultWidth
		{
			get { return ViewBox.Box.Width; }
		}

		public double DefaultHeight
		{
			get { return ViewBox.Box.Height; }
		}

		/// <summary>
		/// The font size where the document sets none: that of the "font" settings.
		/// </summary>
		public double DefaultFontSize
		{
			get
			{
				FontConfiguration fonts = Options == null ? null : Options.GetChild("font") as FontConfiguration;
				return fonts != null && fonts.FontSize > 0 ? fonts.FontSize : SvgLengthAttribute.DefaultFontSize;
			}
		}
	}
}
