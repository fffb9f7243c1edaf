/*
 * Reads an XML source through a derived class's ReadBody and collects problems in a Recorder.
 * Every constructor stores the context and log and then calls Init; all but the first then call
 * ReadBody, so derived Init and ReadBody run before the derived constructor's own body. The reader
 * in use is kept in Reader so that ErrorContext.Create(this) can attach line and position to each
 * logged Error or Warning. During a file or stream read, a seekable source is also exposed through
 * Stream and cleared afterwards, and derived code leaves the result in Tree for GetTree.
 */
using System;
using System.Xml;
using System.IO;

using App.Core;

using Core.Xml;

namespace Core.Xml
{
	/// <summary>
	/// Base class for loaders that read an XML source into a tree
	/// and record errors and warnings in a log.
	/// </summary>
	abstract internal class XmlLoader
	{
		public string SourceName = "";
		protected Stream CurrentStream;
		protected object Context;

		protected System.Xml.XmlReader Reader;

		// Log that collects the errors and warnings
		protected Recorder ErrorLog;

		protected XmlElement Tree;    // top element result

		protected abstract void ReadBody( System.Xml.XmlReader reader );

		protected abstract void Init(); // initializes members before reading


		/// <summary>
		/// Reads nothing, and Reader stays null, so entries logged through this instance carry no
		/// location.
		/// </summary>
		public XmlLoader( object context, Recorder log )
		{
			Context = context;

			ErrorLog = log;

			Init();
		}


		public XmlLoader( System.Xml.XmlReader reader, object context, Recorder log )
		{
			Reader = reader;
			Context = context;

			ErrorLog = log;

			Init();

			// Any exception from ReadBody is logged instead of thrown, with XmlException getting
			// the parse-failure prefix, so callers must check Log and expect a possibly null tree.
			try
			{
				ReadBody( reader );
			}
			catch( System.Xml.XmlException xmlException )
			{
				Log.Entries.Add( new Error( ErrorMessages.ParsingFailedMessage+xmlException.Message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) ); 
			}
			catch( System.Exception exception )
			{
				Log.Entries.Add( new Error( exception.Message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) ); 
			}
		}


		public XmlLoader( System.Xml.XmlReader reader, object context, Recorder log, object argument )
		{
			Reader = reader;
			Context = context;

			ErrorLog = log;

			Init();

			try
			{
				// The argument reaches derived code only if it overrides the two-argument
				// ReadBody, because the default drops it.
				ReadBody( reader, argument );
			}
			catch( System.Xml.XmlException xmlException )
			{
				Log.Entries.Add( new Error( ErrorMessages.ParsingFailedMessage+xmlException.Message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) ); 
			}
			catch ( System.Exception exception )
			{
				Log.Entries.Add( new Error( exception.Message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) ); 
			}
		}


		public XmlLoader( string fileName, object context, Recorder log )
		{
			Context = context;
			ErrorLog = log;
			SourceName = fileName;

			// Opening happens before Init and outside the try, so a missing or locked file throws
			// straight to the caller.
			FileStream fileStream = new FileStream( fileName, FileMode.Open, FileAccess.Read );

			if( fileStream.CanSeek )
				CurrentStream = fileStream;

			Init();

			try 
			{
				// This wrapper passes ReadInnerXml to the inner text reader, unlike the plain
				// XmlValidatingReader used for streams.
				InnerXmlValidatingReader validatingReader = new InnerXmlValidatingReader( new XmlTextReader( fileStream ) );
				validatingReader.ValidationType = ValidationType.None; 
				validatingReader.XmlResolver = new SilentXmlResolver();
				Reader = validatingReader;

				ReadBody( validatingReader );

				CurrentStream = null;
			}
			catch( System.Xml.XmlException xmlException )
			{
				CurrentStream = null;
				Log.Entries.Add( new Error( ErrorMessages.ParsingFailedMessage+xmlException.Message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) ); 
			}
			catch( System.Exception exception )
			{
				// Only XML parse errors are logged; other exceptions are rethrown after clearing
				// CurrentStream, and the finally block still closes the file.
				CurrentStream = null;
				throw exception;
			}
			finally
			{
				fileStream.Close();
			}
		}


		public Stream Stream
		{
			get
			{
				return CurrentStream;
			}
		}

		
		public XmlLoader( System.IO.Stream input, object context, Recorder log )
		{
			Context = context;

			if( input.CanSeek )
				CurrentStream = input;

			ErrorLog = log;

			Init();

			try 
			{
				// Rewinding assumes seekable input: for a non-seekable stream, setting Position
				// throws and that exception is rethrown. The input is not closed here, so the
				// caller keeps ownership.
				input.Position = 0;

				XmlValidatingReader validatingReader = new XmlValidatingReader( new XmlTextReader( input ) );
				validatingReader.ValidationType = ValidationType.None; 
				validatingReader.XmlResolver = new SilentXmlResolver();
				Reader = validatingReader;

				ReadBody( validatingReader );

				CurrentStream = null;
			}
			catch( System.Xml.XmlException xmlException )
			{
				CurrentStream = null;
				Log.Entries.Add( new Error( ErrorMessages.ParsingFailedMessage+xmlException.Message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) ); 
			}
			catch( System.Exception exception )
			{
				CurrentStream = null;
				throw exception;
			}
		}
	
		
		public virtual void AddWarning( string message )
		{
			Log.Entries.Add( new Warning( message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) );
		}


		public virtual void AddWarning( string message, string value )
		{
			Log.Entries.Add( new Warning( message, ErrorMessages.ErrorSource, ErrorContext.Create(this,value) ) );
		}


		public virtual void AddError( string message )
		{
			Log.Entries.Add( new Error( message, ErrorMessages.ErrorSource, ErrorContext.Create(this) ) );
		}


		public virtual void AddError( string message, string value )
		{
			Log.Entries.Add( new Error( message, ErrorMessages.ErrorSource, ErrorContext.Create(this,value) ) );
		}


		public System.Xml.XmlReader XmlReader
		{
			get
			{
				return Reader;
			}
		}
	

		public Recorder Log
		{
			get
			{
				return ErrorLog;
			}
		}


		protected virtual void ReadBody( System.Xml.XmlReader reader, object argument )
		{
			ReadBody( reader );
		}


		/// <summary>
		/// Returns the top element of the loaded tree.
		/// Result element may be null if something fails, so
		/// always expect it.
		/// </summary>
		public virtual XmlElement GetTree()
		{
			return Tree;
		}
	}
}
