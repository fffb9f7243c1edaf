#region Using directives

using System;

using App.Drawing.Document;

#endregion

namespace App.Drawing.Charting
{
    /// <summary>
    /// Wraps font metrics, scaling horizontal values by a coefficient and optionally widening boxes
    /// by an offset.
    /// </summary>
    internal class ScaledFontMetrics: IFontMetrics
   {

      private IFontMetrics              _metrics;
      private float              _coefficient;

      private bool _calculateOffset = false;
      private float _offset ;

        /// <summary>
        /// ScaledFontMetrics constructor
        /// </summary>
        /// <param name="metrics">the metrics to scale</param>
        /// <param name="coef">coefficient to change metrics</param>
        public ScaledFontMetrics(IFontMetrics metrics, float coef, bool calculate, float offset) {
        _metrics     = metrics;
        _coefficient = coef;
            // Coefficients within 0.01 of 1 snap to exactly 1.
            if (Math.Abs(_coefficient - 1.0f) < 0.01)
                _coefficient = 1.0f;
            _calculateOffset = calculate;
            _offset = offset;
        }

        public GlyphBox this[int index] {
            get {
               double rate = _coefficient;

               GlyphBox result = new GlyphBox(0,0,0,0,0,0);

               result = _metrics[index];
               // The offset is added before scaling, so horizontal fields scale it too: left 10,
               // offset 0.2, coefficient 2 gives 20.4. Vertical fields get the offset unscaled.
               if(_calculateOffset){
                     result.Left = result.Left + _offset;
                     result.Right = result.Right + _offset;
                     result.Width = result.Width + _offset * 2.0f;
                     result.Top = result.Top + _offset;
                     result.Bottom = result.Bottom + _offset;
                     result.Height = result.Height + _offset * 2.0f;
               }

               result.Left *= rate;
               result.Right *= rate;
               result.Width *= rate;
               return result;
            }
        }

      public FontAnchor ResolveAnchor(App.Core.Axis axis, bool log) {
         return _metrics.ResolveAnchor(axis, log);
      }

      public FontAdjustments GetAnchorPoint(FontAnchor anchor, bool log) {
         if(!log) return _metrics.GetAnchorPoint(anchor, log); 

         FontAdjustments result = _metrics.GetAnchorPoint(anchor, log);

         double rate = _coefficient;
         result.Value1 *= rate;
         result.Value5 *= rate;
         result.Value3 *= rate;
         result.Value2 *= rate;
         result.Value4 *= rate;
         result.Value6 *= rate;
         result.Value8 *= rate;
         result.Value7 *= rate;

         return result;
      }

      public double MeasureAnchor(FontAnchor anchor, App.Core.Axis axis, bool log) {

         if(!log) return _metrics.MeasureAnchor(anchor, axis, log);

         // Log values are scaled, e.g. 50 with coefficient 1.2 gives 60. Non-log values pass
         // through unchanged.
         return _metrics.MeasureAnchor(anchor, axis, log) * _coefficient;
      }

        /// <summary>
        /// get a scaled size of the distance from metrica[index1] to metrica[index2]
        /// </summary>
        /// <param name="index1">the index of first metrica</param>
        /// <param name="index2">the index of second metrica</param>
        /// <returns>the scaled size of the distance</returns>
      public double MeasureSpan(int index1, int index2) {
         // Always scaled, with no log switch.
         return _metrics.MeasureSpan(index1, index2) * _coefficient;
      }

        /// <summary>
        /// returns the total width, widened by the offset when enabled
        /// </summary>
        /// <returns>the total width</returns>
        public double TotalWidth() {
            if (!_calculateOffset)
                return _metrics.TotalWidth();

            // Widened by the offset on both sides, without coefficient scaling.
            return _metrics.TotalWidth() + (_offset * 2);
        }

        /// <summary>
        /// returns the total height, enlarged by the offset when enabled
        /// </summary>
        /// <returns>the total height</returns>
        public double TotalHeight() {
            if (!_calculateOffset)
                return _metrics.TotalHeight();

            return _metrics.TotalHeight() + (_offset * 2);
        }

        /// <summary>
        /// returns the left bearing, enlarged by the offset when enabled
        /// </summary>
        /// <returns>the left bearing</returns>
        public double LeftBearing() {
            if (!_calculateOffset)
                return _metrics.LeftBearing();

            return _metrics.LeftBearing() + (_offset * 2);
        }

        /// <summary>
        /// returns the right bearing, enlarged by the offset when enabled
        /// </summary>
        /// <returns>the right bearing</returns>
        public double RightBearing() {
            if (!_calculateOffset)
                return _metrics.RightBearing();

            // The descender is negative, so it grows downwards.
            return _metrics.RightBearing() - (_offset * 2);
        }

        /// <summary>
        /// returns the scaled top offset
        /// </summary>
        /// <returns>the scaled top offset</returns>
      public double TopOffset() {
         // Top and left offsets are scaled by the coefficient; bottom and right pass through
         // unscaled.
         return _metrics.TopOffset() * _coefficient;
      }

      public double BottomOffset()
      {
         return _metrics.BottomOffset();
      }

        /// <summary>
        /// returns the scaled left offset
        /// </summary>
        /// <returns>the scaled left offset</returns>
      public double LeftOffset() {
         return _metrics.LeftOffset() * _coefficient;
      }
      public double RightOffset()
      {
         return _metrics.RightOffset();
      }
      public double GetWidth(bool log) {
         if(!log) return _metrics.GetWidth(log); 
         return _metrics.GetWidth(log) * _coefficient;
      }
      public double GetHeight(bool log) {
         if(!log) return _metrics.GetHeight(log); 
         return _metrics.GetHeight(log) * _coefficient;
      }
      public double GetDepth(bool log) {
         if(!log) return _metrics.GetDepth(log); 
         return _metrics.GetDepth(log) * _coefficient;
      }

        /// <summary>
        /// the scaled bounds
        /// </summary>
        public App.Core.BoundingBox Bounds {
            get {
            App.Core.BoundingBox bounds;
            // X edges are scaled by the coefficient, Y edges are not. With the offset
            // enabled, each side grows by the offset before the X scaling.
            if (!_calculateOffset)
                bounds = new App.Core.BoundingBox(_metrics.Bounds.X1 * _coefficient, _metrics.Bounds.Y1,
                                            _metrics.Bounds.X2 * _coefficient, _metrics.Bounds.Y2);
                else bounds = new App.Core.BoundingBox((_metrics.Bounds.Left - _offset) * _coefficient, _metrics.Bounds.Bottom - _offset,
                                    (_metrics.Bounds.Right + _offset) * _coefficient, _metrics.Bounds.Top + _offset);
                return bounds;
            }
        }
   }

}
