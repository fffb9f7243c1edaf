/*
 * Holds the drawing of a tiling pattern as ShadingEntry layers, which CreateStyle makes for each
 * PageOptions and which all write through one PostScriptWriter. GetStream joins the layers into
 * the bytes that PostScriptWriter.AddPattern places in the pattern's PaintProc. When another
 * PatternResource is placed into this one, AddPosition reads that pattern's Index, built once by
 * BuildIndex, and draws each named layer into the matching layer here.
 */
using System;
using System.Collections;
using System.IO;
using Reader.Drawing;
using Drawing.Document.Pdf;
using App.Drawing.Charting;
using Reader.Drawing.Colors;
using App.Core;
using App.Model;

namespace App.Drawing.Document.PostScript
{
	/// <summary>
	/// форма pattern
	/// </summary>
	internal class PatternResource:DocumentObject
	{
		protected internal PostScriptWriter writer;
		protected System.Collections.SortedList resourceIndex;
		public PatternResource(PsRenderer docObject, App.Core.BoundingBox bounds, PostScriptWriter postScriptWriter):base(docObject, bounds)
		{
			writer = postScriptWriter;
			activeStyle=this[new PageOptions()];
		}

		/// <summary>
		/// возвращает поток с содержимым страниц
		/// </summary>
		public System.IO.Stream GetStream()
		{
			Stream result;
			// With several layers, each layer's content is copied in full into one new stream,
			// with a fixed two-byte marker written before it and another after it.
			if (layers.Count>1)
			{
				result=new MemoryStream();
				byte[] buffer=new byte[2048];
				int bytesRead;
				foreach (ShadingEntry entry in layers.Values)
				{
					Stream content=entry.GetContent();
					result.WriteByte(0x71);
					result.WriteByte(0x0A);
					bytesRead=content.Read(buffer,0,buffer.Length);
					while ( bytesRead!=0 )
					{   
						result.Write(buffer,0,bytesRead);
						bytesRead=content.Read(buffer,0,buffer.Length);  
					}
					result.WriteByte(0x51);
					result.WriteByte(0x0A);
				}

			}
			else if (layers.Count==1)
			{
				// A single layer's own stream is returned without copying, so the rewind below
				// also moves that layer's stream back to its start.
				result= ((ShadingEntry)layers.GetValueList()[0]).GetContent();
			}
			else
			{
				result=new MemoryStream();
			}
			result.Position=0;
			return result;
		}

		public void BuildIndex()
		{
			// The index is built only on the first call, so layers added after that call are
			// missing from it.
			if (resourceIndex==null)
			{
				resourceIndex = new System.Collections.SortedList();
				foreach (ShadingEntry entry in layers.Values)
				{
					// Options are SortedList keys, so they must be comparable, and of two entries
					// with equal options only the later name is kept.
					resourceIndex[entry.Options] = entry.GetName();
				}
			}
		}

		public System.Collections.SortedList Index
		{
			get {return resourceIndex;}
		}
		protected override DrawingContext CreateStyle(PageOptions options)
		{
			return new ShadingEntry(this, options, writer);
		}

		public override void AddPosition(DocumentObject source, App.Core.BoundingBox bounds, PageOptions options)
		{
			base.AddPosition(source, bounds, options);
			PatternResource pattern = source as PatternResource;
			if (pattern != null)
			{
				pattern.BuildIndex();
				string name;
				foreach (System.Collections.DictionaryEntry entry in pattern.Index)
				{
					name = entry.Value as string;
					ShadingEntry shading =
						(ShadingEntry)this[DocumentObject.ResolveKey(pattern[(PageOptions)entry.Key], options)];
					shading.Begin();
					shading.SaveState();
					shading.DrawResource(name);
					shading.RestoreState();
					shading.End();
				}
			}
		}

	}
}
