using System;

namespace App.Markers
{
	internal abstract class MarkupAnnotation : Annotation
	{
		private PdfDate creationDate = null;

		/// <summary>The text that will appear in the title bar.</summary>
		public string Title
		{
			get
			{
				PdfString name = Dictionary["T"] as PdfString;
				if (name == null) return null;

				return name.Value;
			}
			set
			{
				Dictionary["T"] = PdfFactory.CreateString(value);
			}
		}

		/// <summary>The associated popup annotation.</summary>
		public PopupAnnotation Popup
		{
			get
			{
				PdfDictionary p1 = (Dictionary["Popup"] as PdfDictionary);
				if (p1 == null) return null;

				return App.Markers.Resources.Get(p1, typeof(PopupAnnotation)) as PopupAnnotation;
			}
			set
			{
				// The popup is stored as a reference rather than an inline dictionary, so value
				// must not be null.
				Dictionary["Popup"] = value.Reference;
			}
		}

		/// <summary>The constant opacity of the annotation.</summary>
		public double Opacity
		{
			get
			{
				PdfNumber number = Dictionary["CA"] as PdfNumber;
				// An absent CA reads as fully opaque, 1.0.
				if (number == null) return 1.0;
				return number.DoubleValue;
			}
			set
			{
				Dictionary["CA"] = PdfFactory.CreateReal(value);
			}
		}

		/// <summary>The text for the popup window.</summary>
		public string RichContents
		{
			get
			{
				// RC may be a string or a stream. The stream is read in chunks of 65536 characters.
				PdfItem p3 = Dictionary["RC"];
				if (p3 == null) return null;

				if (p3 is PdfString) return (p3 as PdfString).Value;
				else
				{
					System.IO.Stream stream	= (p3 as PdfStream).OpenStream();
					System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.GetEncoding(28591), true);
					int readLen				= 65536;
					char[] charBuffer		= new char[readLen];
					string tmpStr			= null;
					int bytesRead;

					while ((bytesRead = reader.Read(charBuffer, 0, readLen)) != 0)
					{
						string tmpTmp = new string(charBuffer, 0, bytesRead);

						tmpStr += tmpTmp;
					}
					return tmpStr;
				}
			}
			set
			{
				Dictionary["RC"] = PdfFactory.CreateString(value);
			}
		}

		/// <summary>The date and time when the annotation was created.</summary>
		public PdfDate CreationDate
		{
			get
			{
				// The parsed date is cached. A missing key still produces a PdfDate built from
				// null, and that is cached too.
				if (creationDate != null) return creationDate;

				PdfString name = Dictionary["CreationDate"] as PdfString;
				creationDate = new PdfDate(name);
				return creationDate;
			}
			set
			{
				Dictionary["CreationDate"] = PdfValues.Create(value.String);
				// Clearing the cache makes the next read parse the newly stored string.
				creationDate = null;
			}
		}

		/// <summary>The subject of a note annotation.</summary>
		public string Subject
		{
			get
			{
				PdfString name = Dictionary["Subj"] as PdfString;
				if (name == null) return null;

				return name.Value;
			}
			set
			{
				Dictionary["Subj"] = PdfFactory.CreateString(value);
			}
		}


		public MarkupAnnotation(PdfDictionary dictionary) : base(dictionary) { }
	}
}
