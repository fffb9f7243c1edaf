/*
 * Reads and writes the Creator and Subtype entries of a dictionary as name values.
 */
namespace App.Markers
{
    internal class ResourceInfo : DictionaryWrapper
    {
        public static DictionaryWrapper Factory(PdfObject obj) { return new ResourceInfo(obj); }
        public ResourceInfo(PdfObject obj) : base(obj) { }

        /// <summary>
        /// If an entry is missing or is not a name, the cast gives null and reading Value throws.
        /// </summary>
        public string Creator { get { return (this.Dictionary["Creator"] as PdfName).Value; } set { this.Dictionary["Creator"] = PdfFactory.CreateName(value); } }
        public string Subtype { get { return (this.Dictionary["Subtype"] as PdfName).Value; } set { this.Dictionary["Subtype"] = PdfFactory.CreateName(value); } }
    }
}
