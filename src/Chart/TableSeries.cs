#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

#endregion

namespace DrateZa.Chart
{
    /// <summary>
    /// The column left of the areas: StepsCount rows over the same time axis as the areas' grid,
    /// time running down from the top. Each row with data shows the value of its last row.
    /// </summary>
    class TableSeries
    {
        public Color Color { get; set; } = new DeviceRgb(180, 180, 180);

        public PdfFont FontBase { get; set; }

        public int StepsCount { get; set; } = 65;

        public Func<DataSaubReport, float> Accessor { get; set; }

        public void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step,
            IEnumerable<DataSaubReport> data)
        {
            float fontSize = 8;
            float l = rectangle.GetLeft();
            float t = rectangle.GetTop();
            float h = rectangle.GetHeight() / StepsCount;

            canvas.SetStrokeColor(Color).SetLineWidth(.1f);
            for (int i = 0; i <= StepsCount; i++)
                canvas.MoveTo(l, t - h * i).LineTo(rectangle.GetRight(), t - h * i);
            canvas.Stroke().EndPath();

            canvas.SetFontAndSize(FontBase, fontSize).SetFillColor(ColorConstants.BLACK);
            for (int i = 0; i < StepsCount; i++)
            {
                // Row i covers begin + step*i/StepsCount up to the start of the next row.
                var rowBegin = begin + step * i / StepsCount;
                var rowEnd = begin + step * (i + 1) / StepsCount;
                var last = data.LastOrDefault(d => d.Date >= rowBegin && d.Date < rowEnd);
                if (last == null)
                    continue;

                var text = Accessor(last).ToString("#0.0", CultureInfo.InvariantCulture);
                canvas.BeginText().MoveText(l + 2, t - h * (i + 1) + (h - fontSize) / 2 + 1).ShowText(text).EndText();
            }
        }
    }
}
