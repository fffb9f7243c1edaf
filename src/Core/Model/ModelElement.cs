using System;
using System.Collections;
using System.Text;

namespace Core.Model
{
	/// <summary>
	/// A node of a read document as the style selectors see it: its name, markup attributes,
	/// parent and children. A text node has a name of #PCDATA and its text.
	/// </summary>
	internal abstract class ModelElement
	{
		private ElementDefinition name;
		private ModelElement parentElement;
		private ArrayList children = new ArrayList();
		private ArrayList attributeNames = new ArrayList();
		private Hashtable attributeValues = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private string text;

		protected ModelElement(ElementDefinition name, ModelElement parent)
		{
			this.name = name;
			parentElement = parent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
		}

		public ElementDefinition Name
		{
			get { return name; }
		}

		public string LocalName
		{
			get { return name.LocalName; }
		}

		public ModelElement ParentElement
		{
			get { return parentElement; }
		}

		public IList Children
		{
			get { return children; }
		}

		/// <summary>
		/// The text of a text node; null for an element.
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public bool IsText
		{
			get { return text != null; }
		}

		/// <summary>
		/// The markup attribute names in the order they were set.
		/// </summary>
		public IList AttributeNames
		{
			get { return attributeNames; }
		}

		public string GetAttribute(string attributeName)
		{
			return attributeValues[attributeName] as string;
		}

		public void SetAttribute(string attributeName, string value)
		{
			if (!attributeValues.ContainsKey(attributeName))
			{
				attributeNames.Add(attributeName);
			}
			attributeValues[attributeName] = value;
		}

		public bool HasClass(string className)
		{
			string classes = GetAttribute("class");
			if (classes == null)
			{
				return false;
			}
			return Array.IndexOf(classes.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), className) >= 0;
		}

		/// <summary>
		/// The element before this one under the same parent, text passed over.
		/// </summary>
		public ModelElement PreviousElement
		{
			get
			{
				if (parentElement == null)
				{
					return null;
				}
				for (int i = parentElement.children.IndexOf(this) - 1; i >= 0; i--)
				{
					ModelElement sibling = (ModelElement)parentElement.children[i];
					if (!sibling.IsText)
					{
						return sibling;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The element after this one under the same parent, text passed over.
		/// </summary>
		public ModelElement NextElement
		{
			get
			{
				if (parentElement == null)
				{
					return null;
				}
				for (int i = parentElement.children.IndexOf(this) + 1; i < parentElement.children.Count; i++)
				{
					ModelElement sibling = (ModelElement)parentElement.children[i];
					if (!sibling.IsText)
					{
						return sibling;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The text of this node and all below it.
		/// </summary>
		public string InnerText
		{
			get
			{
				if (IsText)
				{
					return text;
				}
				StringBuilder sb = new StringBuilder();
				foreach (ModelElement child in children)
				{
					sb.Append(child.InnerText);
				}
				return sb.ToString();
			}
		}
	}
}
