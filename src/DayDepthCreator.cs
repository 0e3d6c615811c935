/*
 * Draws a single page with one well-depth line over all stored data, from the first to the last
 * item by Id, filling the last page within 20-point margins. Large data is thinned to about 2048
 * points before drawing, and the vertical range runs from the smallest to the largest depth that
 * is kept.
 */
using AlvotoSaubReport.Model;
using DrateZa.Chart;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrateZa
{
    internal class DayDepthCreator : PagesCreatorBase
    {
        private readonly IReportDataSource dataSource;

        public PdfFont FontBase { get; set; }

        public DayDepthCreator(IReportDataSource dataSource) : base()
        {
            this.dataSource = dataSource;
        }

        public override void AddPages(Document document)
        {
            DateTime begin = DateTime.MinValue, end = DateTime.MaxValue;
            // The range from MinValue to MaxValue asks the source for every item; ordering by Id
            // makes First and Last the ends of the time span.
            var query = dataSource.GetDataSaubItems(begin, end).OrderBy(i => i.Id);
            var totalCount = query.Count();
            // With no data the page is left empty.
            if (totalCount == 0)
            {
                return;
            }
            // Keeps the items whose Id is a multiple of ratio: 5000 items give a ratio of 3 and
            // about 1667 points, while up to 2048 items give a ratio of 1 and keep all of them.
            // The count stays near 2048 only when Ids run without large gaps.
            int ratio = (int)Math.Ceiling(1.0 * totalCount / 2048);
            begin = query.First().Date;
            end = query.Last().Date;
            var queryFiltered = query.Where((i) => i.Id % ratio == 0).ToList();

            var commonGrid = new Chart.Grid
            {
                Color = new iText.Kernel.Colors.DeviceRgb(64, 64, 64),
                HCount = 7,
                VCount = 20,
            };
            var page = document.GetPdfDocument().GetLastPage();
            var canvas = new PdfCanvas(page);
            var pageSize = page.GetPageSize();
            Rectangle chartRectangle = new Rectangle(pageSize.GetX() + 20, pageSize.GetY() + 20, pageSize.GetWidth() - 20 - 20, pageSize.GetHeight() - 20 - 20);
            // GetValueOrDefault turns an all-null depth range into 0.
            var area = new Area
            {
                Grid = commonGrid,
                MaxValue = queryFiltered.Max(i => i.WellDepth).GetValueOrDefault(),
                MinValue = queryFiltered.Min(i => i.WellDepth).GetValueOrDefault(),
                FontBase = FontBase,
                Series = new List<ISeries>{new LineSeries
            {
                // The line is split into one step per vertical grid division, 20.
                StepsCount =  commonGrid.VCount,
                Accessor = (i) => i.WellDepth,
                Color = new iText.Kernel.Colors.DeviceRgb(0, 0, 0),
            }}
            };
            // The whole span, which Area fits to the rectangle's whole height, as Chart does with a
            // page's time.
            var norm = end - begin;
            area.Draw(canvas, chartRectangle, begin, norm, queryFiltered);
        }

        public override int GetPagesCount()
        {
            return 1;
        }
    }
}
