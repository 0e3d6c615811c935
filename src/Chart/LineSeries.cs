/*
 * Plots one value over time as a single stroked polyline. Values map from MinValue..MaxValue
 * across the width, and time maps from begin..begin+step down from the top edge. Both coordinates
 * are clamped to the rectangle.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

#endregion

namespace DrateZa.Chart
{
    class LineSeries : ISeries
    {
        public string Title { get; set; }

        public Color Color { get; set; } = new DeviceRgb(180, 180, 180);

        public int StepsCount { get; set; } = 65;

        public double MinValue { get; set; }

        public double MaxValue { get; set; } = 100;

        public Func<DataSaubReport, double?> Accessor { get; set; }

        public void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step,
            IEnumerable<DataSaubReport> data)
        {
            float l = rectangle.GetLeft();
            float t = rectangle.GetTop();
            float w = rectangle.GetWidth();
            float h = rectangle.GetHeight();
            float r = rectangle.GetRight();
            float b = rectangle.GetBottom();

            // Empty data, a degenerate rectangle, a zero time step or an empty value range would
            // give no plot or divide by zero, so nothing is drawn.
            if (!data.Any() || w < 0.01 || h < 0.01 || step.Ticks == 0 || MaxValue == MinValue)
                return;

            // For width 200 with range 0..100, scaleX is 2, so a value of 25 lands at l + 50.
            var scaleX = w / (MaxValue - MinValue);
            var scaleY = h / step.TotalSeconds;

            float ScaleAndLimitX(double val)
            {
                var x = scaleX * (val - MinValue) + l;
                if (x > r) return r;
                return x < l ? l : (float) x;
            }

            float ScaleAndLimitY(DateTime val)
            {
                // Time runs downward: an item dated step/2 after begin lands at mid-height.
                var y = t - scaleY * (val - begin).TotalSeconds;
                if (y > t) return t;
                return y < b ? b : (float) y;
            }

            // The path starts at the first item, with a null value treated as 0. The loop then
            // visits that item again.
            var value = Accessor(data.First()) ?? 0.0;

            var date = data.First().Date;

            var x = ScaleAndLimitX(value);
            var y = ScaleAndLimitY(date);

            canvas.SetStrokeColor(Color).SetLineWidth(1)
                .MoveTo(x, y);

            foreach (var item in data)
            {
                var vv = Accessor(item);
                // Null values are skipped, so the line joins straight across to the next non-null
                // point.
                if (vv == null)
                    continue;
                value = (double) vv;
                date = item.Date;
                x = ScaleAndLimitX(value);
                y = ScaleAndLimitY(date);

                canvas.LineTo(x, y);
            }

            canvas.Stroke().EndPath();
        }
    }
}
