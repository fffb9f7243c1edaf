/*
 * Models PDF color spaces whose definition is a PDF array and which keep an alternate base space
 * at an index each subclass chooses. Pattern, Separation and DeviceN spaces are created by writing
 * the family name, plus colorant names where needed, into a new array and passing it to
 * Resources.Get, which returns the typed wrapper. Setters for the alternate space and the tint
 * transform first register the value with the owning document's resources, if there is one, and
 * then store its defining object, or a PDF null when the value is null. ColorantSpaceCollection
 * exposes the optional fifth element of a DeviceN array as a cached map from names to Separation
 * spaces.
 */
using System;
using System.Collections;
using App.Core;

namespace App.Markers
{
	abstract class SpecialColorSpace : ColorSpace
	{
		/// <summary>
		/// Array slot holding the alternate space: 1 for Pattern, 2 for Separation and DeviceN.
		/// </summary>
		protected abstract int BaseSpaceIndex{get;}

		internal SpecialColorSpace(PdfObject definingObject):base(definingObject)
		{
		}

		public ColorSpace AlternateSpace
		{
			get
			{
				return Resources.Get(array[BaseSpaceIndex],typeof(ColorSpace)) as ColorSpace;
			}
			set
			{
				if(value!=null)
				{
					// For a document-owned space the value is replaced by the result of
					// Resources.Add, so the array points at the document's registered instance. If
					// that result is not a ColorSpace, the cast yields null and the slot becomes a
					// PDF null.
					value = (DefiningObject.documentData==null?value:(DefiningObject.documentData.Resources.Add(value))) as ColorSpace;
				}

				if(value!=null)
				{
					array[BaseSpaceIndex] = value.DefiningObject;
				}
				else
				{
					array[BaseSpaceIndex] = PdfFactory.CreateNull();
				}
			}
		}
		
	}

	class PatternColorSpace : SpecialColorSpace
	{
		public new static PatternColorSpace Create(bool overWrite,ColorSpace colorShape)
		{
			// Layout is [/Pattern, alternate], and the alternate slot is filled by the setter
			// below.
			PdfArray array = PdfFactory.CreateArray(2);
			array[0] = PdfValues.CreateName("Pattern");
			PatternColorSpace space = Resources.Get(array,typeof(PatternColorSpace)) as PatternColorSpace;
			if(overWrite)
			{
				// When overWrite is true, the temporary array is released once Resources.Get has
				// produced the space.
				PdfFactory.Release(array);
			}
			space.AlternateSpace = colorShape;
			return space;
		}

		internal PatternColorSpace(PdfObject definingObject):base(definingObject)
		{
		}


		public override int ComponentCount
		{
			get
			{
				return 1;
			}
		}
		public override string Name
		{
			get
			{
				return "Pattern";
			}
		}
		protected override int BaseSpaceIndex
		{
			get
			{
				return 1;
			}
		}
	}

	class SeparationColorSpace : SpecialColorSpace
	{
		public new static SeparationColorSpace Create(bool overWrite,string colorantName)
		{
			// Layout is [/Separation, /colorant, alternate, tint transform]. Slots 2 and 3 are
			// left for the setters.
			PdfArray array = PdfFactory.CreateArray(4);
			array[0] = PdfValues.CreateName("Separation");
			array[1] = PdfValues.CreateName(colorantName);

			SeparationColorSpace space = Resources.Get(array,typeof(SeparationColorSpace)) as SeparationColorSpace;
			if(overWrite)
			{
				PdfFactory.Release(array);
			}
			return space;
		}

		public new static SeparationColorSpace Create(bool overWrite,string colorantName,ColorSpace colorShape,TintFunction function)
		{
			// Both values go through their setters, so each is registered with the document's
			// resources before it is stored.
			SeparationColorSpace space = Create(overWrite,colorantName);
			space.AlternateSpace = colorShape;
			space.TintTransform = function;
			return space;
		}
		
		internal SeparationColorSpace(PdfObject definingObject):base(definingObject)
		{
		}

		public override int ComponentCount
		{
			get
			{
				return 1;
			}
		}

		public string ColorantName
		{
			get
			{
				PdfName name = array[1] as PdfName;
				if(name==null)
				{
					// Returns an empty string when slot 1 is missing or is not a name.
					return "";
				}
				return name.Value;
			}
			set
			{
				array[1] = PdfFactory.CreateName(value);
			}
		}
		public TintFunction TintTransform
		{
			get
			{
				return Resources.Get(array[3].DefiningObject,typeof(TintFunction)) as TintFunction;
			}
			set
			{
				if(value!=null)
				{
					value = (DefiningObject.documentData==null?value:(DefiningObject.documentData.Resources.Add(value))) as TintFunction;
				}

				if(value!=null)
				{
					array[3] = value.DefiningObject;
				}
				else
				{
					array[3] = PdfFactory.CreateNull();
				}
			}
		}
		public override string Name
		{
			get
			{
				return "Separation";
			}
		}
		protected override int BaseSpaceIndex
		{
			get
			{
				return 2;
			}
		}
	}

	class ColorantSpaceCollection : System.Collections.ICollection
	{
		PdfArray array;
		PdfDictionary colors;
		Hashtable cache = new Hashtable();
		internal ColorantSpaceCollection(PdfArray parent)
		{
			array = parent;
			// Slot 4 is optional. When it is missing or is not a dictionary, colors stays null and
			// the collection reads as empty until the setter creates it.
			if(array.Count>=5)
			{
				colors = array[4] as PdfDictionary;
			}
		}

		public SeparationColorSpace this[string name]
		{
			get
			{
				if(colors==null)
					return null;
				
				// The cache is filled only once per name. A detached dictionary builds the space
				// through ColorSpace.Factory, while a document-owned one gets the shared instance
				// from the document's resources.
				if(this.cache[name]==null && colors[name]!=null)
				{
					if(colors.documentData==null)
					{
						this.cache[name] = ColorSpace.Factory(colors[name].DefiningObject);
					}
					else
					{
						this.cache[name] = colors.documentData.Resources[colors[name], typeof(SeparationColorSpace)];
					}
				}
				return (SeparationColorSpace)(this.cache[name]);
			}
			set
			{
				if(colors==null)
				{
					// A non-dictionary value already in slot 4 is overwritten. A four-element
					// array such as [/DeviceN, names, alternate, tint] gets the new dictionary
					// appended as its fifth element.
					if(array.Count>=5)
					{
						array[4]=colors = PdfFactory.CreateDictionary();
					}
					else
					{
						array.Add(colors = PdfFactory.CreateDictionary());
					}
				}

				// Stores the defining object without calling Resources.Add. It also caches the
				// same wrapper, so the getter returns it.
				colors[name]=value.DefiningObject;
				this.cache[name] = value;
			}
		}
		public int Count
		{
			get
			{
				if(colors==null)
				{
					return 0;
				}
				return colors.Count;
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			if(colors==null)
			{
				return new Hashtable().GetEnumerator();
			}
			// Enumerates the raw dictionary entries, pairing names with PDF objects, not the
			// cached Separation wrappers.
			return colors.GetEnumerator();
		}
		public void CopyTo(System.Array target, int index)
		{
			if(colors!=null) colors.CopyTo(target,index);
		}
	}

	class DeviceNColorSpace : SpecialColorSpace
	{
		ColorantNameCollection names;
		public readonly ColorantSpaceCollection Colorants;

		public new static DeviceNColorSpace Create(bool overWrite,params string[] colorantNames)
		{
			PdfArray array = PdfFactory.CreateArray(4);
			array[0] = PdfValues.CreateName("DeviceN");
			// Layout is [/DeviceN, [names], alternate, tint transform].
			array[1] = PdfFactory.CreateNameArray(true,colorantNames);

			DeviceNColorSpace space = Resources.Get(array,typeof(DeviceNColorSpace)) as DeviceNColorSpace;
			if(overWrite)
			{
				PdfFactory.Release(array);
			}
			return space;
		}

		internal DeviceNColorSpace(PdfObject definingObject):base(definingObject)
		{
			// The collection reads slot 4 once, when this space is constructed.
			Colorants = new ColorantSpaceCollection((PdfArray)definingObject);
		}

		public override int ComponentCount
		{
			get
			{
				// Component count equals the number of colorant names, so three names give 3.
				return ((PdfArray)((PdfArray)DefiningObject)[1]).Count ;
			}
		}

		public ColorantNameCollection ColorantNames
		{
			get
			{
				if(names==null)
				{
					PdfArray namesArray = array[1] as PdfArray;
					if(namesArray!=null)
					{
						names = new ColorantNameCollection(namesArray,namesArray.Count);
					}
				}
				return names;
			}
			set
			{
				// With no names array in slot 1, a new one with value.Count names is written and
				// names is built on the next read. Otherwise the existing array is updated in
				// place.
				if(ColorantNames==null)
				{
					PdfArray namesArray;
					array[1] = namesArray = PdfFactory.CreateArray(value.Count);
					for(int i=0;i<value.Count;i++)
					{
						namesArray[i] = PdfFactory.CreateName(value[i]);
					}
				}
				else
				{
					ColorantNames.SetNamesList(value);
				}
			}
		}
		public TintFunction TintTransform
		{
			get
			{
				return Resources.Get(array[3].DefiningObject,typeof(TintFunction)) as TintFunction;
			}
			set
			{
				if(value!=null)
				{
					// Registers the function with the document's resources the same way
					// AlternateSpace does.
					value = (DefiningObject.documentData==null?value:(DefiningObject.documentData.Resources.Add(value))) as TintFunction;
				}

				if(value!=null)
				{
					array[3] = value.DefiningObject;
				}
				else
				{
					array[3] = PdfFactory.CreateNull();
				}
			}
		}
		public override string Name
		{
			get
			{
				return "DeviceN";
			}
		}
		protected override int BaseSpaceIndex
		{
			get
			{
				return 2;
			}
		}


	}
}
