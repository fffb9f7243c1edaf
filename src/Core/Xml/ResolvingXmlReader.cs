using System;
using System.Xml;
using System.IO;

namespace Core.Xml
{
	/// <summary>
	/// XmlTextReader that resolves named HTML entities
	/// from the built-in entity table.
	/// </summary>
	internal class ResolvingXmlReader : XmlTextReader
	{
		/// <summary>
		/// Creates an empty instance of ResolvingXmlReader.
		/// </summary>
		public ResolvingXmlReader() : base()
		{
			// Every constructor installs SilentXmlResolver. A new constructor needs the same line.
			XmlResolver = new App.Core.SilentXmlResolver();
		}
		/// <summary>
		/// Creates a ResolvingXmlReader reading from the given stream.
		/// </summary>
		public ResolvingXmlReader( System.IO.Stream input ) : base( input )
		{
			XmlResolver = new App.Core.SilentXmlResolver();
		}

		/// <summary>
		/// Creates ResolvingXmlReader reading from a filename or given URL.
		/// </summary>
		/// <param name="url"></param>
		public ResolvingXmlReader( string url ) : base( url )
		{
			XmlResolver = new App.Core.SilentXmlResolver();
		}
		
		/// <summary>
		/// Resolves the entity named by the current node.
		/// </summary>
		/// <returns>Entity replacement value.</returns>
		public virtual string ResolveEntityValue()
		{
			// Uses the current node's name as the entity name. An unknown name returns "".
			return EntityTable.GetEntity( base.Name );
		}


		/// <summary>
		/// Resolves given entity, handling &amp;, ;, etc.
		/// The value is searched in the built-in entity table.
		/// This method is used in a parser that cannot resolve entities in 
		/// not valid HTML documents.
		/// </summary>
		/// <param name="entityName">Entity, named f.e. nbsp, &amp;nbsp or &amp;nbsp;,
		/// all are resolved properly</param>
		/// <returns>Entity value if resolved, empty string otherwise (entity is incorrect)</returns>
		public string ResolveEntityValue( string entityName )
		{
			if( entityName == null || entityName.Length == 0 )
				return "";

			// Only one leading '&' and one trailing ';' are removed. A lone "&" ends up empty and
			// returns "".
			if( entityName[0] == '&' )
				entityName = entityName.Remove( 0, 1 );

			if( entityName.Length == 0 )
				return "";

			if( entityName[entityName.Length-1] == ';' )
				entityName = entityName.Remove( entityName.Length-1, 1 );

			return EntityTable.GetEntity( entityName );
		}
	
		/// <summary>
		/// Returns current ResolvingXmlReader.Value where the named
		/// HTML-entities like &amp;nbsp; are replaced as well.
		/// </summary>
		public string GetResolvedValue()
		{
			// Everything from each '&' to the next ';' counts as one name, spaces included.
			// Unknown names are removed with their delimiters. For example "a&zz;b" becomes "ab".
			if( this.Value.IndexOf( '&' )  != -1 )
			{
				string  value = this.Value;
				int     entityStart = -1;
				int     searchFrom = 0;
				
				while( ( entityStart = value.IndexOf( '&', searchFrom ) ) != -1 )
				{
					int entityEnd = value.IndexOf( ';', entityStart );

					// A '&' with no ';' after it, and all text after it, is left as it is.
					if( entityEnd == -1 )
						return value; // no complete entity is left


					string entity = value.Substring( entityStart, entityEnd - entityStart );
					string replacement = ResolveEntityValue( entity );
					value = value.Remove( entityStart, entityEnd - entityStart + 1 );
					value = value.Insert( entityStart, replacement );
					// Scanning continues after the inserted text, so a replacement that contains
					// '&' is not resolved again.
					searchFrom = entityStart + replacement.Length;
				}

				return value;
			}
			else
				return this.Value;
		}

		/// <summary>Always true.</summary>
		public override bool CanResolveEntity
		{
			get
			{
				return true;
			}
		}
	}
}
