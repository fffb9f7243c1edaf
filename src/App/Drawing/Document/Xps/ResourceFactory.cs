/*
 * Hands out the resources a content part uses, creating each one on first request. Fonts and
 * images live in the shared ResourceTable, so one part serves every page that uses them.
 * Gradients, patterns and form brushes live in this factory's resourcesByType and come out as
 * inline markup through WriteResourceMarkup. usedResources records each font and image lookup,
 * plus the resources of each new pattern, and WriteRelationships turns that record into the part's
 * relationship list. Inline names count up from 1 until they are free. Font names come from a
 * random 16-byte key, which is also the key FontResource XORs into the font bytes.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Text;
using System.Collections;
using App.Compression.Options;
using App.Core;
using App.Drawing.Charting;
using App.Model;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document.Xps
{
	#region ResourceFactory
	internal class ResourceFactory
	{
		private ResourceTable resourceTable;
		/// <summary>
		/// Set of exporters this part refers to (every value is true). Only those with an
		/// Extension2 get relationships.
		/// </summary>
		internal Hashtable usedResources = new Hashtable ();
		/// <summary>
		/// Inline resources by ResourceKind, then by key (a color object or a Form2).
		/// </summary>
		internal Hashtable resourcesByType = new Hashtable ();
		/// <summary>
		/// Source of font keys; uniqueness is enforced by NewKey, not by the generator.
		/// </summary>
		Random rand = new Random ();

		public ResourceFactory(ResourceTable resourceTable)
		{
			this.resourceTable = resourceTable;
		}

		/// <summary>
		/// Draws random keys until the derived URI matches no existing FontResource's FileName in
		/// the shared table. The URI is returned through uri.
		/// </summary>
		byte[] NewKey(out string uri)
		{
			byte[] key = new byte[16];
			Hashtable table = this.resourceTable.GetResourcesOfType(ResourceKind.Font);
			while( true )
			{
				rand.NextBytes(key);
				uri = GetUri(key);

				bool skip = false;
				if ( table!=null) 
					foreach(FontResource resource in table.Values)
						if ( resource.FileName == uri )
						{
							skip = true;
							break;
						}
				if ( skip == false )
					break;
            }
			return key;
		}

		/// <summary>
		/// Writes the 16 key bytes as uppercase hex in groups of 4, 2, 2, 2 and 6 bytes, with the
		/// first three groups byte-reversed. For example, key bytes 00 to 0F give rootPath +
		/// "Resources/Fonts/03020100-0504-0706-0809-0A0B0C0D0E0F.odttf".
		/// </summary>
		string GetUri(byte[] key)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(resourceTable.rootPath);
			builder.Append("Resources/Fonts/");
			for(int i=3; i>=0; i--) builder.Append(key[i].ToString("X2"));
			builder.Append('-');
			for(int i=5; i>=4; i--) builder.Append(key[i].ToString("X2"));
			builder.Append('-');
			for(int i=7; i>=6; i--) builder.Append(key[i].ToString("X2"));
			builder.Append('-');
			for(int i=8; i<10; i++) builder.Append(key[i].ToString("X2"));
			builder.Append('-');
			for(int i=10; i<16; i++) builder.Append(key[i].ToString("X2"));
			builder.Append(".odttf");
			return builder.ToString();
		}

		/// <summary>
		/// Fonts are shared across the document by FontDefinition.Path. The cast throws if the font
		/// is not a FontDefinition.
		/// </summary>
		public virtual FontResource this[IFontFace font]
		{
			get
			{
				FontResource resource = resourceTable[ResourceKind.Font, ((FontDefinition)font).Path] as FontResource;
				if( resource == null )
				{
					string uri;
					byte[] key = NewKey(out uri);
					resource = new FontResource(font, uri, key);
					resourceTable.Add(((FontDefinition)font).Path, resource);
				}
				this.usedResources[resource] = true;
				return resource;
			}
		}

		/// <summary>
		/// Images are shared by image plus drawn size. A new image is named Resources/Images/N plus
		/// its extension, using the smallest N from 1 whose full path is unused. Because the check
		/// includes the extension, 1.png and 1.jpg can both exist.
		/// </summary>
		public virtual ImageResource this[System.Drawing.Image image, double width, double height]
		{
			get
			{
				ImageKey key;
				key.Image = image;
				key.Width = width;
				key.Height = height;

				ImageResource resource = resourceTable[ResourceKind.Image, key] as ImageResource;
				if( resource == null )
				{
					// Created with an empty path first, because the extension used in the name is
					// read from the resource itself.
					resource = new ImageResource(image, "", width, height);
					int i = 0;
					string path;
					Hashtable table = resourceTable.GetResourcesOfType(ResourceKind.Image);
					bool skip;
					while( true )
					{
						i++;
						path = String.Concat(resourceTable.rootPath, "Resources/Images/", i, resource.Extension);
						skip = false;
						if ( table!=null) 
							foreach(ImageResource r in table.Values)
								if ( r.FileName == path )
								{
									skip = true;
									break;
								}
						if ( skip == false )
							break;
					}
					resource.FileName = path;

					resourceTable.Add(key, resource);
				}
				this.usedResources[resource] = true;
				return resource;
			}
		}

		/// <summary>
		/// Returns a color attribute value: a ContextColor string for gray or CMYK when the table
		/// has a context for it, a StaticResource reference for gradients and patterns, and
		/// #AARRGGBB otherwise. For example, opaque red gives #FFFF0000.
		/// </summary>
		public string this[IColor color, AffineTransform application, int fractionDigits, AffineTransform restoreState]
		{
			get
			{
				switch( color.Profile.Name )
				{
					// Handle the DeviceGray color system.
					case "DeviceGray":
						// Without a gray context, control leaves the switch and reaches the hex
						// default.
						if( resourceTable.grayContext != null )
						{
							resourceTable.grayUsed = true;
							System.Text.StringBuilder builder = new System.Text.StringBuilder();
							builder.Append("ContextColor ");
							builder.Append(resourceTable.grayContext);
							builder.Append(" ");
							// Alpha comes first and then the comma-separated components, each with
							// 4 fraction digits.
							NumberFormatter.Write(color.Alpha, builder, 4);
							builder.Append(",");
							NumberFormatter.Write(color.Components, builder, 4, ",");
							return builder.ToString();
						}
						break;

					// Handle the DeviceCMYK color system.
					case "DeviceCMYK":
						if( resourceTable.cmykContext != null )
						{
							resourceTable.cmykUsed = true;
							System.Text.StringBuilder builder = new System.Text.StringBuilder();
							builder.Append("ContextColor ");
							builder.Append(resourceTable.cmykContext);
							builder.Append(" ");
							NumberFormatter.Write(color.Alpha, builder, 4);
							builder.Append(",");
							NumberFormatter.Write(color.Components, builder, 4, ",");
							return builder.ToString();
						}
						break;

					// Handle the GradientCS color system.
					case "GradientCS":
					{
						// Gradients are cached per color object in this factory only, not in the
						// shared table.
						GradientBrushResource resource = this[ResourceKind.Color, color] as GradientBrushResource;
						if( resource == null )
						{
							// Stop colors are formatted before the brush is built, so the gray and
							// CMYK used flags and any nested brush resources already exist when
							// the markup is written.
							foreach(GradientBrush.GradientStop stop in (color.Profile as GradientBrush.GradientPaint).Stops() )
							{
								if( stop.In != null )
									// Register the colors, since the GradientCS requires SolidColorBrush
									this[stop.In, application, fractionDigits, restoreState].ToString();
								if( stop.Out != null )
									// Register the colors, since the GradientCS requires SolidColorBrush
									this[stop.Out, application, fractionDigits, restoreState].ToString();
							}
							resource = new GradientBrushResource(color as GradientBrush, application, fractionDigits, this, restoreState);
							int i = 0;
							string path;
							// The free-number search checks all Color names, but each prefix
							// counts on its own. With linearGradient_1 and linearGradient_2 taken,
							// a new radial gradient is still radialGradient_1.
							Hashtable table = resourcesByType[ResourceKind.Color] as Hashtable;
							bool skip;
							while( true )
							{
								i++;
								if ( (color.Profile as GradientBrush.GradientPaint).B is RadialBounds )
									path = $"radialGradient_{i}";
								else
									path = $"linearGradient_{i}";
								skip = false;
								if ( table!=null) 
									foreach(IDocumentExporter r in table.Values)
										if ( r.FileName == path )
										{
											skip = true;
											break;
										}
								if ( skip == false )
									break;
							}
							resource.FileName = path;
							Add(color, resource);
						}
						
						// Doubled braces are literal in the interpolated string, giving for
						// example {StaticResource linearGradient_1}.
						return $"{{StaticResource {resource.FileName}}}";
					}

					// Handle the PatternCS color system.
					case "PatternCS":
					{
						PatternBrushResource resource = this[ResourceKind.Color, color] as PatternBrushResource;
						if( resource == null )
						{
							// Everything the pattern's own form marked as used is marked used here
							// too, so this part's relationships cover the pattern's fonts and
							// images.
							foreach(IDocumentExporter r in ((color.Profile as PatternColorSpace.PatternKind).Document as GroupElement).Resources.usedResources.Keys)
								this.usedResources[r] = true;

							resource = new PatternBrushResource(color as PatternColorSpace, application, restoreState);
							int i = 0;
							string path;
							Hashtable table = resourcesByType[ResourceKind.Color] as Hashtable;
							bool skip;
							while( true )
							{
								i++;
								path = String.Format("pattern_{0}", i);
								skip = false;
								if ( table!=null) 
									foreach(IDocumentExporter r in table.Values)
										if ( r.FileName == path )
										{
											skip = true;
											break;
										}
								if ( skip == false )
									break;
							}
							resource.FileName = path;
							Add(color, resource);
						}
						return $"{{StaticResource {resource.FileName}}}";
					}
				}

                // Default Color Processing.
                return "#" + ((System.Drawing.Color) color.ToRgb()).ToArgb().ToString("X8");
            }
		}

		/// <summary>
		/// Form brushes are named form_N, using the first N free among Form resources. They are not
		/// added to usedResources.
		/// </summary>
		public VisualBrushResource this[Form2 form]
		{
			get
			{
				VisualBrushResource resource = this[ResourceKind.Form, form] as VisualBrushResource;
				if( resource == null )
				{
					int i = 0;
					Hashtable table = resourcesByType[ResourceKind.Form] as Hashtable;
					string path;
					bool skip;
                    while (true)
                    {
                        i++;
                        path = "form_" + i;
                        skip = false;
                        if (table != null)
                            foreach (IDocumentExporter r in table.Values)
                                if (r.FileName == path)
                                {
                                    skip = true;
                                    break;
                                }
                        if (skip == false)
                            break;
                    }
                    resource = new VisualBrushResource(form);
                    resource.FileName = path;
					Add(form, resource);
				}
				return resource;
			}
		}

        /// <summary>
        /// Same layout as ResourceTable.Add; an existing key is replaced.
        /// </summary>
        public void Add(object key, IDocumentExporter resource)
		{
			Hashtable table = resourcesByType[resource.Type] as Hashtable;
			if( table == null )
			{
				resourcesByType[resource.Type] = table = new Hashtable();
			}
			table[key] = resource;
		}

		public IDocumentExporter this[ResourceKind type, Object key]
		{
			get
			{
				Hashtable table = resourcesByType[type] as Hashtable;
				if( table != null )
					return table[key] as IDocumentExporter;
				return null;
			}
		}

		/// <summary>
		/// Writes a relationships entry at xmlUri for each used resource that has an Extension2.
		/// Every entry gets the fixed required-resource type, with ids R0, R1 and so on in
		/// Hashtable order.
		/// </summary>
		public void WriteRelationships(string xmlUri, ZipOutputStream outStream)
		{
			ZipEntry entry = new ZipEntry(xmlUri);
			entry.Method = Level.Store;
			outStream.PutNextEntry (entry);

			XmlTextWriter xmlOut = new XmlTextWriter(outStream, System.Text.Encoding.UTF8);
			xmlOut.Formatting = System.Xml.Formatting.Indented;
			xmlOut.Indentation = 0;
			xmlOut.WriteStartDocument();
			xmlOut.WriteStartElement("Relationships");
			xmlOut.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");
			int id = 0;
			foreach( IDocumentExporter resource in usedResources.Keys )
				if ( resource.Extension2!=null )
				{
					xmlOut.WriteStartElement("Relationship");
					xmlOut.WriteAttributeString("Target", resource.FileName);
					xmlOut.WriteAttributeString("Id","R"+id);
					xmlOut.WriteAttributeString("Type","http://schemas.microsoft.com/xps/2005/06/required-resource");
					xmlOut.WriteEndElement();
					id ++;
				}
			xmlOut.WriteEndElement();
			xmlOut.WriteEndDocument();
			xmlOut.Flush();
			
			outStream.CloseEntry();
		}

		/// <summary>
		/// Return values are ignored, so a gradient whose profile is not a GradientPaint simply
		/// adds nothing.
		/// </summary>
		public void WriteResourceMarkup(XmlTextWriter output)
		{
			foreach( Hashtable table in resourcesByType.Values )
				foreach( IDocumentExporter resource in table.Values )
					resource.WriteXml(output);
		}
	}
	#endregion
}
