using System;
using System.Collections;

namespace Core.Xml
{
	/// <summary>
	/// The names of one declaration space. Looking a string up gives its QualifiedName, adding it
	/// on first use, so every use of a name shares one object.
	/// </summary>
	internal class NameDictionary
	{
		private Hashtable names = new Hashtable();

		public QualifiedName this[ string name ]
		{
			get
			{
				lock( names )
				{
					QualifiedName result = names[name] as QualifiedName;
					if( result == null )
					{
						result = new QualifiedName( name );
						names[name] = result;
						int dot = name.IndexOf( '.' );
						if( dot > 0 && dot < name.Length - 1 )
						{
							result.ContainerName = this[name.Substring( 0, dot )];
							result.MemberName = this[name.Substring( dot + 1 )];
						}
					}
					return result;
				}
			}
		}
	}
}
