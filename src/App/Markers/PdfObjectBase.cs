namespace App.Markers
{
	/// <summary>
	/// Common state of PDF values and indirect objects: the parent chain, the wrapper cache and a
	/// free tag. The owning document and the indirect object holding a value are found by walking
	/// up the parents.
	/// </summary>
	internal abstract class PdfObjectBase : PdfItem
	{
		private PdfWrapper wrapper;
		private PdfItem parent;
		private PdfObject owner;
		private object tag;

		public PdfWrapper Wrapper
		{
			get { return wrapper; }
			set { wrapper = value; }
		}

		public long Id
		{
			get { return Resolved == null ? 0 : Resolved.ObjectNumber; }
		}

		public PdfObjectType ObjectType
		{
			get { return Kind; }
		}

		public abstract PdfObjectType Kind { get; }

		public virtual bool IsIndirect
		{
			get { return false; }
		}

		public Document Document
		{
			get { return OwningDocument; }
		}

		public virtual Document OwningDocument
		{
			get { return parent == null ? null : parent.Document; }
		}

		public virtual bool IsModified
		{
			get { return parent == null || parent.IsModified; }
			set { if (parent != null) parent.IsModified = value; }
		}

		public PdfItem Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public PdfReference Reference
		{
			get { return Resolved; }
		}

		/// <summary>
		/// The indirect object this value is stored under, or null for a value held by no object.
		/// </summary>
		public virtual PdfReference Resolved
		{
			get { return parent == null ? null : parent.Reference; }
		}

		public PdfObject Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public virtual object Payload
		{
			get { return null; }
			set {}
		}

		/// <summary>
		/// The object itself for a value, the referenced object for an indirect object.
		/// </summary>
		public abstract PdfObject Content { get; set; }

		public PdfObject Value
		{
			get { return Content; }
		}

		public PdfObject DefiningObject
		{
			get { return Content; }
		}

		public PdfObject BaseObject
		{
			get { return Content; }
		}

		public Document documentData
		{
			get { return OwningDocument; }
		}

		public long mID
		{
			get { return Id; }
		}

		public PdfObject Resolve()
		{
			return Content;
		}

		internal virtual void AssignOwner(Document owner)
		{
		}

		public abstract object Clone();
	}
}
