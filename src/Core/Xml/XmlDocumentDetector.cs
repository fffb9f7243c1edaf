/*
 * Decides whether a file, stream or address holds a given kind of document by reading only up to
 * its first element. It compares that element's local name, ignoring case, with "root", "svg",
 * "html" or "wordDocument". The path overloads open and close their own reader. The stream
 * overloads need a seekable stream, leave the reader unclosed and rewind the stream to position 0
 * so the caller can parse it from the start. On paths, only IsHtmlDocument and IsWordDocument turn
 * read errors into false.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;

namespace Core.Xml
{
    /// <summary>
    /// Guesses the file format (FO/Svg/HTML/Word XML)
    /// by checking the root element of the given file or stream.
    /// </summary>
	internal class XmlDocumentDetector
    {
        /// <summary>
        /// Checks if the given file has an FO root element.
        /// </summary>
        public static bool IsRootDocument( string path )
        {
            // A null path answers false, while a missing or malformed file lets the reader's
            // exception reach the caller.
            if( path != null )
            {
                System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( path );
                bool              result = HasRootElement( reader, "root" );
                reader.Close();
                reader = null;
                return result;
            }
            else
                return false;
        }


        /// <summary>
        /// Checks if the given stream has an FO root element.
        /// </summary>
        public static bool IsRootDocument( System.IO.Stream stream )
        {
            // A non-seekable stream answers false without being read, since it could not be
            // rewound afterwards.
            if( stream.CanSeek )
            {
                System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( stream );
                bool              result = HasRootElement( reader, "root" );
                reader = null;
          
                // Rewinding after the check lets the caller reread the whole stream, however far
                // the reader got.
                stream.Position = 0;
                return result;
            }
            else
                return false;
        }


        public static bool IsSvgDocument( string path )
        {
            if( path != null )
            {
                System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( path );
                bool              result = HasRootElement( reader, "svg" );
                reader.Close();
                reader = null;
                return result;
            }
            else
                return false;
        }


        public static bool IsSvgDocument( System.IO.Stream stream )
        {
            if( stream.CanSeek )
            {
                System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( stream );
                bool              result = HasRootElement( reader, "svg" );
                reader = null;
          
                stream.Position = 0;
                return result;
            }
            else
                return false;
        }


        public static bool IsHtmlDocument( string path )
        {
            if( path != null )
            {
                while( path.StartsWith( " " ) )
                    path = path.Substring( 1 ); // remove leading spaces


                // Text starting with "http" that also contains a colon, such as a value beginning
                // "https:", counts as HTML without being opened.
                if( path.ToLower().StartsWith( "http" ) && path.IndexOf(":")>0 )
                    return true;

                if( path.ToLower().StartsWith( "www." ) )
                    return true;

                // Any failure opening or parsing the file, such as a bad path or malformed XML,
                // yields false rather than an exception.
                try
                {
                    System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( path );
                    bool              result = HasRootElement( reader, "html" );
                    reader.Close();
                    reader = null;
                    return result;
                }
                catch
                {
                }
            }
            return false;
        }


        public static bool IsHtmlDocument( System.IO.Stream stream )
        {
            if( stream.CanSeek )
            {
                System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( stream );
                bool              result = HasRootElement( reader, "html" );
                reader = null;
          
                stream.Position = 0;
                return result;
            }
            else
                return false;
        }


        public static bool IsWordDocument( string path )
        {
            if( path != null )
            {
                try
                {
                    System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( path );
                    bool              result = HasRootElement( reader, "wordDocument" );
                    reader.Close();
                    reader = null;
                    return result;
                }
                catch
                {
                }
            }
            return false;
        }


        public static bool IsWordDocument( System.IO.Stream stream )
        {
            if( stream.CanSeek )
            {
                System.Xml.XmlReader      reader = new System.Xml.XmlTextReader( stream );
                bool              result = HasRootElement( reader, "wordDocument" );
                reader = null;
          
                stream.Position = 0;
                return result;
            }
            else
                return false;
        }


        protected static bool HasRootElement( System.Xml.XmlReader reader, string rootName )
        {
            // ValidationType.None turns validation off and a SilentXmlResolver handles external
            // references, so the wrapper only walks the structure to the first element.
            System.Xml.XmlValidatingReader        validatingReader = new System.Xml.XmlValidatingReader( reader );
            validatingReader.ValidationType = System.Xml.ValidationType.None; 
            validatingReader.XmlResolver = new App.Core.SilentXmlResolver();

            // MoveToContent skips the declaration, comments, processing instructions, whitespace
            // and the doctype. If it stops on something other than an element, such as text, the
            // loop reads on to the first element.
            validatingReader.MoveToContent();

            if (System.Xml.XmlNodeType.Element != validatingReader.NodeType)
                while (validatingReader.Read())
                    if (System.Xml.XmlNodeType.Element == validatingReader.NodeType)
                    {
                        break;
                    }

            // Only the local name is compared, so a prefixed "w:wordDocument" or an upper-case
            // "SVG" still matches.
            return validatingReader.LocalName.ToLower().Equals( rootName.ToLower() );
        }
    }
}
