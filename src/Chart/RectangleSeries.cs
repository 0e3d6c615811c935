#region

using System;
using System.Collections.Generic;
using System.Linq;
using AlvotoSaubReport.Model;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

#endregion

namespace DrateZa.Chart
{
    /// <summary>
    /// Fills the operating-mode bands behind the areas: each run of rows in one mode gets a band of
    /// that mode's color, from the run's first time to the next run's first time.
    /// </summary>
    class RectangleSeries
    {
        private readonly List<ModeParams> modes;

        public RectangleSeries(List<ModeParams> modes)
        {
            this.modes = modes;
        }

        public void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step,
            IEnumerable<DataSaubReport> data)
        {
            var rows = data.ToList();
            if (rows.Count == 0 || step.Ticks == 0)
                return;

            float t = rectangle.GetTop();
            float b = rectangle.GetBottom();
            var scaleY = rectangle.GetHeight() / step.TotalSeconds;

            // Same time scale as LineSeries, clamped to the rectangle.
            float ScaleAndLimitY(DateTime val)
            {
                var y = t - scaleY * (val - begin).TotalSeconds;
                if (y > t) return t;
                return y < b ? b : (float) y;
            }

            var runStart = 0;
            for (int i = 1; i <= rows.Count; i++)
            {
                if (i < rows.Count && rows[i].Mode == rows[runStart].Mode)
                    continue;

                // The last run ends at its own last row.
                var mode = modes.FirstOrDefault(m => m.Id == rows[runStart].Mode);
                if (mode != null)
                {
                    var top = ScaleAndLimitY(rows[runStart].Date);
                    var bottom = ScaleAndLimitY(rows[i < rows.Count ? i : i - 1].Date);
                    canvas.SetFillColor(mode.Color)
                        .Rectangle(rectangle.GetLeft(), bottom, rectangle.GetWidth(), top - bottom).Fill();
                }

                runStart = i;
            }
        }
    }
}
