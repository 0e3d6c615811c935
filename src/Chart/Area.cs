/*
 * Draws one chart column. It first works out a value range from the line series' data, then prints
 * three scale labels just above the rectangle and draws the grid. Finally it passes that range and
 * the grid's vertical step count to every series and lets each one draw. The range is recomputed
 * on each call from the slice passed in, so every page gets its own scale unless both ends are
 * fixed.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AlvotoSaubReport.Model;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

#endregion

namespace DrateZa.Chart
{
    class Area
    {
        public Area()
        {
            Grid = new Grid();
            Series = new List<ISeries>();
        }

        public Grid Grid { get; set; }


        public List<ISeries> Series { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; } = 100;
        public bool IsMinValueFixed { get; set; }
        public bool IsMaxValueFixed { get; set; }
        public bool IsMaxValueLimited { get; set; }

        public PdfFont FontBase { get; set; }
        public string ScaleFormat { get; set; } = "#0";

        public void Draw(
            PdfCanvas canvas,
            Rectangle rectangle,
            DateTime begin,
            TimeSpan step,
            IEnumerable<DataSaubReport> data)
        {
            // An empty slice draws nothing, not even the grid or the scale labels.
            if (data == null || !data.Any()) return;

            var (min, max) = FindMinMax(data);

            DrawScale(canvas, rectangle, min, max);

            Grid?.Draw(canvas, rectangle);

            foreach (var serie in Series)
            {
                // Each series takes its step count from Grid.VCount. The null check on Grid above
                // only guards the grid drawing, not this line.
                serie.StepsCount = Grid!.VCount;
                serie.MinValue = min;
                serie.MaxValue = max;
                serie.Draw(canvas, rectangle, begin, step, data);
            }
        }

        /// <summary>
        /// Only LineSeries take part, and only their non-null accessor values count. Ends flagged
        /// as fixed are returned as configured.
        /// </summary>
        private (double, double) FindMinMax(IEnumerable<DataSaubReport> data)
        {
            if (IsMinValueFixed && IsMaxValueFixed)
                return (MinValue, MaxValue);

            var min = double.MaxValue;
            var max = double.MinValue;

            double? mi = double.MaxValue;
            double? ma = double.MinValue;

            foreach (var serie in Series)
            {
                if (!(serie is LineSeries lineSeries)) continue;

                if (!IsMinValueFixed)
                {
                    // Where drops items whose value is null, so Min sees only real values. If none
                    // remain, Min over a nullable selector returns null, and the check that
                    // follows leaves min unchanged.
                    mi = data.Where(i => lineSeries.Accessor(i) != null).Min(lineSeries.Accessor);
                    if (mi != null && mi < min) min = (double)mi;
                }
                if (!IsMaxValueFixed)
                {
                    ma = data.Where(i => lineSeries.Accessor(i) != null).Max(lineSeries.Accessor);
                    if (ma != null && ma > max) max = (double)ma;
                }
            }

            // A sentinel still in place means no line series produced a value, so the configured
            // bound is used instead.
            if (min == double.MaxValue) min = MinValue;
            if (max == double.MinValue) max = MaxValue;

            // An unfixed end goes through NiceNumber, with false for the lower end and true for
            // the upper end.
            min = IsMinValueFixed ? MinValue : min.NiceNumber(false);
            max = IsMaxValueFixed ? MaxValue : max.NiceNumber(true);
            // This caps the upper end at MaxValue. For example, a computed max of 130 with
            // MaxValue 100 becomes 100.
            if (IsMaxValueLimited)
                max = max > MaxValue ? MaxValue : max;

            return (min, max);
        }

        /// <summary>
        /// Puts min, midpoint and max labels evenly across the width, 2 points above the top edge.
        /// Each character is taken as 5.6 points wide at size 8. For a max label of "100", right
        /// shrinks by 16.8 so the last label ends inside the rectangle.
        /// </summary>
        private float DrawScale(PdfCanvas canvas, Rectangle rectangle, double min, double max)
        {
            float fontSize = 8;
            float widthFont = fontSize * 5.6f/8;

            var left = rectangle.GetLeft();
            var right = rectangle.GetRight() - widthFont *max.ToString(ScaleFormat, CultureInfo.InvariantCulture).Length;
            var count = 3;
            var gap = (right - left) / (count-1);

            var y = rectangle.GetTop() + 2.0f;
            canvas.SetFontAndSize(FontBase, fontSize).SetFillColor(Grid.Color);
            for (int i = 0; i < count; i++)
            {
                // The product is a double before the integer division, so min 0 and max 100 give
                // the labels 0, 50 and 100.
                var value = min + (max - min) * i / (count-1);
                var text = value.ToString(ScaleFormat, CultureInfo.InvariantCulture);
                canvas.BeginText().MoveText(left + gap * i, y).ShowText(text).EndText();
            }

            return fontSize;
        }

    }
}
