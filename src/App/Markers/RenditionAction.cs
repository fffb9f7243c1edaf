/*
 * Builds and edits a rendition action dictionary whose S entry is Rendition, covering its media
 * rendition R, screen annotation AN, operation OP and JavaScript JS. Every public Create overload
 * goes through the private Create. That method makes the dictionary, gets the typed wrapper from
 * Resources and optionally attaches it. Each overload then sets its given fields through the
 * properties. Overloads without the flag always attach.
 */
using System;
using App.Markers;

namespace App.Markers
{
	internal class RenditionAction : PdfAction
	{
		public const string Type = "Rendition";

		public RenditionAction(PdfObject pdfObject) : base(pdfObject)
		{
		}


		/// <summary>
		/// The wrapper is obtained from p1 before p1 is attached, when the flag is set.
		/// </summary>
		private static RenditionAction Create(bool bAutoAttach)
		{
			PdfDictionary p1 = PdfFactory.CreateDictionary();
			p1["S"] = PdfFactory.CreateName(Type);
			RenditionAction p2 = App.Markers.Resources.Get(p1, typeof(RenditionAction)) as RenditionAction;
			if (bAutoAttach) PdfFactory.Attach(p1);
			return p2;
		}
		public static RenditionAction Create(bool bAutoAttach, string JS)
		{
			RenditionAction p1 = RenditionAction.Create(bAutoAttach);
			p1.JavaScript = JS;
			return p1;
		}
		public static RenditionAction Create(bool bAutoAttach, RenditionOperation OP, MediaResource R, ScreenAnnotation AN)
		{
			RenditionAction p1 = RenditionAction.Create(bAutoAttach);
			p1.Operation = OP;
			p1.MediaClip = R;
			p1.Screen = AN;
			return p1;
		}
		public static RenditionAction Create(bool bAutoAttach, RenditionOperation OP, MediaResource R, ScreenAnnotation AN, string JS)
		{
			RenditionAction p1 = RenditionAction.Create(bAutoAttach);
			p1.Operation = OP;
			p1.MediaClip = R;
			p1.Screen = AN;
			p1.JavaScript = JS;
			return p1;
		}
		public static RenditionAction Create(string JS)
		{
			RenditionAction p1 = RenditionAction.Create(true);
			p1.JavaScript = JS;
			return p1;
		}
		public static RenditionAction Create(RenditionOperation OP, MediaResource R, ScreenAnnotation AN)
		{
			RenditionAction p1 = RenditionAction.Create(true);
			p1.Operation = OP;
			p1.MediaClip = R;
			p1.Screen = AN;
			return p1;
		}
		public static RenditionAction Create(RenditionOperation OP, MediaResource R, ScreenAnnotation AN, string JS)
		{
			RenditionAction p1 = RenditionAction.Create(true);
			p1.Operation = OP;
			p1.MediaClip = R;
			p1.Screen = AN;
			p1.JavaScript = JS;
			return p1;
		}



		/// <summary>
		/// The corresponding media rendition.
		/// </summary>
		public MediaResource MediaClip
		{
			get
			{
				PdfDictionary p1 = (Dictionary["R"] as PdfDictionary);
				if (p1 == null) return null;

				return App.Markers.Resources.Get(p1, typeof(MediaResource)) as MediaResource;
			}
			set
			{
				// The rendition's own dictionary is stored under R; a null value fails because its
				// Dictionary is read.
				Dictionary["R"] = value.Dictionary;
			}
		}

		/// <summary>
		/// The screen annotation for which this media rendition is an activation action.
		/// </summary>
		public ScreenAnnotation Screen
		{
			get
			{
				PdfDictionary p1 = (Dictionary["AN"] as PdfDictionary);
				if (p1 == null) return null;

				return App.Markers.Resources.Get(p1, typeof(ScreenAnnotation)) as ScreenAnnotation;
			}
			set
			{
				Dictionary["AN"] = value.Dictionary;
			}
		}

		/// <summary>
		/// The player operation
		/// </summary>
		public RenditionOperation Operation
		{
			get
			{
				PdfInteger p1 = (Dictionary["OP"] as PdfInteger);
				// An absent or non-integer OP reads as Play.
				if (p1 == null) return RenditionOperation.Play;
				// The stored integer is cast straight to the enum, so a number with no matching
				// member still comes back as that numeric value.
				return (RenditionOperation)(int)p1.Value;
			}
			set
			{
				Dictionary["OP"] = PdfFactory.CreateInteger((int)value);
			}
		}

		/// <summary>
		/// JavaScript text.
		/// </summary>
		public string JavaScript
		{
			get
			{
				PdfItem p1 = Dictionary["JS"];
				if (p1 == null) return null;

				if (p1 is PdfString) return (p1 as PdfString).Value;
				else
				{
					// A JS entry stored as a stream is read in chunks of up to 65536 bytes. Each
					// chunk's bytes are copied into the char buffer, and the first bytesRead of
					// them become characters of the result.
					System.IO.Stream stream	= (p1 as PdfStream).OpenStream();
					int readLen				= 65536;
					byte[] buf				= new byte[readLen];
					char[] charBuffer		= new char[readLen];
					string tmpStr			= null;
					int bytesRead;

					while ((bytesRead = stream.Read(buf, 0, readLen)) != 0)
					{
						buf.CopyTo(charBuffer, 0);
						string tmpTmp = new string(charBuffer, 0, bytesRead);

						tmpStr += tmpTmp;
					}
					// An empty stream leaves tmpStr null, so null is returned.
					return tmpStr;
				}
			}
			set
			{
				// The setter always writes a string, even when the value was read from a stream.
				Dictionary["JS"] = PdfFactory.CreateString(value);
			}
		}
	}
}
