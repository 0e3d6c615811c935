/*
 * Renders one chart page for a time slice. It reads and thins the data, draws a legend header, a
 * 70-point table series column on the left, and optional mode rectangles. It then splits the
 * remaining width evenly among the Areas placed side by side. Draw stores the page rectangle in
 * drawArea before calling DrawHeader, which reads it. Every area gets the same data slice, time
 * window and height.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using AlvotoSaubReport.Model;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;

#endregion

namespace DrateZa.Chart
{
    class Chart
    {
        readonly Color colorHeaderText;
        readonly Color colorHeaderRectStroke;
        private Rectangle drawArea;

        public TableSeries TableSeries { get; set; }
        public Grid Grid { get; set; }
        public List<ModeParams> HeaderModes { get; set; }
        public PdfFont FontBase { get; set; }

        private readonly IReportDataSource dataSource;

        public List<Area> Areas { get; set; }
        public float MarginLeft { get; set; } = 20;
        public float MarginRight { get; set; } = 20;
        public float MarginTop { get; set; } = 35;
        public float MarginBottom { get; set; } = 30;

        public Chart(IReportDataSource dataSource)
        {
            FontBase = PdfFontFactory.CreateFont("Helvetica", "CP1251", PdfFontFactory.EmbeddingStrategy.PREFER_EMBEDDED);
            this.dataSource = dataSource;
            colorHeaderText = new DeviceRgb(64, 64, 64);
            colorHeaderRectStroke = new DeviceRgb(180, 180, 180);
        }

        // draws current page content, return false when draw stop
        public bool Draw(PdfCanvas canvas, DateTime begin, TimeSpan step)
        {
            // Returns false for an empty slice, which tells the caller to add no page for it. A
            // failed read throws to the caller.
            var data = GetSparedData(begin, step);
            if (!data.Any())
                return false;

            // This is the document's default page size, which the report generator sets to A4.
            drawArea = canvas.GetDocument().GetDefaultPageSize();

            var gap = 10;

            var headerHeigth = DrawHeader(canvas);

            // DrawHeader always returns 65. On A4 (height 842) this leaves 842 - 65 - 30 - 35 - 20
            // = 692 points for the plots.
            var heigth = drawArea.GetHeight() - headerHeigth - MarginBottom - MarginTop - 2*gap;

            var leftHeaderAreaRect =
                new Rectangle(drawArea.GetX() + MarginLeft, drawArea.GetY() + MarginBottom, 70, heigth);
            TableSeries?.Draw(canvas, leftHeaderAreaRect, begin, step, data);

            // Margins, the table column and the gaps between areas are subtracted, and the rest is
            // shared equally. For A4 width 595 with two areas: (595 - 40 - 70 - 10) / 2 = 237.5.
            var width = (drawArea.GetWidth() - MarginLeft- MarginRight - leftHeaderAreaRect.GetWidth() - gap*(Areas.Count-1)) / Areas.Count;

            var y = drawArea.GetBottom() + MarginBottom;

            // The mode rectangles span the whole band to the right of the table column. They are
            // drawn before the areas, so grids and lines land on top of them.
            var areaRect = new Rectangle(drawArea.GetLeft() + leftHeaderAreaRect.GetWidth() + MarginLeft, 
                y, drawArea.GetWidth() - leftHeaderAreaRect.GetWidth() - MarginLeft - MarginRight, heigth);
            if (HeaderModes?.Any() == true)
            {
                var rsh = new RectangleSeries(HeaderModes);
                rsh.Draw(canvas, areaRect, begin, step, data);
            }

            for (int i = 0; i < Areas.Count; i++)
            {
                // The second column of the A4 example starts at 20 + 70 + (237.5 + 10) = 337.5.
                var rect = new Rectangle(drawArea.GetLeft() + MarginLeft + leftHeaderAreaRect.GetWidth() + (width + gap) * i, 
                    y, width, heigth);

                Areas[i].FontBase = FontBase;
                Areas[i].Draw(canvas, rect, begin, step, data);
            }

            return true;
        }

        /// <summary>
        /// Lays out the legend starting 15 points below the top margin. Mode entries come first,
        /// then each area's series. Each area's series stack upward from one row above the bottom
        /// of a five-row block, shifted 80 points right of the modes and then by areaWidth for each
        /// further area.
        /// </summary>
        private float DrawHeader(PdfCanvas canvas)
        {
            var rectHeight = 10.0f;
            var totalHeight = 6.5f;
            var rectWidth = 12;
            var textSpace = 3;
            var eh = 8;
            // With these values d is (6.5 - 8) / 2 = -0.75, so the text sits slightly below the
            // swatch's lower edge.
            var d = (totalHeight-eh) / 2; // смещение текста по вертикали

            var x = drawArea.GetTop() - MarginTop - 15;
            var y = x;

            var baseX = drawArea.GetX() + MarginLeft;
            // The usable width is split into one slot more than there are areas, and each area's
            // legend moves right by one slot.
            var areaWidth = (drawArea.GetWidth() - MarginLeft - MarginRight) / (1 + Areas.Count);

            canvas.SetFontAndSize(FontBase, eh).SetStrokeColor(colorHeaderRectStroke);

            DrawHeaderModes(canvas, y, baseX);
            x = y - (rectHeight + textSpace) * 5;
            baseX += 80;
            foreach (var area in Areas)
            {
                var yy = x + rectHeight + textSpace;
                foreach (var serie in area.Series)
                {
                    canvas.SetFillColor(serie.Color)
                        .Rectangle(baseX, yy, rectWidth, totalHeight).FillStroke()
                        .BeginText().MoveText(baseX + rectWidth + textSpace, yy + d)
                        .SetFillColor(colorHeaderText).ShowText(serie.Title).EndText();
                    yy += rectHeight + textSpace;
                }

                baseX += areaWidth;
            }
            
            canvas.EndPath();

            // This is always five rows of 13 points, so 65, whatever the number of entries.
            return y - x;
        }

        /// <summary>
        /// Places the entries column by column, five per column, with columns 80 points apart. The
        /// eighth entry (j = 7) lands in row 2 of column 1, at y - 26 and x + 80.
        /// </summary>
        private void DrawHeaderModes(PdfCanvas canvas, float y, float x)
        {
            if (HeaderModes == null || !HeaderModes.Any())
                return;

            var rectHeight = 10.0f;
            var rectWidth = 12;
            var textSpace = 3;
            var eh = 8;
            var d = (rectHeight - eh) / 2; // смещение текста по вертикали

            var j = 0;
            var n = 5;
            foreach (var mode in HeaderModes)
            {
                var yy = y - (rectHeight + textSpace) * (j % n);
                var xx = x + 80.0f * (j / n);
                canvas.SetFillColor(mode.Color)
                    .Rectangle(xx, yy, rectWidth, rectHeight).FillStroke()
                    .BeginText().MoveText(xx + rectWidth + textSpace, yy + d)
                    .SetFillColor(colorHeaderText).ShowText(mode.Text).EndText();
                j++;
            }

            canvas.EndPath();
        }

        /// <summary>
        /// Thins the slice to roughly 1024 items. For example, 3000 items give ratio 3, and only
        /// items whose Id is divisible by 3 are kept. ToList fixes the result so the several later
        /// enumerations in Draw reuse one list.
        /// </summary>
        private IEnumerable<DataSaubReport> GetSparedData(DateTime begin, TimeSpan step)
        {
            var items = dataSource.GetDataSaubItems(begin, begin + step);
            var count = items.Count();
            var ratio = (int)Math.Ceiling(count * 1.0 / 1024);
            if (ratio > 1)
                items = items.Where(i => i.Id % ratio == 0);

            return items.ToList();
        }
    }
}
