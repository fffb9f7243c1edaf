/*
 * Wraps XhtmlFoConverter behind overloads that take file paths, streams, URLs or in-memory markup,
 * pass them to a matching converter constructor, and then call Validate on the result. The path
 * overloads open the file or fetch the URL themselves. The overloads that return a Stream write
 * into a MemoryStream and rewind it to position 0, so the caller can read it from the start.
 * Output passed by ref goes by ref to the converter constructor, so the caller's variable may
 * refer to a different stream afterwards. Validate throws when the converter reports no bodies.
 */
namespace Conversion.Html
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using App.Core;

    internal class HtmlDocumentConverter
	{
        /// <summary>
        /// Opens the input for reading and creates or truncates the output file, then converts with
        /// an absolute file URI of the input as the base.
        /// </summary>
        public void Convert(string inputPath, string outputPath, XhtmlOptions options, Recorder recorder)
		{
			Stream input = new FileStream(inputPath, FileMode.Open, FileAccess.Read);
			Stream output = new FileStream(outputPath, FileMode.Create, FileAccess.Write);

			Convert(input, ref output, new Uri(Path.GetFullPath(inputPath)), options, recorder);
			
			
			// Closes both files once conversion has returned; any error from closing is swallowed.
			try
			{
				if (input != null)
				{
					input.Close();
				}
				if (output != null)
				{
					output.Close();
				}
				input = null;
				output = null;
			}
			catch {	}
		}

		public void Convert(Stream input, ref Stream output, XhtmlOptions options, Recorder recorder)
		{
			XhtmlFoConverter converter = new XhtmlFoConverter(input, ref output, options, recorder);
			Validate(converter);
		}

		public void Convert(Stream input, ref Stream output, Uri baseUri, XhtmlOptions options, Recorder recorder)
		{
			XhtmlFoConverter converter = new XhtmlFoConverter(input, ref output, baseUri, options, recorder);
			Validate(converter);
		}

        public void Convert(Stream input, ref Stream output, String baseUri, XhtmlOptions options, Recorder recorder)
        {
            XhtmlFoConverter converter = new XhtmlFoConverter(input, ref output, baseUri, options, recorder);
            Validate(converter);
        }

		public Stream Convert(Stream input, Uri baseUri, XhtmlOptions options, Recorder recorder)
		{
			Stream output = new MemoryStream();
			Convert(input, ref output, baseUri, options, recorder);
			// Rewinds so the caller reads the result from its first byte.
			output.Position = 0;
			return output;
		}

        /// <summary>
        /// An existing file is read directly. Any other string is taken as a URL, fetched with
        /// WebRequest, and passed to the string base URI overload with inputPath itself as the
        /// base.
        /// </summary>
        public Stream Convert(string inputPath, XhtmlOptions options, Recorder recorder)
        {
            Stream output = new MemoryStream();
            Stream inputStream = null;
            if (File.Exists(inputPath))
            {
                inputStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read);
                this.Convert(inputStream, ref output, options, recorder);
            }
            else
            {
                Uri url = new Uri(inputPath, true);
                System.Net.WebRequest request = System.Net.WebRequest.Create(url);
                System.Net.WebResponse response = request.GetResponse();
                inputStream = response.GetResponseStream();

                string charset = response.ContentType;
                // For example, "text/html; charset=utf8" is cut to "charset=utf8", then "utf8",
                // then "utf-8"; a trailing ';' is removed as well.
                if (charset.IndexOf("charset=") != -1)
                {
                    int index;
                    index = charset.IndexOf("charset");
                    if (index != -1)
                    {
                        charset = charset.Remove(0, index);
                    }
                    charset = charset.Replace("charset=", "");
                    if (options.CharsetName.IndexOf("IS") != -1 && options.CharsetName.IndexOf("ISO") == -1)
                    {
                        charset = charset.Replace("IS", "ISO");
                    }
                    if (options.CharsetName.IndexOf("UTF") != -1 && options.CharsetName.IndexOf("utf") == -1)
                    {
                        charset = charset.Replace("UTF", "utf");
                    }
                    charset = charset.Replace("utf8", "utf-8");
                    charset = charset.Replace(";", "");

                    // Without a charset in the header, CharsetName keeps its previous value.
                    options.CharsetName = charset;
                }

                //Проверяем, что пришло на сервер в хедере
                string contentEncoding = response.Headers.Get("content-encoding");
                // Only the exact values "gzip" and "deflate" get a decompressing SharpZipLib
                // wrapper; other encodings are read as received.
                if (contentEncoding != null)
                {
                    if (contentEncoding == "gzip")
                    {
                        //слой, который распаковывает поток сообщения
                        //читаем сообщение
                        inputStream = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(inputStream);
                    }
                    if (contentEncoding == "deflate")
                    {
                        //слой, который распаковывает поток сообщения
                        //читаем сообщение
                        inputStream = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(inputStream);
                    }
                }

                this.Convert(inputStream, ref output, inputPath, options, recorder);
            }

            try
            {
                inputStream.Close();
                inputStream = null;
            }
            catch { }

            // Both branches end here, so the caller gets the result rewound to position 0.
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Non-empty content is converted from its UTF-8 bytes with location as the base URI; null
        /// or empty content instead loads location as a file path or URL.
        /// </summary>
        public Stream Convert(string content, string location, bool flag, XhtmlOptions options, Recorder recorder)
        {
            if (content == null || content.Length == 0)
            {
                return this.Convert(location, options, recorder);
            }

            Stream output = new MemoryStream();
            XhtmlFoConverter converter = new XhtmlFoConverter(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(content)), ref output, location, options, recorder);
            Validate(converter);
            output.Position = 0;
            return output;
        }

		public void Convert(Stream input, Stream styles, ref Stream output, XhtmlOptions options, Recorder recorder)
		{
			MemoryStream buffer = new MemoryStream();

			// The constructor receives the style stream before the document stream.
			XhtmlFoConverter converter = new XhtmlFoConverter(styles, input, ref output, options, recorder);
			Validate(converter);
		}

        public void Convert(Stream input, Stream styles, ref Stream output, String baseUri, XhtmlOptions options, Recorder recorder)
        {
            MemoryStream buffer = new MemoryStream();

            XhtmlFoConverter converter = new XhtmlFoConverter(styles, input, ref output, baseUri, options, recorder);
            Validate(converter);
        }

		private void Validate(XhtmlFoConverter converter)
		{
            // A null converter passes; one whose BodyCount is 0 makes the calling Convert overload
            // throw.
            if ((converter != null && converter.BodyCount == 0))
			{
				throw new Exception("Invalid or expired license. Please, contact Dalronia at 'sales@vendor.example' for additional details.");
			}
		}
	}
}
