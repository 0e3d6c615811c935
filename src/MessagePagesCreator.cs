/*
 * Lays out the messages between Begin and End as four-column tables of date, time, text and user,
 * with MessagesPerPage rows per chunk. Each chunk starts on the current last page with a header
 * naming its first and last message times, and it gets a page-number footer. Day bookmarks are
 * nested under one section bookmark. GetPagesCount gives the matching chunk count; for example, 45
 * messages at 20 per page make 3.
 */
using AlvotoSaubReport.Model;
using iText.Kernel.Geom;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Linq;

namespace DrateZa
{
    internal class MessagePagesCreator : PagesCreatorBase
    {
        private readonly IReportDataSource dataSource;
        private float[] tableColumnWidths;

        public int MessagesPerPage { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }

        public MessagePagesCreator(IReportDataSource dataSource) : base()
        {
            this.dataSource = dataSource;
            HeaderPrefix = "Раздел \"События\"";
        }

        public override int GetPagesCount()
        {
            var totalMessageCount = dataSource.GetMessages(Begin, End).Count();
            int messagePageCount = (int)Math.Ceiling(1.0 * totalMessageCount / MessagesPerPage);
            return messagePageCount;
        }

        public override void AddPages(Document document)
        {
            var query = dataSource.GetMessages(Begin, End);
            var totalCount = query.Count();
            if(totalCount == 0)
            {
                return;
            }
            // Column widths are in points: date, time and user are fixed, and the message column
            // takes the rest of the default page width, which is 375 on a 595-point page.
            var canvasSize = document.GetPdfDocument().GetDefaultPageSize().GetWidth();
            var columnDate = 60;
            var columnTime = 60;
            var columnUser = 100;
            var columnMessage = canvasSize - columnUser - columnTime - columnDate;
            tableColumnWidths = new float[] { columnDate, columnTime, columnMessage, columnUser };
            var outline = MakeBookmarkOnCurrentPage("Сообщения", document, document.GetPdfDocument().GetOutlines(false));
            var lastOutlineDay = Begin.AddDays(-1);
            // skip stays below totalCount, so each fetched chunk holds at least one message and
            // the first and last indexes below are valid.
            for (int skip = 0; skip < totalCount; skip += MessagesPerPage)
            {
                var table = new Table(tableColumnWidths).UseAllAvailableWidth();

                var fetchedQuery = query.Skip(skip).Take(MessagesPerPage).ToList();
                var begin = fetchedQuery[0].Date;
                var end = fetchedQuery[fetchedQuery.Count() - 1].Date;
                foreach (var message in fetchedQuery)
                {
                    var date = message.Date;
                    var cellDate = new Paragraph(date.ToString("dd.MM.yyyy")).AddStyle(StyleBase).SetTextAlignment(TextAlignment.CENTER);
                    var cellTime = new Paragraph(date.ToString("HH:mm:ss")).AddStyle(StyleBase).SetTextAlignment(TextAlignment.CENTER);
                    var cellBody = new Paragraph(message.Text).AddStyle(StyleBase);
                    var cellFrom = new Paragraph(message.User ?? "").AddStyle(StyleBase);
                    table.AddCell(cellDate);
                    table.AddCell(cellTime);
                    table.AddCell(cellBody);
                    table.AddCell(cellFrom);
                    // The bookmark points at the page that is last now, before the table is added,
                    // which is the page where this chunk's table starts.
                    if (lastOutlineDay.Date != date.Date)
                    {
                        lastOutlineDay = date;
                        MakeBookmarkOnCurrentPage(date.ToString("dd.MM.yyyy"), document, outline);
                    }
                }
                AddHeader(document, $" c {begin:dd.MM.yy HH:mm} по {end:dd.MM.yy HH:mm}");
                // The header is drawn before the table and the footer after it, so if a table runs
                // onto further pages, the header stays on the first page and the number goes on
                // the last.
                document.Add(table);
                AddFooter(document, $"{document.GetPdfDocument().GetNumberOfPages()}", TextAlignment.RIGHT);
                // Every chunk, the last one included, ends with a page break.
                document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
            }
        }
    }
}
