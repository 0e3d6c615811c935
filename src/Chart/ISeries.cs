using System;
using System.Collections.Generic;
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

namespace DrateZa.Chart
{
    /// <summary>
    /// A series drawn in an area over a time axis. The area sets its step count and value range
    /// before drawing, and the chart header shows its title in its color.
    /// </summary>
    interface ISeries
    {
        string Title { get; set; }
        Color Color { get; set; }
        int StepsCount { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }

        void Draw(PdfCanvas canvas, Rectangle rectangle, DateTime begin, TimeSpan step,
            IEnumerable<DataSaubReport> data);
    }
}
