using System;
using System.Reflection;

namespace App.Markers
{
	/// <summary>
	/// Finds the typed view of a PDF object. An object keeps the view made for it, so asking
	/// again gives the same view; otherwise the type's static Factory(PdfObject) makes one.
	/// </summary>
	internal class Resources
	{
		public static object Get(PdfItem item, Type type)
		{
			if (item == null)
				return null;
			PdfObject obj = item.Value;
			if (obj == null)
				return null;
			if (obj.Wrapper != null && type.IsInstanceOfType(obj.Wrapper))
				return obj.Wrapper;
			// Asked for an object type rather than a view, the object itself is the answer.
			if (type.IsInstanceOfType(obj))
				return obj;
			for (Type t = type; t != null; t = t.BaseType)
			{
				MethodInfo factory = t.GetMethod("Factory", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new Type[] {typeof(PdfObject)}, null);
				if (factory != null)
				{
					object result = factory.Invoke(null, new object[] {obj});
					return type.IsInstanceOfType(result) ? result : null;
				}
			}
			return null;
		}

		private Document document;

		public Resources(Document document)
		{
			this.document = document;
		}

		public object this[PdfItem item, Type type]
		{
			get { return Get(item, type); }
		}

		/// <summary>
		/// Puts a view's object into this document, as a shared indirect object when it is an
		/// array, dictionary or stream, and returns the view of the document's object.
		/// </summary>
		public object Add(object value)
		{
			PdfWrapper wrapper = value as PdfWrapper;
			if (wrapper == null || wrapper.DefiningObject == null)
				return value;
			PdfObject obj = wrapper.DefiningObject;
			if (obj.Document == document || obj.Kind == PdfObjectType.Name || obj.Kind == PdfObjectType.Null)
				return value;
			PdfReference reference = document.Objects.Add(obj);
			return reference.Resolve() == obj ? value : Get(reference, value.GetType());
		}
	}
}
