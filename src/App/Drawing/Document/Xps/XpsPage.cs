/*
 * Writes one page of an XPS package as a FixedPage part in a zip stream, after content has been
 * drawn into the page's layered drawing contexts. Save emits, in order: the page header with its
 * size converted from points to 96-per-inch units, the page resource dictionary, each layer's
 * markup behind a z-level comment, invisible named-position paths, invisible link paths, the
 * closing tag and the page relationships. RenderOverlays records where an element is placed and
 * replays group children into the layers their keys select. In evaluation mode a logo and a linked
 * caption are painted into one layer before any markup is written.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using App.Core;
using Reader.Drawing;
using Reader.Drawing.Colors;
using App.Compression.Options;
using App.Drawing.Charting;

namespace App.Drawing.Document.Xps {

	/// <summary>
	/// XPS page that builds on LayeredPage's keyed layers, adding a per-page resource factory and
	/// the serialization of the whole page into one zip entry plus its relationships.
	/// </summary>
	internal class XpsPage:LayeredPage {

		#region Fields
		/// <summary>
		/// Ресурсы страницы
		/// </summary>
		internal ResourceFactory Resources;
		#endregion
		#region Constructors
		/// <summary>
		/// The resource factory is created from the renderer's shared store, so resources
		/// registered while drawing on this page can later be written both into the page dictionary
		/// and into its relationships.
		/// </summary>
		public XpsPage(XpsRenderer renderer, int index, BoundingBox bounds):base(renderer,index,bounds)
		{
			Resources = new ResourceFactory(renderer.ResourceStore);
			// Skin is set to the layer looked up by a default PageOptions key, so the page has a
			// base drawing context before any other key is used.
			Skin = this[new PageOptions()];
		}
		#endregion
		#region Methods
		/// <summary>
		/// Сохранить страницу в пакет
		/// </summary>
		internal void Save(ZipOutputStream stream, ArrayList namedPositions)
		{
			// The document path prefixes every part name, so page 0 is stored as
			// path/Pages/1.fpage and its relationships as path/Pages/_rels/1.fpage.rels.
			string path = ((XpsRenderer)document).DocumentPath;
			ZipEntry ze;
			// сохранить страницу
			ze = new ZipEntry(path+"/Pages/"+(index+1)+".fpage");
			ze.Method = Level.Deflate;
			stream.PutNextEntry(ze);
			// The producer mark is drawn before any markup is written, so its paths and text are
			// already in the layer when the layers are serialized below.
			if (App.Core.LicenseState.IsEvaluation())
				DrawProducerMark();
			// пишем хэдэр страницы
			StringBuilder sb = new StringBuilder();
			sb.Append("<FixedPage Width=\"");
			// Points are converted to XPS units by 96/72, so a 612-point-wide media box becomes a
			// Width of 816.
			NumberFormatter.Write(MediaBox.Width*96.0/72.0, sb, document.Precision);
			sb.Append("\" Height=\"");
			NumberFormatter.Write(MediaBox.Height*96.0/72.0, sb, document.Precision);
			sb.Append("\" xmlns=\"http://schemas.microsoft.com/xps/2005/06\" xmlns:x=\"http://schemas.microsoft.com/xps/2005/06/resourcedictionary-key\" xml:lang=\"und\">\r");
			// Markup is encoded to UTF-8 and written straight into the open zip entry; the byte
			// count is taken from the same string, so length and buffer agree.
			stream.Write(Encoding.UTF8.GetBytes(sb.ToString()), 0, Encoding.UTF8.GetByteCount(sb.ToString()));
			// пишем ресурсы
			if (Resources.resourcesByType.Count > 0)
			{
				// The resource block is written only when at least one resource type was
				// registered, giving FixedPage.Resources with one ResourceDictionary that the
				// factory fills.
				StringWriter sw = new StringWriter();
				XmlTextWriter xw = new XmlTextWriter(sw);
				xw.Formatting = Formatting.Indented;
				xw.Indentation = 3;
				xw.IndentChar = ' ';
				xw.WriteStartElement("FixedPage.Resources");
				xw.WriteStartElement("ResourceDictionary");
				Resources.WriteResourceMarkup(xw);
				xw.WriteEndElement();
				xw.WriteEndElement();
				xw.Flush();
				sw.GetStringBuilder().Append("\r");
				stream.Write(Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()), 0,
				            Encoding.UTF8.GetByteCount(sw.GetStringBuilder().ToString()));
			}
			// пишем слои
			foreach (Form2 T in layers.Values) {
				// отметка о z-layer страницы
				sb = new StringBuilder();
				// Each layer is preceded by an XML comment listing its z-order levels separated by
				// "; ".
				sb.Append("<!-- z-level : ");
				for (int i = 0; i<T.ZOrder.Count; i++) {
					NumberFormatter.Write(T.ZOrder.GetLevel(i), sb, document.Precision);
					sb.Append("; ");
				}
				// The prefix alone is longer than two characters, so this check always holds;
				// dropping the last two characters removes the final "; " separator when at least
				// one level was written.
				if (sb.Length > 2)
					sb.Remove(sb.Length-2,2);
				sb.Append(" -->\r");
				stream.Write(Encoding.UTF8.GetBytes(sb.ToString()), 0, Encoding.UTF8.GetByteCount(sb.ToString()));
				// The layer writes its own markup into the same entry and gets the document path
				// for any part names it refers to.
				T.Save(stream, path);
			}
			// обрабатываем именованные позиции, а потом пути со ссылками
			AffineTransform toPage = new AffineTransform(4.0/3, 0, 0, -4.0/3, -MediaBox.Left*96.0/72.0, MediaBox.Top*96.0/72.0);
			if (namedPositions != null) {
				StringWriter sw = new StringWriter();
				XmlTextWriter xw = new XmlTextWriter(sw);
				xw.Formatting = Formatting.Indented;
				xw.Indentation = 3;
				xw.IndentChar = ' ';
				// Each named position becomes an unfilled Path whose Name comes from the renderer,
				// giving link targets on the page; the list must hold only PagePosition objects or
				// the cast in the loop throws.
				foreach (PagePosition position in namedPositions)
				{
					xw.WriteStartElement("Path");
					xw.WriteAttributeString("Data", NumberFormatter.FormatPath(toPage.Transform(position.Position), document.Precision));
					xw.WriteAttributeString("Name", ((XpsRenderer)document).GetName(position.Name));
					xw.WriteEndElement();
				}
				xw.Flush();
				sw.GetStringBuilder().Append("\r");
				stream.Write(Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()), 0,
				            Encoding.UTF8.GetByteCount(sw.GetStringBuilder().ToString()));
			}
			// здесь прорисовка annotation и url
			{
				// Page objects are resolved by the renderer first and then sorted with their own
				// ordering, so the link paths are written in that order.
				ArrayList ann = CollectPageObjects();
				for (int i = 0; i < ann.Count; i++)
					((XpsRenderer)document).Resolve((PageObject)ann[i]);
				ann.Sort();
				StringWriter sw = new StringWriter();
				XmlTextWriter xw = new XmlTextWriter(sw);
				xw.Formatting = Formatting.Indented;
				xw.Indentation = 3;
				xw.IndentChar = ' ';
				foreach (PageObject obj in ann) {
					xw.WriteStartElement("Path");
					// A fully transparent fill keeps the link area invisible while still giving
					// the path a hit area for navigation.
					xw.WriteAttributeString("Fill", "#00000000");
					xw.WriteAttributeString("Data", NumberFormatter.FormatPath(toPage.Transform(obj.Position), document.Precision));
					// An ID property gives a link inside the document through the renderer's name
					// mapping; only when ID is absent is a URI property used, and an object with
					// neither gets a plain invisible path.
					if (obj.Properties["ID"] != null)
						xw.WriteAttributeString("FixedPage.NavigateUri", "../FixedDocument.fdoc#"+((XpsRenderer)document).GetName(obj.Properties["ID"] as String));
					else {
						String href = obj.Properties["URI"] as String;
						if (href!=null)
							xw.WriteAttributeString("FixedPage.NavigateUri", href);
					}

					xw.WriteEndElement();
				}
				xw.Flush();
				sw.GetStringBuilder().Append("\r");
				stream.Write(Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()), 0,
				            Encoding.UTF8.GetByteCount(sw.GetStringBuilder().ToString()));
				// The closing tag is written after the named positions and link paths, so those
				// paths are the last children of the page.
				stream.Write(Encoding.UTF8.GetBytes("\r</FixedPage>"), 0, Encoding.UTF8.GetByteCount("\r</FixedPage>"));
				// The page entry is closed before the relationships are written, so the
				// relationships output follows the finished page in the zip stream.
				stream.CloseEntry();
				// записываем связи, в том числе ссылки на документ
				Resources.WriteRelationships(path+"/Pages/_rels/"+(index+1)+".fpage.rels", stream);
			}
			return;
		}
		#endregion
		#region Overrides
		protected override DrawingContext CreateStreamWriter(PageOptions options)
		{
			// Every layer this page creates is a Form2 bound to this page and its options; the
			// casts to Form2 in Save, RenderOverlays and DrawProducerMark rely on that.
			return new Form2(this, options);
		}

		public override void RenderOverlays(DocumentObject element, BoundingBox bounds, PageOptions options)
		{
			// The element's bounds are mapped onto the requested bounds, on top of the current
			// transform, and the cloned state stack is stored with the key so the placement keeps
			// the drawing state of this moment.
			AffineTransform m = activeStyle.State.Transform.Clone();
			m.Multiply(AffineTransform.BetweenRects(element.Bounds, bounds));
			DrawnPath drawn = new DrawnPath(this, m, activeStyle.Key, stateStack.Clone() as Stack);
			// The same DrawnPath is added both to the element's positions and to the page's
			// states, tying each placement to the page it was drawn on.
			element.Positions.Add(drawn);
			states.Add(drawn);

			if (element is GroupElement)
				foreach (Form2 O in ((GroupElement)element).Children) {
					Form2 target = (Form2)(this[DocumentObject.ResolveKey(O, options)]);
					O.ApplyResources();
					target.Begin();
					target.DrawGroup(O, bounds);
					target.End();
				}
		}
		#endregion
		#region Support
		/// <summary>
		/// Отрисовка логотипа и ссылки на производителя
		/// </summary>
		private void DrawProducerMark()
		{
			PageOptions topKey = new PageOptions();
			// The candidate key is replaced whenever it does not compare as 1 against a layer key,
			// so the loop ends on the key that ranks highest by CompareTo, or on a default key
			// when the page has no layers.
			foreach (PageOptions o in layers.Keys)
				if (topKey.CompareTo(o)!=1)
					topKey = o;
			DrawingContext O = this[topKey];
			// устанавливаем ресурсы для слоя, в котором будет проводиться отрисовка
			((Form2)O).ApplyResources();
			double logoHeight = 14.0;
			double logoWidth = logoHeight*2.5;
			double x = Bounds.Left;
			double y = Bounds.Bottom;
			// The logo outlines are drawn in their own coordinates and scaled to 35 by 14 points:
			// sx = 35/250 = 0.14 and sy = 14/100 = 0.14.
			double sx = logoWidth/250.0;
			double sy = logoHeight/100.0;
			// The offsets move the outline origin (209, 321) onto the bottom-left corner of
			// Bounds, so the logo sits in that corner.
			double tx = x-sx*209.0;
			double ty = y-sy*321.0;
			O.SaveState();
			O.Concat(new AffineTransform(sx, 0.0, 0.0, sy, tx, ty));
			// Fill and stroke both use the dark red that the caption below also uses as
			// FromArgb(102, 0, 0), since 102/255 is about 0.4.
			O.SetFillColor(new RgbColor(0.39999, 0.0, 0.0));
			O.SetStrokeColor(new RgbColor(0.39999, 0.0, 0.0));
			O.MoveTo(268.91992, 417.52783).LineTo(331.41602, 324.50391).LineTo(249.33594, 324.79199).LineTo(280.51221, 344.52002).LineTo(292.17578, 325.43994).LineTo(329.75977, 325.36816).LineTo(304.41602, 362.52002).LineTo(280.65625, 347.32813).LineTo(268.91992, 370.15186).LineTo(246.38379, 324.50391).LineTo(213.04785, 324.50391).LineTo(268.91992, 417.52783).Paint(PageOptions2.Selectable);

			O.MoveTo(303.91211, 356.3999).LineTo(304.2002, 356.3999).LineTo(305.56787, 354.31201).LineTo(307.65625, 351.07178).LineTo(311.75977, 344.80811).LineTo(315.0, 339.76807).LineTo(316.72803, 337.17578).LineTo(318.88818, 333.93604).LineTo(312.12012, 329.90381).LineTo(309.09619, 335.23193).LineTo(303.91211, 334.94385).LineTo(303.91211, 339.83984).LineTo(306.79199, 340.05615).LineTo(303.91211, 345.74414).LineTo(303.91211, 345.67188).LineTo(303.91211, 356.3999).MoveTo(290.08789, 333.57617).LineTo(293.11182, 338.54395).LineTo(293.97607, 339.98389).LineTo(294.76807, 341.35205).LineTo(295.91992, 343.2959).LineTo(297.14404, 345.24023).LineTo(298.51221, 347.61621).LineTo(299.73584, 349.63184).LineTo(300.6001, 351.14404).LineTo(301.53613, 352.65625).LineTo(302.61621, 354.38379).LineTo(303.83984, 356.3999).LineTo(303.91211, 356.3999).LineTo(303.91211, 345.67188).LineTo(303.26416, 344.52002).LineTo(302.68799, 343.22412).LineTo(301.96777, 341.71191).LineTo(300.95996, 339.6958).LineTo(303.91211, 339.83984).LineTo(303.91211, 334.94385).LineTo(298.7998, 334.58398).LineTo(298.2959, 333.57617).LineTo(297.79199, 332.42383).LineTo(297.14404, 331.12793).LineTo(296.56787, 329.90381).LineTo(290.08789, 333.57617).Paint(PageOptions2.Selectable);

			O.MoveTo(330.26416, 355.24805).LineTo(330.19189, 349.34375).LineTo(330.12012, 347.04004).LineTo(330.12012, 344.52002).LineTo(330.12012, 342.43213).LineTo(330.12012, 336.88818).CurveTo(331.27197, 336.88818, 332.64014, 336.88818, 334.36816, 336.95996).CurveTo(336.09619, 337.03223, 337.17578, 337.03223, 337.75195, 337.03223).LineTo(337.75195, 330.6958).LineTo(335.08789, 330.76807).LineTo(330.62402, 330.91211).LineTo(325.43994, 330.98389).LineTo(322.34375, 330.98389).LineTo(322.34375, 333.50391).LineTo(322.41602, 336.31201).LineTo(322.41602, 342.64795).LineTo(322.34375, 355.24805).LineTo(330.26416, 355.24805).Paint(PageOptions2.Selectable);

			O.MoveTo(338.90381, 355.104).LineTo(341.49609, 354.95996).LineTo(344.73584, 354.88818).LineTo(348.19189, 354.88818).LineTo(351.35986, 354.88818).LineTo(352.72803, 354.88818).LineTo(353.95215, 354.88818).LineTo(356.32813, 354.88818).LineTo(357.55176, 354.88818).LineTo(358.63184, 354.95996).LineTo(361.58398, 355.104).LineTo(361.58398, 349.2002).LineTo(358.12793, 349.27197).LineTo(354.09619, 349.34375).LineTo(354.09619, 346.68018).LineTo(354.09619, 344.23193).LineTo(354.16797, 340.12793).LineTo(354.16797, 336.6001).LineTo(354.16797, 331.05615).LineTo(346.39209, 331.05615).LineTo(346.39209, 340.05615).LineTo(346.39209, 343.43994).LineTo(346.46387, 349.34375).LineTo(338.90381, 349.2002).LineTo(338.90381, 355.104).Paint(PageOptions2.Selectable);

			O.MoveTo(364.60791, 351.21582).CurveTo(365.61621, 352.22412, 367.05615, 353.1601, 369.07178, 354.09619).CurveTo(371.01611, 354.95996, 373.46387, 355.53613, 376.27197, 355.82422).LineTo(377.27979, 350.13574).CurveTo(376.41602, 350.13574, 375.76807, 350.13574, 375.33594, 350.06396).CurveTo(374.90381, 350.06396, 374.3999, 349.99219, 373.96777, 349.91992).CurveTo(373.46387, 349.84814, 373.03223, 349.77588, 372.81592, 349.7041).CurveTo(372.52783, 349.63184, 372.16797, 349.48779, 371.80811, 349.34375).CurveTo(371.16016, 349.05615, 370.87207, 348.55176, 370.87207, 347.97607).CurveTo(370.87207, 347.68799, 371.01611, 347.3999, 371.37598, 347.18408).CurveTo(371.73584, 346.896, 372.31201, 346.53613, 373.24805, 346.104).LineTo(373.96777, 345.74414).LineTo(374.54395, 345.38379).LineTo(375.04785, 345.09619).CurveTo(377.56787, 343.7998, 378.86426, 342.07178, 378.86426, 340.12793).LineTo(378.79199, 339.55176).LineTo(378.79199, 339.04785).CurveTo(378.57617, 337.96777, 378.14404, 336.95996, 377.42383, 336.02393).CurveTo(376.63184, 335.08789, 375.6958, 334.22412, 374.3999, 333.43213).CurveTo(373.104, 332.64014, 371.66406, 331.99219, 370.00781, 331.48779).CurveTo(369.21582, 331.27197, 368.35205, 331.05615, 367.48779, 330.83984).CurveTo(366.55176, 330.6958, 365.61621, 330.55176, 364.60791, 330.4082).LineTo(363.67188, 336.24023).CurveTo(365.47217, 336.24023, 367.12793, 336.45605, 368.49609, 336.81592).CurveTo(369.86426, 337.24805, 370.58398, 337.896, 370.58398, 338.61621).CurveTo(370.58398, 338.97607, 370.43994, 339.26416, 370.08008, 339.55176).CurveTo(369.72021, 339.83984, 369.35986, 340.05615, 369.07178, 340.2002).CurveTo(369.0, 340.34375, 368.64014, 340.48779, 368.13574, 340.77588).LineTo(366.26416, 341.92822).CurveTo(363.81592, 343.43994, 362.66406, 345.09619, 362.66406, 346.96777).CurveTo(362.66406, 347.75977, 362.87988, 348.55176, 363.24023, 349.34375).CurveTo(363.6001, 350.06396, 364.03223, 350.64014, 364.60791, 351.21582).Paint(PageOptions2.Selectable);

			O.MoveTo(395.42383, 350.42383).CurveTo(0.0, 0.0, 395.42383, 350.42383, 395.35205, 350.42383).LineTo(395.35205, 355.68018).CurveTo(395.42383, 355.68018, 395.42383, 355.68018, 395.42383, 355.68018).CurveTo(397.87207, 355.68018, 399.81592, 355.46387, 401.18408, 355.03223).CurveTo(402.62402, 354.6001, 403.84814, 354.02393, 404.85596, 353.3042).CurveTo(405.43213, 352.94385, 405.86426, 352.58398, 406.2959, 352.15186).CurveTo(406.65625, 351.72021, 407.01611, 351.28809, 407.37598, 350.71191).CurveTo(408.02393, 349.77588, 408.52783, 348.62402, 408.88818, 347.32813).CurveTo(409.24805, 345.95996, 409.39209, 344.5918, 409.39209, 343.22412).CurveTo(409.39209, 342.43213, 409.31982, 341.64014, 409.17578, 340.99219).CurveTo(409.03223, 340.27197, 408.74414, 339.47998, 408.38379, 338.61621).CurveTo(407.73584, 337.104, 406.87207, 335.73584, 405.64795, 334.58398).CurveTo(404.49609, 333.35986, 403.05615, 332.42383, 401.32813, 331.7041).CurveTo(400.39209, 331.34375, 399.45605, 331.05615, 398.52002, 330.83984).CurveTo(397.58398, 330.62402, 396.57617, 330.47998, 395.42383, 330.47998).CurveTo(0.0, 0.0, 395.42383, 330.47998, 395.35205, 330.47998).LineTo(395.35205, 335.73584).LineTo(395.42383, 335.73584).CurveTo(396.86426, 335.80811, 397.94385, 336.31201, 398.73584, 337.03223).CurveTo(399.6001, 337.82422, 400.17578, 338.68799, 400.53613, 339.76807).CurveTo(400.68018, 340.34375, 400.82422, 340.91992, 400.896, 341.49609).CurveTo(400.96777, 342.0, 401.04004, 342.57617, 401.04004, 343.22412).CurveTo(401.04004, 345.52783, 400.53613, 347.32813, 399.6001, 348.62402).CurveTo(398.66406, 349.84814, 397.36816, 350.42383, 395.78418, 350.42383).LineTo(395.42383, 350.42383).LineTo(395.35205, 350.42383).CurveTo(394.84814, 350.42383, 394.41602, 350.35205, 393.98389, 350.20801).CurveTo(393.55176, 350.06396, 393.04785, 349.77588, 392.61621, 349.41602).CurveTo(391.75195, 348.76807, 391.03223, 347.97607, 390.6001, 346.896).CurveTo(390.31201, 346.46387, 390.09619, 345.88818, 389.95215, 345.24023).CurveTo(389.80811, 344.66406, 389.73584, 344.01611, 389.73584, 343.22412).CurveTo(389.73584, 340.84814, 390.24023, 338.97607, 391.24805, 337.68018).CurveTo(392.25586, 336.38379, 393.47998, 335.73584, 394.99219, 335.73584).LineTo(395.35205, 335.73584).LineTo(395.35205, 330.47998).CurveTo(393.26416, 330.47998, 391.39209, 330.83984, 389.66406, 331.41602).CurveTo(387.93604, 331.99219, 386.42383, 332.85596, 385.2002, 333.93604).CurveTo(383.90381, 335.01611, 382.96777, 336.24023, 382.31982, 337.60791).CurveTo(382.03223, 338.25586, 381.81592, 338.97607, 381.6001, 339.76807).CurveTo(381.45605, 340.48779, 381.38379, 341.20801, 381.38379, 342.0).LineTo(381.45605, 343.22412).CurveTo(381.74414, 345.88818, 382.53613, 348.12012, 383.97607, 349.99219).CurveTo(385.34375, 351.93604, 387.07178, 353.3042, 389.16016, 354.24023).CurveTo(391.24805, 355.24805, 393.33594, 355.68018, 395.35205, 355.68018).LineTo(395.35205, 350.42383).Paint(PageOptions2.Selectable);

			O.MoveTo(414.28809, 355.24805).LineTo(420.91211, 355.39209).LineTo(429.12012, 355.68018).LineTo(429.26416, 350.13574).LineTo(421.7041, 349.91992).LineTo(421.7041, 344.5918).LineTo(425.16016, 344.87988).LineTo(428.54395, 345.02393).LineTo(428.68799, 339.6958).CurveTo(427.82422, 339.6958, 426.6001, 339.6958, 425.01611, 339.6958).CurveTo(423.43213, 339.6958, 422.35205, 339.6958, 421.7041, 339.6958).LineTo(421.77588, 331.05615).LineTo(414.28809, 331.05615).LineTo(414.28809, 335.01611).LineTo(414.35986, 337.75195).LineTo(414.35986, 340.77588).LineTo(414.35986, 344.37598).LineTo(414.28809, 355.24805).Paint(PageOptions2.Selectable);

			O.MoveTo(430.99219, 355.104).LineTo(433.51221, 354.95996).LineTo(436.75195, 354.88818).LineTo(440.27979, 354.88818).LineTo(443.37598, 354.88818).LineTo(444.74414, 354.88818).LineTo(445.96777, 354.88818).LineTo(448.34375, 354.88818).LineTo(449.56787, 354.88818).LineTo(450.72021, 354.95996).LineTo(453.6001, 355.104).LineTo(453.6001, 349.2002).LineTo(450.14404, 349.27197).LineTo(446.11182, 349.34375).LineTo(446.11182, 346.68018).LineTo(446.18408, 344.23193).LineTo(446.18408, 340.12793).LineTo(446.25586, 336.6001).LineTo(446.25586, 331.05615).LineTo(438.4082, 331.05615).LineTo(438.4082, 340.05615).LineTo(438.47998, 343.43994).LineTo(438.47998, 349.34375).LineTo(430.99219, 349.2002).LineTo(430.99219, 355.104).Paint(PageOptions2.Selectable);

			// Restoring the state undoes the logo transform and colors before the link and caption
			// are added.
			O.RestoreState();
			BoundingBox logoBox = new BoundingBox(213.04785, 417.52783, 453.6001, 324.50391);
			// The link area is the logo's outline bounds passed through the same transform as the
			// drawing, so the link covers the painted logo on the layer's level.
			HyperlinkTarget logoLink = new HyperlinkTarget(RootState, new AffineTransform(sx, 0.0, 0.0, sy, tx, ty).Transform(new BoundsTransform(logoBox)), O.Level);
			logoLink.Properties["URI"] = "http://www.vendor.example/";
			RootState.Pages.Add(logoLink);

			double w=Bounds.Width;
			double fontSize=9.0;
			// уже с учётом верхней и нижней границ
			double bh=fontSize+4;
			double bw=122;
			// The caption box is 122 points wide and anchored to the right edge, 3 points above
			// the bottom, so it starts at Bounds.Right minus 122.
			tx=Bounds.Left+w-bw;
			ty=Bounds.Bottom+3;
			double fw=69.0;
			double fh=66.0;
			// The second part of the caption starts 69 points from the right edge (tx + 122 - 69),
			// and its underline runs 66 points from there, 1.5 points below the baseline.
			double l=tx+bw-fw;
			double r=l+fh;
			double t=ty-1.5;
			double linkLeft=Bounds.Right-fw;
			double b=Bounds.Bottom;
			O.SaveState();
			IFontDescriptor descriptor = new ArialFontInfo();
			// draw text begin
			bool found=false;
			// The face is looked up from the document's resources through the fixed Arial
			// descriptor defined below.
			IFontFace face = document.Resources.ResolveElement(descriptor,97,false,ref found);
			O.SetFont(face, fontSize);
			O.MoveTo(tx, ty);
			O.SetFillColor((RgbColor)System.Drawing.Color.Black);
			O.ShowText("Produced by ");
			O.SetFillColor((RgbColor)System.Drawing.Color.FromArgb(102,0,0));
			O.SetStrokeColor((RgbColor)System.Drawing.Color.FromArgb(102,0,0));
			O.MoveTo(l, ty);
			O.ShowText("Dalronia Xml2PDF");
			O.SetLineWidth(fontSize/20);
			// The underline width is the font size divided by 20, 0.45 points for 9-point text,
			// and it is painted only with the Printable option.
			O.MoveTo(l,t).LineTo(r,t).Paint(PageOptions2.Printable);
			// draw text end
			BoundingBox linkBox = new BoundingBox(linkLeft, b, linkLeft+fh, b+bh);
			HyperlinkTarget link = new HyperlinkTarget(RootState, new BoundsTransform(linkBox), O.Level);
			link.Properties["URI"] = "http://www.vendor.example/";
			RootState.Pages.Add(link);
			O.RestoreState();
		}
		#endregion
		/// <summary>
		/// Fixed font descriptor used only for the caption: Arial, normal style, weight 400, size
		/// 100, not bold, italic, fixed-pitch, serif or symbolic, and with no variants.
		/// </summary>
		class ArialFontInfo:IFontDescriptor {
			public App.Drawing.Charting.FontFamily[] Families { get{
				return new App.Drawing.Charting.FontFamily[]{ App.Drawing.Charting.FontFamily.Create("Arial") };
			}}
			public float Size {get{ return 100; }}
			public App.Drawing.Charting.FontStyle Style { get {
				return App.Drawing.Charting.FontStyle.Normal;
			}}
			public bool IsBoldDescriptor { get {
				return false;
			}}
			public ushort Weight { get {
				return 400;
			}}
			public bool IsItalic { get {
				return false;
			}}
			public bool IsFixedPitch { get {
				return false;
			}}
			public bool IsSerif { get {
				return false;
			}}
			public bool IsSymbolic { get {
				return false;
			}}
			public IList Variants { get{ return null; } }
		}
	}
}
