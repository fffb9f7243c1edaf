using System;
using System.IO;
using Conversion;
using Core.Events.Automation;

namespace FormatterServiceExample
{
	/// <summary>
	/// Does a COM client's part for the automation service (COM+ is not on these machines): creates
	/// FormatterService and, through IFormatterService, converts each input file given on the
	/// command line into the output named beside it, printing the duration and warnings of the run.
	///
	///     FormatterServiceExample input[.fo|.xml] [-s stylesheet.xsl] [-c settings.conf] output.(pdf|ps|xps|tif|alt) ...
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			IFormatterService service = new FormatterService();
			Console.WriteLine("Licence: " + service.GetLicenseKey());
			int failed = 0;
			string input = null, stylesheet = null, config = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "-s" && i + 1 < args.Length)
					stylesheet = args[++i];
				else if (args[i] == "-c" && i + 1 < args.Length)
					config = args[++i];
				else if (input == null)
					input = args[i];
				else
				{
					if (!Convert(service, input, stylesheet, config, args[i]))
						failed++;
					input = stylesheet = null;
				}
			}
			if (input != null || args.Length == 0)
			{
				Console.Error.WriteLine("usage: FormatterServiceExample input [-s stylesheet.xsl] [-c settings.conf] output.(pdf|ps|xps|tif|alt) ...");
				return 2;
			}
			return failed == 0 ? 0 : 1;
		}

		/// <summary>
		/// The output's extension names the format; any other is handed on as a format number the
		/// service does not know, and it refuses it.
		/// </summary>
		private static DestinationFormat FormatOf(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".pdf": return DestinationFormat.Pdf2;
				case ".xps": return DestinationFormat.Rtf;
				case ".ps": return DestinationFormat.Html2;
				case ".tif": case ".tiff": return DestinationFormat.Tiff2;
				case ".alt": return DestinationFormat.Alt;
				default: return (DestinationFormat)(-1);
			}
		}

		private static bool Convert(IFormatterService service, string input, string stylesheet, string config, string output)
		{
			Console.WriteLine(input + (stylesheet != null ? " with " + stylesheet : "") + " -> " + output);
			try
			{
				DocumentSettings settings = service.CreateOptions(config != null ? config : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("conf", "default.conf")));
				ConversionResult result;
				using (DocumentWriter writer = service.CreateWriter(output, FormatOf(output), settings))
				{
					// An XML input goes through its stylesheet; an FO input is appended as it is
					Transformer source = service.CreateTransformer(input, stylesheet != null ? OutputMethod.Xml : OutputMethod.Fo);
					if (stylesheet != null)
						source.ApplyTransform(service.CreateTransformer(stylesheet, OutputMethod.Xslt));
					using (source)
						result = service.Append(source, writer);
					if (result.Succeeded)
						result.Add(writer.Save());
				}
				Console.WriteLine(result.ToString("  " + Path.GetFileName(output), true));
				return result.Succeeded;
			}
			catch (Exception e)
			{
				Console.WriteLine("  " + e.GetType().Name + ": " + e.Message);
				return false;
			}
		}
	}
}
