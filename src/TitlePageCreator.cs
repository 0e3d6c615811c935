/*
 * Adds a single title page: logo, a heading naming the included sections, the period, a
 * right-aligned table of well details, a dated footer and a bookmark. It ends with a page break so
 * the next section starts on a new page. StyleBase must be set along with StyleH1 and Logo before
 * AddPages.
 */
using System;
using AlvotoSaubReport.Model;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace DrateZa
{
    class TitlePageCreator : PagesCreatorBase
    {
        public bool WithCharts { get; set; }
        public bool WithEvents { get; set; }
        public Style StyleH1 { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }

        readonly WellInfoReport info;
        public Image Logo { get; set; }

        public TitlePageCreator(WellInfoReport info)
        {
            this.info = info;
        }

        public override void AddPages(Document document)
        {
            // The logo is scaled to 33% and then given a fixed height of 90 with margins,
            // centered.
            Logo.Scale(33, 33).SetHeight(90).SetMarginBottom(40).SetMarginTop(60).SetHorizontalAlignment(HorizontalAlignment.CENTER);
            document.Add(Logo);

            // Charts only shows the first phrase, events only the second, and both joins them with
            // a line break. Neither gives an empty heading.
            var topic = new Paragraph($"{(WithCharts ? "ВРЕМЕННАЯ ДИАГРАММА" : "")}{(WithEvents ? WithCharts ? "\r\n И ЖУРНАЛ СОБЫТИЙ" : "ЖУРНАЛ СОБЫТИЙ" : "")}").AddStyle(StyleH1);
            document.Add(topic);

            var paragraphPeriod = new Paragraph($"период: {this.Begin:dd.MM.yyyy HH:mm} - {this.End:dd.MM.yyyy HH:mm}")
                .AddStyle(StyleBase).SetTextAlignment(TextAlignment.CENTER).SetMarginBottom(40);
            document.Add(paragraphPeriod);

            var table = new Table(1).UseAllAvailableWidth();
            table.AddCell(MakeCellTextRight("Заказчик: " + info.Customer));
            table.AddCell(MakeCellTextRight("Месторождение: " + info.Deposit));
            table.AddCell(MakeCellTextRight("Куст: " + info.Cluster));
            table.AddCell(MakeCellTextRight("Скважина: " + info.Well));
            table.AddCell(MakeCellTextRight($"Начало бурения: {info.DrillingStartDate}"));
            table.AddCell(MakeCellTextRight("часовой пояс: " + info.TimeZoneId));

            document.Add(table);

            AddFooter(document, $"Сформирован {DateTime.Now: dd.MM.yyyy}", TextAlignment.CENTER);

            // The bookmark is made before the break, so it points at the title page.
            MakeBookmarkOnCurrentPage("Титульный лист", document);

            document.Add(new AreaBreak(iText.Layout.Properties.AreaBreakType.NEXT_PAGE));

            Cell MakeCellTextRight(string text)
            {
                return new Cell().SetBorder(Border.NO_BORDER).Add(new Paragraph(text).AddStyle(StyleBase).SetTextAlignment(TextAlignment.RIGHT));
            }
        }

        /// <summary>
        /// This fixed count matches the single break above and the generator's base count of 1.
        /// </summary>
        public override int GetPagesCount() => 1;
    }
}
