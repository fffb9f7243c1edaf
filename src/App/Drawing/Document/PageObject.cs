using System;
using System.Collections;
using App.Core;

namespace App.Drawing.Document
{
	/// <summary>
	/// An interactive area on a page, such as a link: its outline on the page and its properties
	/// ("ID" for a target inside the document, "URI" for an outside one). Objects sort by their
	/// nesting level.
	/// </summary>
	internal class PageObject : IComparable
	{
		protected BoundsTransform position;
		protected int level;
		protected Hashtable properties = new Hashtable();

		public PageObject(BoundsTransform position, int level)
		{
			this.position = position;
			this.level = level;
		}

		public BoundsTransform Position
		{
			get { return position; }
			set { position = value; }
		}

		public int Level
		{
			get { return level; }
		}

		public IDictionary Properties
		{
			get { return properties; }
		}

		public int CompareTo(object obj)
		{
			return level.CompareTo(((PageObject)obj).level);
		}
	}
}
