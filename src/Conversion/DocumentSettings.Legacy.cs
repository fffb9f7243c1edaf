namespace Conversion {
	/// <summary>
	/// The members that take the legacy settings or an XML source.
	/// </summary>
	internal partial class DocumentSettings {
		/// <summary>
		/// Only this constructor sets Events. Settings built through the other constructor carry no
		/// event sink, so writers made from them attach no default handlers.
		/// </summary>
		internal DocumentSettings(Core.Legacy.RenderSettings settings) {
			this.Document = settings.Config;
			this.Events = settings.Logger;
		}

		public static DocumentSettings Create(App.Core.XmlSource source) { return new DocumentSettings(new Core.Legacy.ConversionOptions(source)); }
	}
}
