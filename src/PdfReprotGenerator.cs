/*
 * Writes the whole report to a file. The Begin and End setters pass their values on to the message
 * and chart creators, and Step lives only in the chart creator. These values and the With flags
 * must be set before Make, because GetPagesCount depends on them. Make builds the style, shares it
 * with the creators, and registers a page-start handler that knows the total page count. It then
 * adds the sections in order and closes the document.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AlvotoSaubReport;
using AlvotoSaubReport.Model;
using iText.IO.Image;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using Image = iText.Layout.Element.Image;
using Rectangle = iText.Kernel.Geom.Rectangle;

#endregion

namespace DrateZa
{
    /// <summary>
    /// Builds the PDF report: a title page, then the event log if WithEvents, then the well depth
    /// page and the charts if WithCharts, all in one A4 document.
    /// </summary>
    public class PdfReprotGenerator : IReportGenerator
    {
        private readonly IReportDataSource dataSource;
        private readonly WellInfoReport info;
        private readonly MessagePagesCreator messagePagesCreator;
        private readonly ChartPagesCreator chartPagesCreator;
        private readonly DayDepthCreator dayDepthCreator;
        private Document document;

        public PdfReprotGenerator(IReportDataSource dataSource)
        {
            this.dataSource = dataSource;
            info = dataSource.GetWellInfo();
            messagePagesCreator = new MessagePagesCreator(dataSource) { MessagesPerPage = 27 };
            chartPagesCreator = new ChartPagesCreator(dataSource) { TimeStepsPerPage = 64 };
            dayDepthCreator = new DayDepthCreator(dataSource);
        }

        private DateTime begin;
        public DateTime Begin
        {
            get => begin;
            set
            {
                begin = value;
                messagePagesCreator.Begin = value;
                chartPagesCreator.Begin = value;
            }
        }

        private DateTime end;

        public DateTime End
        {
            get => end;
            set
            {
                end = value;
                messagePagesCreator.End = value;
                chartPagesCreator.End = value;
            }
        }

        public TimeSpan Step
        {
            get => chartPagesCreator.Step;
            set => chartPagesCreator.Step = value;
        }

        public bool WithCharts { get; set; }
        public bool WithEvents { get; set; }

        public string GetReportDefaultFileName()
        {
            // The name joins deposit, cluster, well and today's date as dd.MM.yy.
            var result = $"saub_report_{info.Deposit}_{info.Cluster}_{info.Well}_{DateTime.Now:dd.MM.yy}.pdf";
            // Each character not allowed in file names becomes '_', so a '/' in a well name turns
            // into '_'.
            return Path.GetInvalidFileNameChars().Aggregate(result, (current, c) => current.Replace(c, '_'));
        }

        public float Progress { get; private set; }

        public string CurrentOperation { get; private set; }

        public event EventHandler<(float Progress, string CurrentOperation)>? OnProgress;

        public void Make(string fileName)
        {
            OnProgressInvoke(0.0f, "Запуск формирования");
            var dir = Path.GetDirectoryName(fileName);
            // A bare file name gives an empty directory, which is left alone. A missing directory
            // is created.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var info = dataSource.GetWellInfo();
            // The total page count is computed before any page is written, so the handler can
            // report progress against it.
            var pdfEventHandler = new PdfDocumentEventHandler(OnProgressInvoke)
            {
                TotalPagesCount = GetPagesCount(),
            };

            using var pdfDoc = new PdfDocument(new PdfWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write)));
            var style = CreateReportStyle();
            // The font and base style must reach the creators before their AddPages calls below.
            chartPagesCreator.FontBase = style.FontBase;
            dayDepthCreator.FontBase = style.FontBase;
            messagePagesCreator.StyleBase = chartPagesCreator.StyleBase = style.StyleBase;
            pdfDoc.AddFont(style.FontBase);
            pdfDoc.SetDefaultPageSize(iText.Kernel.Geom.PageSize.A4);

            pdfDoc.AddEventHandler(PdfDocumentEvent.START_PAGE, pdfEventHandler);

            document = new Document(pdfDoc);
            document.SetFont(style.FontBase);

            // титульная страница
            OnProgressInvoke(1, "Формируется титульная страница.");
            var titlePageCreator = new TitlePageCreator(info)
            {
                StyleBase = style.StyleBase,
                StyleH1 = style.StyleH1,
                Begin = Begin,
                End = End,
                Logo = new Image(ImageDataFactory.Create(GetResourceFile("logo.jpg"))),
                WithCharts = WithCharts,
                WithEvents = WithEvents,
            };
            titlePageCreator.AddPages(document);

            if (WithEvents)
            {
                OnProgressInvoke(2, "Формируется страница сообщений.");
                messagePagesCreator.AddPages(document);
            }

            if (WithCharts)
            {
                OnProgressInvoke(50, "Формируется страница графиков.");
                dayDepthCreator.AddPages(document);
                // Forces the chart pages to begin on a fresh page after the depth pages.
                document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
                chartPagesCreator.AddPages(document);
            }

            OnProgressInvoke(98, "Сохранение.");
            document.Close();

            OnProgressInvoke(100, "Отчет успешно сформирован");
        }

        private static PdfReprtStyle CreateReportStyle()
        {
            var fontFileName = "Roboto-Light.ttf";
            var fontSize = 9;
            // The font is force-embedded with CP1251 encoding so Cyrillic text renders from the
            // bundled file.
            var fontBase = PdfFontFactory.CreateFont(GetResourceFile(fontFileName), iText.IO.Font.PdfEncodings.CP1251, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            return new PdfReprtStyle
            {
                FontBase = fontBase,
                StyleBase = new Style().SetFont(fontBase)
                    .SetFontSize(fontSize)
                    .SetFontColor(iText.Kernel.Colors.ColorConstants.BLACK),
                StyleH1 = new Style().SetFont(fontBase)
                    .SetFontSize(15)
                    .SetTextAlignment(TextAlignment.CENTER)
                    .SetFontColor(iText.Kernel.Colors.ColorConstants.BLACK),
            };
        }

        /// <summary>
        /// The properties are updated before the event fires, so a handler reading Progress or
        /// CurrentOperation sees the new values.
        /// </summary>
        private void OnProgressInvoke(float progress, string operation)
        {
            Progress = progress;
            CurrentOperation = operation;
            OnProgress?.Invoke(this, (progress, operation));
        }

        public int GetPagesCount()
        {
            // One page is counted for the title page.
            var result = 1;
            if (WithCharts) result += dayDepthCreator.GetPagesCount() + chartPagesCreator.GetPagesCount();
            if (WithEvents) result += messagePagesCreator.GetPagesCount();
            return result;
        }

        /// <summary>
        /// Looks for Resources/&lt;name&gt; next to the assembly first, then for the embedded
        /// resource "DrateZa.Resources.&lt;name&gt;". Throws ArgumentException if neither exists.
        /// </summary>
        public static byte[] GetResourceFile(string resName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var localPath = Path.Combine(Path.GetDirectoryName(assembly.Location), "Resources", resName);
            if (File.Exists(localPath)) return File.ReadAllBytes(localPath);

            var rscName = "DrateZa.Resources." + resName;
            using var stream = assembly.GetManifestResourceStream(rscName);
            if (stream == null) throw new ArgumentException("dll doesn't contain \"" + resName + "\" in embedded resources", nameof(resName));
            var bytes = new byte[stream.Length];
            stream.Read(bytes);
            return bytes;
        }
    }
}
