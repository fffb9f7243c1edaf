#region Using directives

using System;
using System.Drawing;
using System.Collections;
using System.IO;

using App.Drawing.Document;
using Reader.Drawing;
using Reader.Drawing.Colors;

#endregion

namespace App.Drawing.Charting
{
  /// <summary>
  /// Decoration parameters read by DecoratedFont. Angle and Spacing are angles passed to Math.Tan,
  /// so they are in radians. Thickness scales the synthetic bold stroke.
  /// </summary>
  internal class UnderlineSettings {
      private double _angle;
      private double _angle1;
      private double _width;
      private bool _available = false;

        private float _offset = 0.0f;

        private bool _calculateOffset = true;

      public UnderlineSettings(double widthValue, double angleValue, double angle1Value, bool availableValue, bool calculateOffset) {
         _width      = widthValue;
         _angle      = angleValue;
         _angle1      = angle1Value;
         _available  = availableValue;
         // StrokeWidth starts at 2% of the thickness, e.g. thickness 10 gives 0.2. It is not
         // recomputed when Thickness is set later.
         _offset = (float)(this._width * 0.02);

         _calculateOffset = calculateOffset;
      }

      public double Angle {
         get {
            return _angle;
         }
         set {
            _angle = value;
         }
      }

      public double Spacing {
         get {
            return _angle1;
         }
         set {
            _angle1 = value;
         }
      }

      public double Thickness {
         get {
            return _width;
         }
         set {
            _width = value;
         }
      }

      public bool Padded {
         get {
            return _available;
         }
         set {
            _available = value;
         }
      }

      public float StrokeWidth {
         get {
            return _offset;
         }
         set {
            _offset = value;
         }
      }

      public bool IsEnabled {
         get {
            return _calculateOffset;
         }
         set { 
            _calculateOffset = value;
         }
      }


    }

    /// <summary>
    /// Wraps a font face and simulates extra weight by stroking glyph outlines, slant by a shear
    /// transform and height by the text font scale. Most other members delegate to the wrapped
    /// face.
    /// </summary>
    internal class DecoratedFont: IFontFace
    {
        private IFontFace _thickLine;
        private IFontMetrics _metrics;
        private FontStyle           _thickLineStyle;
        private float    _widthRatio;
        private float    _heightRatio;
        private UnderlineSettings     _thickLineAttributes;
        private int _styleDifference;

        private bool _isVisible;
        private bool _isEnabled;

        /// <summary>
        /// constructor of the DecoratedFont class
        /// </summary>
        /// <param name="oldline">the wrapped font face</param>
        /// <param name="style">the style to draw with</param>
        /// <param name="widthRatio">the width scale</param>
        /// <param name="heightRatio">the height scale</param>
        /// <param name="attributes">the decoration settings</param>
        public DecoratedFont(IFontFace oldline,
            FontStyle   style,
            float       widthRatio,
            float       heightRatio,
            UnderlineSettings attributes)
        {
            _thickLineAttributes        = attributes;
            _thickLine                  = oldline;
            _thickLineStyle             = style;
            _widthRatio                 = widthRatio;
            // Ratios below 1 are clamped to 1, and 1 means no extra stroke, so the face is never
            // drawn lighter.
            if (_widthRatio < 1.0f)
                _widthRatio = 1.0f;
            _heightRatio                = heightRatio;
            // Reads Settings, which returns the field assigned above, so that assignment must come
            // first.
            _metrics                    = new ScaledFontMetrics(_thickLine.Metrics, heightRatio, Settings.Padded, Settings.StrokeWidth);

            // Maps a style to a slant level: 0 stays 0, 3 becomes -2 and any other positive value
            // becomes 1.
            int n        = (int)oldline.Style;
            if (n == 3)
                n = -2;            
            if (n > 0)
                n = 1;

            int n1          = (int)style;
            if (n1 == 3)
                n1 = -2;            
            if (n1 > 0)
                n1 = 1;
            // Levels are -2, 0 or 1, so the difference lies in -3..3. Its magnitude picks the
            // tangent in DrawText and its sign the direction. E.g. wrapped style 3 (-2) and
            // requested style 1 give 3.
            _styleDifference            = n1 - n;
            // Subset and embedding flags are copied once; later changes on the wrapped face are
            // not picked up.
            _isVisible                  = _thickLine.IsSubset;
            _isEnabled                  = _thickLine.IsEmbedded;
        }

        /// <summary>
        /// the decoration settings
        /// </summary>
        public UnderlineSettings Settings {
            get {
                return _thickLineAttributes;
            }
            set {
                _thickLineAttributes = value;
            }
        }
        /// <summary>
        /// the wrapped font face
        /// </summary>
        public IFontFace Parent {
            get { return _thickLine; }
        }
        /// <summary>
        /// the embedding flag of the decorated font
        /// </summary>
        public bool IsEmbedded {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        /// <summary>
        /// the subset flag of the decorated font
        /// </summary>
        public bool IsSubset {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        /// <summary>
        /// the decorated font description
        /// </summary>
        public string  Description        { get { return _thickLine.Description; } }
        /// <summary>
        /// the decorated font PostScript name
        /// </summary>
        public string  PostScriptName               { get { return _thickLine.PostScriptName; } }
        /// <summary>
        /// the decorated font full name
        /// </summary>
        public string  FullName                  { get { return _thickLine.FullName; } }
        /// <summary>
        /// the decorated font glyphs
        /// </summary>
        public System.Collections.Hashtable Glyphs          { get { return _thickLine.Glyphs;        } }
        /// <summary>
        /// the bold flag of the wrapped font
        /// </summary>
        public bool        IsBold  { 
            get { return _thickLine.IsBold; }
            // Writes through to the wrapped face, which other users of that face also see.
            set { _thickLine.IsBold = value; }
        }

        /// <summary>
        /// the decorated font style
        /// </summary>
        public FontStyle   Style               { 
            get { return _thickLineStyle; }
            set { _thickLineStyle = value; } 
        }
        /// <summary>
        /// the decorated font weight
        /// </summary>
        public ushort Weight  { 
            get {
                // Weight is scaled by the width ratio and truncated, e.g. ratio 1.5 on weight 400
                // gives 600.
                return (ushort)(_widthRatio * _thickLine.Weight);
            }
        }
        
        /// <summary>
        /// the decorated font ascent
        /// </summary>
        public float  Ascent {
            get {
                return _heightRatio * _thickLine.Ascent;
            }
        }
        /// <summary>
        /// the decorated font metrics
        /// </summary>
        public IFontMetrics  Metrics {
            get { return _metrics; }
            set { _metrics = value; }
        }

        /// <summary>
        /// the kerning pairs of the wrapped font
        /// </summary>
        public System.Collections.Hashtable   KerningPairs 
        { get { return _thickLine.KerningPairs; } }

        /// <summary>
        /// the glyph index for a given id
        /// </summary>
        public int           GetGlyphIndex(int id)                      { return _thickLine.GetGlyphIndex(id); }
        /// <summary>
        /// try to subset the wrapped font
        /// </summary>
        public bool TrySubset(int state, bool val) { return _thickLine.TrySubset(state, val); }
        /// <summary>
        /// compare the wrapped font with a font descriptor
        /// </summary>
        public bool Compare(IFontDescriptor line)               { return _thickLine.Compare(line); }

        /// <summary>
        /// the outline availability information
        /// </summary>
        public bool HasOutlines          { get { return _thickLine.HasOutlines; } }

        /// <summary>
        /// the bitmap availability information
        /// </summary>
        public bool HasBitmaps    { get { return true; } }

        /// <summary>
        /// the decorated font path
        /// </summary>
        public string Path         { get { return _thickLine.Path;         } }

        /// <summary>
        /// draw text with the decorated font
        /// </summary>
        /// <param name="left">the x coordinate of the text</param>
        /// <param name="top">the y coordinate of the text</param>
        /// <param name="g">the drawing context</param>
        /// <param name="text">the text to draw</param>
        /// <param name="scaleFactor">the scale</param>
        public void DrawText(double left, double top, DrawingContext g, string text, double scaleFactor) {
            // The wrapped face is drawn. Every decoration is applied through graphics state around
            // ShowText and undone afterwards.
            g.SetFont(_thickLine, scaleFactor);
            // Line width and render mode are saved for restoring. Unset values fall back to 1.0
            // and Selectable (filled glyphs).
            double lineWidth = g.State.LineWidth;
            if (!g.State.IsLineWidthSet)
                lineWidth = 1.0;
            PageOptions2 seta = g.State.Text.RenderMode;
            if (!g.State.Text.IsRenderModeSet)
                seta = PageOptions2.Selectable;

            IColor stringColor = null;

            Single tlWidth;
            // Synthetic bold only applies when the ratio differs from 1 by at least 0.01. E.g.
            // scale 1, thickness 10, ratio 1.5 gives 2*4*10*0.02*1.5/7 ≈ 0.343.
            if (Math.Abs(_widthRatio - 1.0) >= 0.01) {
                // The stroke colour is saved before the stroke is switched to the fill colour, so
                // the outline matches the glyph body.
                stringColor        = g.State.StrokeColor;
                tlWidth = (Single)(2.0 * scaleFactor * 4.0 * Settings.Thickness * 0.02 * _widthRatio / 7.0);
                g.SetLineWidth(tlWidth);
                g.SetRenderMode(PageOptions2.Printable | PageOptions2.Selectable);
                g.SetStrokeColor(g.State.FillColor);
            }

            double tl1Angle = 0.0;

            // Magnitude 1 uses Angle, 2 uses Spacing and 3 twice Spacing. A difference of 0 leaves
            // no shear.
            switch (Math.Abs(_styleDifference)) {
               case 1: tl1Angle = Math.Tan(Settings.Angle); break;
               case 2: tl1Angle = Math.Tan(Settings.Spacing); break;
               case 3: tl1Angle = Math.Tan(Settings.Spacing + Settings.Spacing); break;
            }

            if (_styleDifference < 0)
                tl1Angle = -tl1Angle;
            // Under a mirrored transform (negative determinant) the slant is flipped so the text
            // still leans the same visible way.
            if (g.State.Transform.Determinant < 0)
                tl1Angle = -tl1Angle;


            if (_styleDifference != 0)
            {
                // When sheared, the text position moves into the matrix translation, so drawing
                // starts at the origin of the sheared space.
                g.MoveTo(0, 0);
                g.ConcatTransform(new AffineTransform(1.0, 0.0, tl1Angle, 1.0, left, top));
            }
            else
                g.MoveTo(left, top);

            double textScale = g.State.Text.FontScale;
            // The height ratio is a temporary multiplier on the font scale, restored right after
            // ShowText with the same 0.01 tolerance.
            if (Math.Abs(1.0 - _heightRatio) >= 0.01)
                g.SetFontScale(textScale * _heightRatio);

            g.ShowText(text);

            if (Math.Abs(1.0 - _heightRatio) >= 0.01)
                g.SetFontScale(textScale);

            // Must use the same condition as the setup block, because stringColor is only captured
            // there.
            if (Math.Abs(_widthRatio - 1.0) >= 0.01) {
                g.SetLineWidth(lineWidth);
                g.SetRenderMode(seta);
                g.SetStrokeColor(stringColor);
            }

            if (_styleDifference != 0)
                g.ConcatTransform(new AffineTransform(1.0, 0.0, -tl1Angle, 1.0, -left + tl1Angle * top, -top));

         }

        /// <summary>
        /// draw positioned glyphs with the decorated font
        /// </summary>
        /// <param name="left">the x coordinate of the text</param>
        /// <param name="top">the y coordinate of the text</param>
        /// <param name="g">the drawing context</param>
        /// <param name="glyphs">the glyphs to draw</param>
        /// <param name="positions">the glyph positions</param>
        /// <param name="scaleFactor">the scale</param>
        public void DrawText(double left, double top, DrawingContext g, ArrayList glyphs, ArrayList positions, double scaleFactor) {
            g.SetFont(_thickLine, scaleFactor);
            double lineWidth = g.State.LineWidth;
            if (!g.State.IsLineWidthSet)
                lineWidth = 1.0;
            // Same steps as the string overload.
            PageOptions2 stringAlign = g.State.Text.RenderMode;
            if (!g.State.Text.IsRenderModeSet)
                stringAlign = PageOptions2.Selectable;

            IColor stringColor     = null;

            Single tlWidth;
            if (Math.Abs(_widthRatio - 1.0) >= 0.01) {
                stringColor        = g.State.StrokeColor;
                g.SetStrokeColor(g.State.FillColor);
                tlWidth = (Single)(2.0 * scaleFactor * 4.0 * Settings.Thickness * 0.02 * _widthRatio / 7.0);
                g.SetLineWidth(tlWidth);
                g.SetRenderMode(PageOptions2.Printable | PageOptions2.Selectable);
            }

            double tl1Angle = 0.0;

            switch (Math.Abs(_styleDifference)) {
               case 1: tl1Angle = Math.Tan(Settings.Angle); break;
               case 2: tl1Angle = Math.Tan(Settings.Spacing); break;
               case 3: tl1Angle = Math.Tan(Settings.Spacing + Settings.Spacing); break;
            }

            if (_styleDifference < 0)
                tl1Angle = -tl1Angle;
           if (g.State.Transform.Determinant < 0)
                tl1Angle = -tl1Angle;

            if (_styleDifference != 0) {
                g.MoveTo(0,0);
                g.ConcatTransform(new AffineTransform(1.0, 0.0, tl1Angle, 1.0, left, top));
            }
            else
                g.MoveTo(left, top);

            double textScale = g.State.Text.FontScale;
            if (Math.Abs(1.0 - _heightRatio) >= 0.01)
                g.SetFontScale(textScale * _heightRatio);

            g.ShowText(glyphs, positions);

            if (Math.Abs(1.0 - _heightRatio) >= 0.01)
                g.SetFontScale(textScale);

            if (Math.Abs(_widthRatio - 1.0) >= 0.01) {
                g.SetLineWidth(lineWidth);
                g.SetRenderMode(stringAlign);
                g.SetStrokeColor(stringColor);
            }

            if (_styleDifference != 0)
                g.ConcatTransform(new AffineTransform(1, 0, -tl1Angle, 1, -left + tl1Angle * top, -top));
        }
        /// <summary>
        /// unload the wrapped font and rebuild the metrics
        /// </summary>
        /// <param name="id">the id of the object</param>
        public void Unload(int id) {
            _thickLine.Unload(id);
            _metrics = new ScaledFontMetrics(_thickLine.Metrics, _heightRatio, Settings.Padded, Settings.StrokeWidth);
        }
        /// <summary>
        /// the validity of the wrapped font
        /// </summary>
        public bool IsValid          { get { return _thickLine.IsValid; } }
        /// <summary>
        /// try to apply a state to the wrapped font
        /// </summary>
        public bool TryApply(int id, bool state, bool setState) { return _thickLine.TryApply(id, state, setState); }
        /// <summary>
        /// save the decorated font to a stream
        /// </summary>
        public void WriteTo(Stream s, bool embed) { _thickLine.WriteTo(s, embed); }
        /// <summary>
        /// the decorated font hash code
        /// </summary>
        public override int GetHashCode()
        {
            // Hashes the wrapped face only. This matches Equals, which also requires equal wrapped
            // faces.
            return _thickLine.GetHashCode();
        }
        /// <summary>
        /// compare the decorated font with another object
        /// </summary>
        public override bool Equals(object rhs)
        {
            DecoratedFont other = rhs as DecoratedFont;
            if (other == null)
                return false;

            // Equality needs the same wrapped face, exactly equal float ratios and the same style.
            // Settings are not compared.
            return ((_thickLine.Equals(other._thickLine))        &&
               (_widthRatio == other._widthRatio)    && 
               (_heightRatio == other._heightRatio)  && 
               (_thickLineStyle == other._thickLineStyle));
        }

    }
}
