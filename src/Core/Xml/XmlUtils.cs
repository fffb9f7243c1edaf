using System;
using System.IO;
using Core.Xml;

namespace Core.Xml
{
  /// <summary>
  /// Line and position inside an XML source.
  /// </summary>
	internal struct XmlLocation
	{
    //
    // All line numbers are one-based
    //
    public Int32 LineNumber;
    /// <summary>
    /// -1 in either field marks an unknown location (see Empty).
    /// </summary>
    public Int32 LinePosition;

		public XmlLocation( Int32 lineNumber, Int32 linePosition )
		{
			LineNumber = lineNumber;
			LinePosition = linePosition;
    }
    
		/// <summary>
		/// Creates a XmlLocation structure from given XmlTextReader.
		/// When Create( null ) is passed, the empty position is returned.
		/// </summary>
		/// <param name="reader">XmlTextReader to obtain current position</param>
		/// <returns>XmlLocation containing current position at reader</returns>
		public static XmlLocation Create( System.Xml.XmlTextReader reader )
		{
			if( reader != null )
				return new XmlLocation( reader.LineNumber, reader.LinePosition );
			else
				return Empty;
		}


		/// <summary>
		/// Creates a XmlLocation from the XML reader (XmlTextReader or XmlValidatingReader).
		/// For an XmlValidatingReader the position of its inner reader is used.
		/// For any other reader, or when reader is null, the empty position is returned.
		/// </summary>
		/// <param name="reader">XML reader to obtain current position</param>
		/// <returns>XmlLocation containing current position at reader</returns>
		public static XmlLocation Create( System.Xml.XmlReader reader )
		{
			// ResolvingXmlReader derives from XmlTextReader, so it is matched here. Nested
			// validating readers are unwrapped by the recursive call. Any other reader type gives
			// Empty.
			System.Xml.XmlTextReader textReader = reader as System.Xml.XmlTextReader;
			if( textReader != null )
				return new XmlLocation( textReader.LineNumber, textReader.LinePosition );

			System.Xml.XmlValidatingReader validatingReader = reader as System.Xml.XmlValidatingReader;
			if( validatingReader != null )
				return Create( validatingReader.Reader );
			
			return Empty;
		}
		
		
		/// <summary>
		/// XmlLocation at an unknown position.
		/// The line number and line position are not defined.
		/// Both fields of the empty XmlLocation are -1.
		/// </summary>
    public static XmlLocation Empty
    {
      get
      {
        return EmptyLocation;
      }
		}

		
		/// <summary>
		/// Returns true if location is an unknown position.
		/// The unknown position has line or position number set to -1.
		/// </summary>
		/// <param name="location">XmlLocation structure to check for unknown position</param>
		/// <returns>true when unknown position, false otherwise</returns>
    public static bool IsUnknown( XmlLocation location )
    {
			// Either field at -1 counts as unknown. A default XmlLocation has 0 and 0 and counts
			// as known.
			return location.LineNumber == -1 || location.LinePosition == -1;
		}


    private static readonly XmlLocation EmptyLocation = 
      new XmlLocation( -1, -1 );
	}


	/// <summary>
	/// Base class of the elements of a loaded XML tree.
	/// </summary>
	abstract internal class XmlElement
	{
    /// <summary>
    /// Line and position values of this XML element.
    /// </summary>
    protected XmlLocation LocationInfo;

    //
    // LocationInfo is always physically a line & column of the start
    // tag <..>, no matter whether it is element or attribute.
    // So for the start tag 
    // <table border="1" width="60%"> the position is on "table"
    // for the element as well as for its attribute border.
    //


    /// <summary>
    /// Type of this element (attribute, node, comment, etc)
    /// </summary>
    protected int NodeKind;
    /// <summary>
    /// Name of Xml element, this field defines the full name of 
    /// this element including prefix and local name.
    /// </summary>
    protected string ElementName;
		/// <summary>
		/// Marks an undefined value.
		/// </summary>
		public const int Unset = -1;


    /// <summary>
    /// abstract method, defined in subclass. Reads what is left inside this element.
    /// </summary>
    /// <param name="reader">XmlReader to read content from</param>
    abstract protected void ReadContent( System.Xml.XmlReader reader );


		/// <summary>
		/// abstract method, initializes the members of a derived element
		/// before its content is read.
		/// </summary>
		abstract protected void Init();


    /// <summary>
    /// initializes this node of tree. Usually constructor of base class is
    /// called first, and then constructor of derived class.
    /// </summary>
    public XmlElement()
		{
		}


    public XmlElement( System.Xml.XmlReader reader, XmlLoader loader )
		{
      // The location is taken before ReadContent moves the reader, so it points at the start tag.
      LocationInfo = XmlLocation.Create( reader );

			// Without a loader the name stays null.
			if( loader != null )
				ElementName = reader.Name;

			// As in XmlLoader, Init and ReadContent run before the derived constructor body. They
			// cannot rely on fields that body sets.
			Init();
			ReadContent( reader );
		}


    virtual public
      string       Name
    {
      get
      { return ElementName; }

      set
      {
        ElementName = value;
      } 
    }

    public
      XmlLocation Location
    {
      get
      {
        return LocationInfo;
      }

      set
      {
        LocationInfo = value;
      }
    }


    public       int       Type
    {
      get
      { return NodeKind; }
    }
	}
}
