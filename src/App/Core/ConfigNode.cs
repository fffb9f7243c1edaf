/*
 * Turns XML into a tree of ConfigElement nodes and back. Load(XmlReader) moves to the first
 * element, reads its whole subtree into a root element and passes that root to the subclass's Load
 * override. Save lets the subclass fill a fresh root and then writes it out. Element tags and
 * attribute names share one static registry that maps each name to an integer, so the tree stores
 * kinds and attribute keys as numbers and turns them back into names only when writing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;

namespace App.Core
{
	/// <summary>
	/// XML based configuration file
	/// </summary>
	internal abstract class ConfigNode : ConfigurableObject
	{
		public abstract ConfigNode GetChild( string name );

		protected abstract void Load( ConfigElement element );

		protected abstract void Save( ConfigElement element );

		/// <summary>
		/// These values equal the indices the static constructor gives the four built-in tags, so
		/// they can be used wherever a tag index is expected.
		/// </summary>
		public const int ConfigKind = 0;
		public const int SectionKind = 1;
		public const int PropertyGroupKind = 2;
		public const int PropertyKind = 3;

		/// <summary>
		/// This is a two-way registry. s_tagIndices maps a name to its index, and s_tagNames holds
		/// the name at that index. Both must grow together so that GetName(GetTagIndex(n)) returns
		/// n.
		/// </summary>
		private static Hashtable s_tagIndices   = new Hashtable();
		private static ArrayList s_tagNames = new ArrayList();

		static ConfigNode()
		{
			s_tagIndices[ "config" ]         = 0;
			s_tagIndices[ "section" ]        = 1;
			s_tagIndices[ "property-group" ] = 2;
			s_tagIndices[ "property" ]       = 3;

			s_tagNames.Add( "config" );
			s_tagNames.Add( "section" );
			s_tagNames.Add( "property-group" );
			s_tagNames.Add( "property" );
		}

		/// <summary>
		/// Returns the index of a known name, or registers an unknown name at the next free index.
		/// Example: with only the four built-ins present, the first call with "width" stores 4
		/// under "width", appends "width" at position 4 and returns 4. Attribute names also pass
		/// through here, so they share one index space with element tags.
		/// </summary>
		public static int GetTagIndex( string name )
		{
			object index = s_tagIndices[ name ];
			if( index != null )
            {
				return (int)index;
            }
			lock( s_tagIndices )
			{
				s_tagIndices[ name ] = s_tagIndices.Count;
				s_tagNames.Add( name );
			}
			return s_tagIndices.Count - 1;
		}

		public static string GetName( int index )
		{
			return s_tagNames[ index ] as string;
		}

		/// <summary>
		/// These static helpers let a subclass call the protected Load and Save on another
		/// ConfigNode instance. C# does not allow that call through a base-class reference from a
		/// derived class.
		/// </summary>
		protected static void Load( ConfigNode node, ConfigElement element )
		{
			node.Load( element );
		}

		protected static void Save( ConfigNode node, ConfigElement element )
		{
			node.Save( element );
		}

		public void Load( XmlReader xr )
		{
			try
			{
				if( xr == null ) return;
				while( xr.NodeType != XmlNodeType.Element )
				{
					if( !xr.Read() ) return;
				}
			}
			catch {}

			// The root starts with kind 0, so ConfigElement.Load accepts whatever tag the first
			// element has and takes that tag's index as the root's kind.
			ConfigElement element = new ConfigElement( null, "", 0 );
			element.Load( xr );

			Load( element );
		}

		public void Load( XmlSource source )
        {
			System.Xml.XmlReader reader = source.CreateReader();
			if( reader != null )
            {
				Load( reader );
            }
		}

		public void Save( XmlWriter w )
		{
			// Kind 0 maps to "config", so a root built here is always written as a config element,
			// whatever tag it had when it was loaded.
			ConfigElement element = new ConfigElement( null, "", 0 );
			Save( element );
			element.Save( w );
		}

		public void Save( string fileName )
		{
			XmlTextWriter w = null;
			try
			{
				System.IO.FileInfo tmp = new System.IO.FileInfo(fileName);
				if(!tmp.Directory.Exists)
				{
					tmp.Directory.Create();
				}

				w = new XmlTextWriter( fileName, System.Text.Encoding.UTF8 );
				w.Formatting = Formatting.Indented;
				w.IndentChar = ' ';
				w.Indentation = 3;
				w.WriteStartDocument();

				Save( w );

				w.WriteEndDocument();
			}
			finally
			{
				if( w != null ) w.Close();
			}
		}

		public class ConfigElement
		{
			public ConfigElement( ConfigElement parentElement, string name, int kind )
			{
				parent = parentElement;
				elementName = name;
				elementType = kind;
			}

			private ConfigElement( ConfigElement parentElement )
			{
				elementType = 0;
				elementName = "";
				parent = parentElement; 
			}

			public void Clear()
			{
				attributes = null;
				if( children != null ) children.Clear();
				elementValue = null;
			}

			public string GetAttribute( int attributeIndex )
			{
				if( attributes != null )
					return attributes[ attributeIndex ] as string;
				return null;
			}
			public void SetAttribute( int attributeIndex, string value )
			{
				if( attributes == null )
					attributes = new Hashtable();
				attributes[attributeIndex] = value;
			}
			public IDictionary GetChildrenOfType( int kind )
			{
				if( children != null )
					return children[ kind ] as IDictionary;
				return null;
			}

			/// <summary>
			/// Finds the child of the given kind and name. With create set, any missing map or
			/// child is made on the way, a new child gets this element as its parent, and the
			/// result is never null. Without create, a missing level returns null and nothing is
			/// added.
			/// </summary>
			public ConfigElement this[ int kind, string childName, bool create ]
			{
				get
				{
					if( children == null )
					{
						if( create ) children = new Hashtable();
						else return null;
					}

					Hashtable group = children[ kind ] as Hashtable;
					ConfigElement child = null;

					if( group != null )
						child = group[ childName ] as ConfigElement;
					else if( create )
						children[ kind ] = group = new Hashtable();

					if( child == null )
					{
						if( create )
							group[ childName ] = child = new ConfigElement( this, childName, kind );
					}

					return child;
				}
			}
			public ConfigElement this[ int kind, string childName ]
			{
				get { return this[kind, childName, true]; }
			}

			public ConfigElement GetSection( string name )
			{
				return this[ 1, name, true ];
			}
			public ConfigElement GetSection( string name, bool create )
			{
				return this[ 1, name, create ];
			}

			public ConfigElement GetPropertyGroup( string name )
			{
				return this[ 2, name, true ];
			}
			public ConfigElement GetPropertyGroup( string name, bool create )
			{
				return this[ 2, name, create ];
			}

			public ConfigElement GetElement( string name ) { return GetPropertyGroup( name ); }
			public ConfigElement GetElement( string name, bool create ) { return GetPropertyGroup( name, create ); }
			public ConfigElement GetGroup( string name ) { return GetPropertyGroup( name ); }
			public ConfigElement GetGroup( string name, bool create ) { return GetPropertyGroup( name, create ); }
			public ConfigElement GetNode( string name ) { return GetPropertyGroup( name ); }
			public ConfigElement GetChild( string name ) { return GetPropertyGroup( name ); }
			public ConfigElement GetChild( string name, bool create ) { return GetPropertyGroup( name, create ); }

			public ConfigElement GetProperty( string name )
			{
				return this[ 3, name, true ];
			}
			/// <summary>
			/// Reads a property child's value without creating the child, and gives string.Empty
			/// when the property is missing. A property loaded without a value attribute can still
			/// return null.
			/// </summary>
			public string this[ string propertyName ]
			{
				get
				{
					ConfigElement prp = GetProperty( propertyName, false );
					if( prp != null )
						return prp.Value;
					return string.Empty;
				}
			}

			public ConfigElement GetProperty( string name, bool create )
			{
				return this[ 3, name, create ];
			}

			/// <summary>
			/// Despite their names, these return a property child element (kind 3). They do not
			/// read the attributes table that GetAttribute(int) reads.
			/// </summary>
			public ConfigElement GetAttribute( string name ) { return GetProperty( name ); }
			public ConfigElement GetAttribute( string name, bool create ) { return GetProperty( name, create ); }
			public ConfigElement GetItem( string name ) { return GetProperty( name ); }
			public ConfigElement GetEntry( string name ) { return GetProperty( name ); }

			public string Name
			{
				get { return elementName; }
			}

			public int Type
			{
				get { return elementType; }
			}

			public string Value
			{
				get { return elementValue; }
				set { elementValue = value; }
			}

			public ConfigElement Parent
			{
				get { return parent; }
			}

			private string elementName;
			private int elementType;
			private string elementValue = string.Empty;

			private Hashtable attributes;
			private ConfigElement parent;
			private Hashtable children;

			public void Load( XmlReader reader )
			{
				if( reader.NodeType == XmlNodeType.Element )
				{
					int tagIndex = GetTagIndex( reader.Name );
					if( elementType == 0 || elementType == tagIndex )
					{
						elementType = tagIndex;

						elementName	  = reader.GetAttribute( "name" );
						elementValue = reader.GetAttribute( "value" );

						if( reader.MoveToFirstAttribute() )
						{
							attributes = new Hashtable();

							do
							{
								// In a do-while, continue jumps to the loop condition, so name and
								// value are skipped and the loop moves on to the next attribute.
								switch( reader.Name )
								{
									case "name":
									case "value":
										continue;
								}

								if( attributes == null )
									attributes = new Hashtable();
								attributes[ GetTagIndex( reader.Name ) ] = reader.Value;
							} while( reader.MoveToNextAttribute() );

							reader.MoveToElement();
						}

						if( !reader.IsEmptyElement )
						{
							bool flag = reader.Read();
							while( flag )
							{
								switch( reader.NodeType )
								{
									case XmlNodeType.Element:
										ConfigElement child = new ConfigElement( this );
										// The child's Load consumes its whole subtree and reads
										// one node past its end, so this case does not call Read
										// again.
										child.Load( reader );

										if( children == null ) children = new Hashtable();
										Hashtable group = children[ child.elementType ] as Hashtable;
										if( group == null )
											children[ child.elementType ] = group = new Hashtable();

										group[ child.elementName ] = child;
										break;

									// The parent's own end tag stops the loop, and the Read after
									// the loop moves past it.
									case XmlNodeType.EndElement:
										flag = false;
										break;
									default:
										flag = reader.Read();
										break;
								}
							}
						}

						reader.Read();
					}
				}
			}

			/// <summary>
			/// Writes the tag for the element's kind, then name and value only when they are
			/// non-empty, then the extra attributes and the children. Because these come from
			/// Hashtables, attributes and children may be written in a different order than they
			/// were read.
			/// </summary>
			public void Save( XmlWriter w )
			{
				w.WriteStartElement( GetName( elementType ) );
				if( elementName != null && elementName.Length > 0 )
					w.WriteAttributeString( "name", elementName );
				if( elementValue != null && elementValue.Length > 0 )
					w.WriteAttributeString( "value", elementValue );
				if( attributes != null )
				{
					foreach( DictionaryEntry entry in attributes )
						w.WriteAttributeString( GetName( (int)entry.Key ), entry.Value as string );
				}
				if( children != null )
				{
					foreach( Hashtable group in children.Values )
					{
						foreach( ConfigElement child in group.Values )
							child.Save( w );
					}
				}
				w.WriteEndElement();
			}
		}
	}
}
