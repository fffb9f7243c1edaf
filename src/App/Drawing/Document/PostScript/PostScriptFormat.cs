/*
 * Provides the ".ps" source factory, whose Create builds a PsRenderer with a new RenderContext on
 * each call, and a page type that collects drawing in per-option layers and serializes them as one
 * PostScript page. Each layer is a ShadingEntry made by CreateStreamWriter and sharing the page's
 * PostScriptWriter. DrawLogo draws a fixed vector mark and a credit line along the page's bottom
 * edge and registers clickable areas in RootState.Pages. RenderOverlays places the indexed forms
 * of a pattern resource into their layers. WriteDocument appends the page header, setup resources,
 * each layer's content and the trailer to the end of a stream.
 */
using System;
using System.Collections;
using System.IO;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document.PostScript {
	internal class PostScriptFormat: App.Drawing.Document.Loaders.ISourceFactory {
		public App.Drawing.Document.DocumentModel Create(App.Core.Recorder recorder, App.Core.ConfigNode config) {
			return new PsRenderer(recorder, config, new RenderContext());
		}

		/// <summary>
		/// Accepts its arguments and ignores them, so this format has no settings to apply.
		/// </summary>
		public void Configure(App.Core.ConfigNode config, bool flag, string value) {
		}

		public string Name {
			get {
				return "PS - Post Script Format";
			}
		}

		/// <summary>
		/// A new array is returned on each read, so a caller changing it affects no other caller.
		/// </summary>
		public string[] Extensions {
			get {
				return new string[]{".ps"};
			}
		}
	}

	internal class PostScriptDocument: LayeredPage {
		protected PostScriptWriter Writer;

		public PostScriptDocument(PsRenderer renderer, int pageNumber, App.Core.BoundingBox bounds, PostScriptWriter writer):base(renderer, pageNumber, bounds) {
			Writer = writer;
			// Skin is the layer for default options; RenderOverlays saves and restores its state,
			// so it must be set before any overlay is rendered.
			Skin = this[new PageOptions()];
		}

		internal void DrawLogo() {
			PageOptions minimal = new PageOptions();
			// Starting from a fresh PageOptions, minimal is replaced by a key whenever
			// minimal.CompareTo(key) is not 1; with no layers it stays the fresh value.
			foreach(PageOptions key in layers.Keys) {
				if(minimal.CompareTo(key) != 1) {
					minimal = key;
				}
			}
			DrawingContext font = this[minimal];
			double fontSize = 14;
			// With fontSize 14, WFactor is 35, so hFactor = 35/250 = 0.14 and vFactor = 14/100 =
			// 0.14: both axes are scaled alike.
			double WFactor = fontSize * 2.5;
			{
				const double TRDefFontHeight = 250;
				double hFactor = WFactor/TRDefFontHeight;
				double vFactor = fontSize/100;
				// The offsets make the scaled point (209, 321) land exactly on the page's
				// left-bottom corner: x' = 0.14·209 + (Left − 0.14·209) = Left, and the same holds
				// for y with Bottom.
				double trLeft = bounds.Left-hFactor*209;
				double trBottom = bounds.Bottom- vFactor*321;
				// The state is restored after the last path, so the scale and colours set here do
				// not reach later drawing on this layer.
				font.SaveState();
				font.ConcatTransform(new AffineTransform(hFactor,0,0,vFactor,trLeft,trBottom));
				font.SetFillColor(new RgbColor(0.39999,0,0));
				font.SetStrokeColor(new RgbColor(0.39999,0,0));
				// Coordinates from here to RestoreState are in the untransformed space of the
				// matrix above. Each run of MoveTo, LineTo and CurveTo calls that ends in DrawPath
				// is emitted as one path with the Selectable option.
				font.MoveTo(268.91992,417.52783);
				font.LineTo(331.41602,324.50391);
				font.LineTo(249.33594,324.79199);
				font.LineTo(280.51221,344.52002);
				font.LineTo(292.17578,325.43994);
				font.LineTo(329.75977,325.36816);
				font.LineTo(304.41602,362.52002);
				font.LineTo(280.65625,347.32813);
				font.LineTo(268.91992,370.15186);
				font.LineTo(246.38379,324.50391);
				font.LineTo(213.04785,324.50391);
				font.LineTo(268.91992,417.52783);
				font.DrawPath(PageOptions2.Selectable);
				font.MoveTo(303.91211,356.3999);
				font.LineTo(304.2002,356.3999);
				font.LineTo(305.56787,354.31201);
				font.LineTo(307.65625,351.07178);
				font.LineTo(311.75977,344.80811);
				font.LineTo(315,339.76807);
				font.LineTo(316.72803,337.17578);
				font.LineTo(318.88818,333.93604);
				font.LineTo(312.12012,329.90381);
				font.LineTo(309.09619,335.23193);
				font.LineTo(303.91211,334.94385);
				font.LineTo(303.91211,339.83984);
				font.LineTo(306.79199,340.05615);
				font.LineTo(303.91211,345.74414);
				font.LineTo(303.91211,345.67188);
				font.LineTo(303.91211,356.3999);
				font.MoveTo(290.08789,333.57617);
				font.LineTo(293.11182,338.54395);
				font.LineTo(293.97607,339.98389);
				font.LineTo(294.76807,341.35205);
				font.LineTo(295.91992,343.2959);
				font.LineTo(297.14404,345.24023);
				font.LineTo(298.51221,347.61621);
				font.LineTo(299.73584,349.63184);
				font.LineTo(300.6001,351.14404);
				font.LineTo(301.53613,352.65625);
				font.LineTo(302.61621,354.38379);
				font.LineTo(303.83984,356.3999);
				font.LineTo(303.91211,356.3999);
				font.LineTo(303.91211,345.67188);
				font.LineTo(303.26416,344.52002);
				font.LineTo(302.68799,343.22412);
				font.LineTo(301.96777,341.71191);
				font.LineTo(300.95996,339.6958);
				font.LineTo(303.91211,339.83984);
				font.LineTo(303.91211,334.94385);
				font.LineTo(298.7998,334.58398);
				font.LineTo(298.2959,333.57617);
				font.LineTo(297.79199,332.42383);
				font.LineTo(297.14404,331.12793);
				font.LineTo(296.56787,329.90381);
				font.LineTo(290.08789,333.57617);
				font.DrawPath(PageOptions2.Selectable);
				font.MoveTo(330.26416,355.24805);
				font.LineTo(330.19189,349.34375);
				font.LineTo(330.12012,347.04004);
				font.LineTo(330.12012,344.52002);
				font.LineTo(330.12012,342.43213);
				font.LineTo(330.12012,336.88818);
				font.CurveTo(331.27197,336.88818,332.64014,336.88818,334.36816,336.95996);
				font.CurveTo(336.09619,337.03223,337.17578,337.03223,337.75195,337.03223);
				font.LineTo(337.75195,330.6958);
				font.LineTo(335.08789,330.76807);
				font.LineTo(330.62402,330.91211);
				font.LineTo(325.43994,330.98389);
				font.LineTo(322.34375,330.98389);
				font.LineTo(322.34375,333.50391);
				font.LineTo(322.41602,336.31201);
				font.LineTo(322.41602,342.64795);
				font.LineTo(322.34375,355.24805);
				font.LineTo(330.26416,355.24805);
				font.DrawPath(PageOptions2.Selectable);
				font.MoveTo(338.90381,355.104);
				font.LineTo(341.49609,354.95996);
				font.LineTo(344.73584,354.88818);
				font.LineTo(348.19189,354.88818);
				font.LineTo(351.35986,354.88818);
				font.LineTo(352.72803,354.88818);
				font.LineTo(353.95215,354.88818);
				font.LineTo(356.32813,354.88818);
				font.LineTo(357.55176,354.88818);
				font.LineTo(358.63184,354.95996);
				font.LineTo(361.58398,355.104);
				font.LineTo(361.58398,349.2002);
				font.LineTo(358.12793,349.27197);
				font.LineTo(354.09619,349.34375);
				font.LineTo(354.09619,346.68018);
				font.LineTo(354.09619,344.23193);
				font.LineTo(354.16797,340.12793);
				font.LineTo(354.16797,336.6001);
				font.LineTo(354.16797,331.05615);
				font.LineTo(346.39209,331.05615);
				font.LineTo(346.39209,340.05615);
				font.LineTo(346.39209,343.43994);
				font.LineTo(346.46387,349.34375);
				font.LineTo(338.90381,349.2002);
				font.LineTo(338.90381,355.104);
				font.DrawPath(PageOptions2.Selectable);
				font.MoveTo(364.60791,351.21582);
				font.CurveTo(365.61621,352.22412,367.05615,353.1601,369.07178,354.09619);
				font.CurveTo(371.01611,354.95996,373.46387,355.53613,376.27197,355.82422);
				font.LineTo(377.27979,350.13574);
				font.CurveTo(376.41602,350.13574,375.76807,350.13574,375.33594,350.06396);
				font.CurveTo(374.90381,350.06396,374.3999,349.99219,373.96777,349.91992);
				font.CurveTo(373.46387,349.84814,373.03223,349.77588,372.81592,349.7041);
				font.CurveTo(372.52783,349.63184,372.16797,349.48779,371.80811,349.34375);
				font.CurveTo(371.16016,349.05615,370.87207,348.55176,370.87207,347.97607);
				font.CurveTo(370.87207,347.68799,371.01611,347.3999,371.37598,347.18408);
				font.CurveTo(371.73584,346.896,372.31201,346.53613,373.24805,346.104);
				font.LineTo(373.96777,345.74414);
				font.LineTo(374.54395,345.38379);
				font.LineTo(375.04785,345.09619);
				font.CurveTo(377.56787,343.7998,378.86426,342.07178,378.86426,340.12793);
				font.LineTo(378.79199,339.55176);
				font.LineTo(378.79199,339.04785);
				font.CurveTo(378.57617,337.96777,378.14404,336.95996,377.42383,336.02393);
				font.CurveTo(376.63184,335.08789,375.6958,334.22412,374.3999,333.43213);
				font.CurveTo(373.104,332.64014,371.66406,331.99219,370.00781,331.48779);
				font.CurveTo(369.21582,331.27197,368.35205,331.05615,367.48779,330.83984);
				font.CurveTo(366.55176,330.6958,365.61621,330.55176,364.60791,330.4082);
				font.LineTo(363.67188,336.24023);
				font.CurveTo(365.47217,336.24023,367.12793,336.45605,368.49609,336.81592);
				font.CurveTo(369.86426,337.24805,370.58398,337.896,370.58398,338.61621);
				font.CurveTo(370.58398,338.97607,370.43994,339.26416,370.08008,339.55176);
				font.CurveTo(369.72021,339.83984,369.35986,340.05615,369.07178,340.2002);
				font.CurveTo(369,340.34375,368.64014,340.48779,368.13574,340.77588);
				font.LineTo(366.26416,341.92822);
				font.CurveTo(363.81592,343.43994,362.66406,345.09619,362.66406,346.96777);
				font.CurveTo(362.66406,347.75977,362.87988,348.55176,363.24023,349.34375);
				font.CurveTo(363.6001,350.06396,364.03223,350.64014,364.60791,351.21582);
				font.DrawPath(PageOptions2.Selectable);
				font.MoveTo(395.42383,350.42383);
				font.CurveTo(0,0,395.42383,350.42383,395.35205,350.42383);
				font.LineTo(395.35205,355.68018);
				font.CurveTo(395.42383,355.68018,395.42383,355.68018,395.42383,355.68018);
				font.CurveTo(397.87207,355.68018,399.81592,355.46387,401.18408,355.03223);
				font.CurveTo(402.62402,354.6001,403.84814,354.02393,404.85596,353.3042);
				font.CurveTo(405.43213,352.94385,405.86426,352.58398,406.2959,352.15186);
				font.CurveTo(406.65625,351.72021,407.01611,351.28809,407.37598,350.71191);
				font.CurveTo(408.02393,349.77588,408.52783,348.62402,408.88818,347.32813);
				font.CurveTo(409.24805,345.95996,409.39209,344.5918,409.39209,343.22412);
				font.CurveTo(409.39209,342.43213,409.31982,341.64014,409.17578,340.99219);
				font.CurveTo(409.03223,340.27197,408.74414,339.47998,408.38379,338.61621);
				font.CurveTo(407.73584,337.104,406.87207,335.73584,405.64795,334.58398);
				font.CurveTo(404.49609,333.35986,403.05615,332.42383,401.32813,331.7041);
				font.CurveTo(400.39209,331.34375,399.45605,331.05615,398.52002,330.83984);
				font.CurveTo(397.58398,330.62402,396.57617,330.47998,395.42383,330.47998);
				font.CurveTo(0,0,395.42383,330.47998,395.35205,330.47998);
				font.LineTo(395.35205,335.73584);
				font.LineTo(395.42383,335.73584);
				font.CurveTo(396.86426,335.80811,397.94385,336.31201,398.73584,337.03223);
				font.CurveTo(399.6001,337.82422,400.17578,338.68799,400.53613,339.76807);
				font.CurveTo(400.68018,340.34375,400.82422,340.91992,400.896,341.49609);
				font.CurveTo(400.96777,342,401.04004,342.57617,401.04004,343.22412);
				font.CurveTo(401.04004,345.52783,400.53613,347.32813,399.6001,348.62402);
				font.CurveTo(398.66406,349.84814,397.36816,350.42383,395.78418,350.42383);
				font.LineTo(395.42383,350.42383);
				font.LineTo(395.35205,350.42383);
				font.CurveTo(394.84814,350.42383,394.41602,350.35205,393.98389,350.20801);
				font.CurveTo(393.55176,350.06396,393.04785,349.77588,392.61621,349.41602);
				font.CurveTo(391.75195,348.76807,391.03223,347.97607,390.6001,346.896);
				font.CurveTo(390.31201,346.46387,390.09619,345.88818,389.95215,345.24023);
				font.CurveTo(389.80811,344.66406,389.73584,344.01611,389.73584,343.22412);
				font.CurveTo(389.73584,340.84814,390.24023,338.97607,391.24805,337.68018);
				font.CurveTo(392.25586,336.38379,393.47998,335.73584,394.99219,335.73584);
				font.LineTo(395.35205,335.73584);
				font.LineTo(395.35205,330.47998);
				font.CurveTo(393.26416,330.47998,391.39209,330.83984,389.66406,331.41602);
				font.CurveTo(387.93604,331.99219,386.42383,332.85596,385.2002,333.93604);
				font.CurveTo(383.90381,335.01611,382.96777,336.24023,382.31982,337.60791);
				font.CurveTo(382.03223,338.25586,381.81592,338.97607,381.6001,339.76807);
				font.CurveTo(381.45605,340.48779,381.38379,341.20801,381.38379,342);
				font.LineTo(381.45605,343.22412);
				font.CurveTo(381.74414,345.88818,382.53613,348.12012,383.97607,349.99219);
				font.CurveTo(385.34375,351.93604,387.07178,353.3042,389.16016,354.24023);
				font.CurveTo(391.24805,355.24805,393.33594,355.68018,395.35205,355.68018);
				font.LineTo(395.35205,350.42383);
				font.DrawPath(PageOptions2.Selectable);
				font.MoveTo(414.28809,355.24805);
				font.LineTo(420.91211,355.39209);
				font.LineTo(429.12012,355.68018);
				font.LineTo(429.26416,350.13574);
				font.LineTo(421.7041,349.91992);
				font.LineTo(421.7041,344.5918);
				font.LineTo(425.16016,344.87988);
				font.LineTo(428.54395,345.02393);
				font.LineTo(428.68799,339.6958);
				font.CurveTo(427.82422,339.6958,426.6001,339.6958,425.01611,339.6958);
				font.CurveTo(423.43213,339.6958,422.35205,339.6958,421.7041,339.6958);
				font.LineTo(421.77588,331.05615);
				font.LineTo(414.28809,331.05615);
				font.LineTo(414.28809,335.01611);
				font.LineTo(414.35986,337.75195);
				font.LineTo(414.35986,340.77588);
				font.LineTo(414.35986,344.37598);
				font.LineTo(414.28809,355.24805);
				font.DrawPath(PageOptions2.Selectable);
				font.MoveTo(430.99219,355.104);
				font.LineTo(433.51221,354.95996);
				font.LineTo(436.75195,354.88818);
				font.LineTo(440.27979,354.88818);
				font.LineTo(443.37598,354.88818);
				font.LineTo(444.74414,354.88818);
				font.LineTo(445.96777,354.88818);
				font.LineTo(448.34375,354.88818);
				font.LineTo(449.56787,354.88818);
				font.LineTo(450.72021,354.95996);
				font.LineTo(453.6001,355.104);
				font.LineTo(453.6001,349.2002);
				font.LineTo(450.14404,349.27197);
				font.LineTo(446.11182,349.34375);
				font.LineTo(446.11182,346.68018);
				font.LineTo(446.18408,344.23193);
				font.LineTo(446.18408,340.12793);
				font.LineTo(446.25586,336.6001);
				font.LineTo(446.25586,331.05615);
				font.LineTo(438.4082,331.05615);
				font.LineTo(438.4082,340.05615);
				font.LineTo(438.47998,343.43994);
				font.LineTo(438.47998,349.34375);
				font.LineTo(430.99219,349.2002);
				font.LineTo(430.99219,355.104);
				font.DrawPath(PageOptions2.Selectable);
				font.RestoreState();
				// These extremes equal the smallest and largest x and y used by the paths above.
				// Once the same matrix is applied, the link rectangle covers the drawn mark.
				App.Core.BoundingBox textBounds = new App.Core.BoundingBox(213.04785, 417.52783, 453.6001, 324.50391);
				HyperlinkTarget link;
				// The matrix is rebuilt here because RestoreState has already dropped it from the
				// context; the link is added at the layer's level.
				link = new HyperlinkTarget(RootState, new AffineTransform(hFactor,0,0,vFactor,trLeft,trBottom).Transform(new BoundsTransform(textBounds)), font.Level);
				link.Attributes["URI"] = "http://www.vendor.example/";
				RootState.Pages.Add(link);
			}
			// bounds.Width is used as an offset from Left, so proW works out to Right minus
			// 122.
			double rightMargin = bounds.Width;
			{
				double width =  9;
				// height = 9 + 1 + 3 = 13, the height of the second link area.
				double height = width+1+3;
				const double sig_W = 122;
				double proW = bounds.Left+rightMargin-sig_W;
				double proH = bounds.Bottom+3;
				{
					double usW = 69;
					double usH = 66;
					// With proW = Right − 122, sigLeft = Right − 122 + 122 − 69 = Right − 69, the
					// same x as usLeft. The credit name, its 66-wide underline and the 66-wide
					// link area therefore start together. sigTop sits 1.5 below the text baseline
					// proH.
					double sigLeft = proW+sig_W-usW;
					double sigRight = sigLeft + usH;
					double sigTop = proH - 1.5;
					double usLeft = bounds.Right-usW;
					double usBottom = bounds.Bottom;
					font.SaveState();
					{
						IFontDescriptor fnt = new HelveticaFont();
						bool resultEncodingWasChanged = false;
						// The Helvetica descriptor is resolved through the document's resources
						// with character code 97, and the result is set at size width, 9 units.
						font.SetFont(
							Document.
							Resources.
							ResolveElement(
								fnt, 
								97/* letter a*/, 
								false,
								ref resultEncodingWasChanged
								), 
							width);
						font.MoveTo(proW, proH);
						font.SetFillColor((RgbColor)System.Drawing.Color.Black);
						// Each string starts at its own MoveTo, so the credit name is placed at
						// sigLeft however far the first string advances.
						font.ShowText("Produced by ");
						font.SetFillColor((RgbColor)System.Drawing.Color.FromArgb(102,0,0));
						font.SetStrokeColor((RgbColor)System.Drawing.Color.FromArgb(102,0,0));
						font.MoveTo(sigLeft,proH);
						font.ShowText("Dalronia Xml2PDF");
						// Line width is 9/20 = 0.45; the underline is drawn with the Printable
						// option, unlike the Selectable paths of the mark.
						font.SetLineWidth(width/20);
						font.MoveTo(sigLeft, sigTop).LineTo(sigRight,sigTop).DrawPath(PageOptions2.Printable);
						// Unlike the first link, this rectangle is already in page coordinates and
						// does not pass through the mark's matrix: it runs from usLeft to usLeft +
						// 66 and from Bottom to Bottom + 13.
						App.Core.BoundingBox usBounds =  new App.Core.BoundingBox(usLeft, usBottom, usLeft+usH, usBottom+height);
						HyperlinkTarget link;
						link = new HyperlinkTarget(RootState, new BoundsTransform(usBounds), font.Level);
						link.Attributes["URI"] = "http://www.vendor.example/";
						RootState.Pages.Add(link);
						font.RestoreState();
					}
				}
			}
		}

		/// <summary>
		/// Appends one page section at the stream's end by reading the layer streams, so drawing
		/// added to the page after this call is not written.
		/// </summary>
		public void WriteDocument(System.IO.Stream stream, bool merge) {
			stream.Seek(0, System.IO.SeekOrigin.End);
			// For index 0 and bounds 595 by 842, the header reads "%%Page: 1 1" with a PageSize of
			// [595 842]. Replace turns a comma decimal separator, which some cultures produce,
			// into the point that PostScript requires.
			string cmd = "\n\n%%Page: "+(index+1).ToString()+" "+(index+1).ToString()+
				"\n%%BeginPageSetup\n<< /PageSize ["+
				bounds.Width.ToString().Replace(',','.')+" "+bounds.Height.ToString().Replace(',','.')+
				"] >> spd"+
				"\n/_defaultmatrix matrix currentmatrix def\n";
			// The writer inserts its shading and pattern resources into cmd by reference, so they
			// land inside the setup section before %%EndPageSetup.
			Writer.AppendGradientShadings(ref cmd);
			Writer.AppendPatternResources(ref cmd);
			// The cm matrix translates by −Left and −Bottom, moving the corner of the bounds to
			// the origin; Left 10 and Bottom 20 give "[1 0 0 1 -10 -20] cm".
			cmd = cmd+
				"%%EndPageSetup\n"+
				"[1 0 0 1 "+(-bounds.Left).ToString().Replace(',','.')+" "+(-bounds.Bottom).ToString().Replace(',','.') +"] cm\n";
			// Each char is cast to one byte, keeping only its low eight bits, so the header is
			// written one byte per character.
			byte[] bcmd = new byte[cmd.Length];
			for(int i = 0; i < cmd.Length; i++) {
				bcmd[i] = (byte) cmd[i];
			}
			stream.Write(bcmd, 0, bcmd.Length);
			// With merge set and more than one layer, each layer stream is read from its current
			// position in 2048-byte chunks into one buffer, which is then written in a single
			// call.
			if(layers.Count > 1 && merge != false) {
				System.IO.MemoryStream ms = new MemoryStream();
				byte[] b = new byte[2048];
				foreach(ShadingEntry desc in layers.Values) {
					System.IO.Stream fs = desc.GetStream();
					int count;
					while((count = fs.Read(b, 0, b.Length)) != 0) {
						ms.Write(b, 0, count);
					}
				}
				stream.Write(ms.ToArray(), 0, (int) ms.Length);
			} else {
				// Otherwise each layer stream must be a MemoryStream, since it is cast; ToArray
				// writes its whole contents regardless of the stream's position.
				foreach(ShadingEntry desc in layers.Values) {
					System.IO.MemoryStream ms = (System.IO.MemoryStream) desc.GetStream();
					stream.Write(ms.ToArray(), 0, (int) ms.Length);
				}
			}
			// The closing text follows all layer content, so the trailer ends the page section.
			cmd = "sp\n%%PageTrailer\n";
			bcmd = new byte[cmd.Length];
			for(int i = 0; i < cmd.Length; i++) {
				bcmd[i] = (byte) cmd[i];
			}
			stream.Write(bcmd, 0, bcmd.Length);
		}

		/// <summary>
		/// Each new layer gets its own ShadingEntry bound to this page, its options and the shared
		/// writer. A SaveState is issued on it before it is returned.
		/// </summary>
		protected override DrawingContext CreateStreamWriter(PageOptions options) {
			ShadingEntry fr = new ShadingEntry(this, options, Writer);
			return fr.SaveState();
		}

		/// <summary>
		/// The skin state is saved around the placement, so it does not change what is drawn
		/// after it; a form drawn into another layer takes the placement too.
		/// </summary>
		public override void RenderOverlays(DocumentObject element, App.Core.BoundingBox bounds, PageOptions options) {
			Skin.SaveState();
			base.RenderOverlays(element, bounds, options);
			DrawingContext skin = Skin;
			// The placement is copied after base.RenderOverlays has run, so it reflects any
			// transform that call left on the skin.
			AffineTransform placement = new AffineTransform(skin.CurrentTransform.Elements);
			PatternResource ico = element as PatternResource;
			if(ico != null) {
				// BuildIndex runs before Index is enumerated; each entry pairs a PageOptions key
				// with the value passed to DrawResource.
				ico.BuildIndex();
				foreach(DictionaryEntry de in ico.Index) {
					string dt = de.Value as string;
					// Each index entry is a form, drawn into the layer its key resolves to under the
					// current options.
					ShadingEntry paintTextFont = (ShadingEntry) this[DocumentObject.ResolveKey(ico[(PageOptions) de.Key], options)];
					// Begin and End bracket the drawing on the target layer, and the inner
					// SaveState keeps the concatenated placement from outlasting this form.
					paintTextFont.Begin();
					paintTextFont.SaveState();
					// The skin's current transform already equals placement, so concatenating it
					// onto the skin would apply it twice.
					if(paintTextFont != skin) {
						paintTextFont.Concat(placement);
					}
					paintTextFont.DrawResource(dt);
					paintTextFont.RestoreState();
					paintTextFont.End();
				}
			}
			Skin.RestoreState();
		}

		/// <summary>
		/// A fixed descriptor with regular weight 400 and size 100. The bold, italic, serif,
		/// symbolic and fixed-pitch flags are all false, and Variants is null rather than an empty
		/// list.
		/// </summary>
		class HelveticaFont: App.Drawing.Charting.IFontDescriptor {
			public App.Drawing.Charting.FontFamily[] Families {
				get {
					return new FontFamily[]{FontFamily.Create(
												   "Helvetica"
											   )
										   };
				}
			}
        
			public float Size {
				get {
					return 100;
				}
			}

			public App.Drawing.Charting.FontStyle Style {
				get {
					return App.Drawing.Charting.FontStyle.Normal;
				}
			}

			public bool IsBoldDescriptor {
				get {
					return false;
				}
			}
        
			public ushort Weight {
				get {
					return 400;
				}
			}
        
			public bool IsItalic {
				get {
					return false;
				}
			}
        
			public bool IsFixedPitch {
				get {
					return false;
				}
			}
        
			public bool IsSerif {
				get {
					return false;
				}
			}
        
			public bool IsSymbolic {
				get {
					return false;
				}
			}
        
			public System.Collections.IList Variants {
				get {
					return null;
				}
			}
		}
	}
}
