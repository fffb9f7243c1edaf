using System;

namespace Conversion.Html
{
    /// <summary>
    /// A heading the bookmark tree lists: its level (1 for h1), its text and the id of its block.
    /// </summary>
    internal class BookmarkEntry
    {
        private int level;
        private string title;
        private string destination;

        public BookmarkEntry(int level, string title, string destination)
        {
            this.level = level;
            this.title = title;
            this.destination = destination;
        }

        public int Level
        {
            get { return level; }
        }

        public string Title
        {
            get { return title; }
        }

        public string Destination
        {
            get { return destination; }
        }
    }
}
