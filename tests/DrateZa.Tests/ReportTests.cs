/*
 * Tests the PDF report generator end to end: an in-memory Source feeds a generator set to a
 * three-hour, one-minute-step period from T0. Make writes the PDF to a temp file, and PdfPig
 * reopens its bytes so tests can check page counts, text, drawn paths and bookmarks. Each test
 * builds its own Source, so only T0 and the Resources folder beside the assembly are shared.
 * Further tests cover progress events, page-count prediction, default file names, resource lookup
 * and NiceNumber rounding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlvotoSaubReport.Model;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Outline;
using Xunit;
using PdfPigDocument = UglyToad.PdfPig.PdfDocument;

namespace DrateZa.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// 22:00 puts midnight two hours into the three-hour period, which is where the two day
        /// bookmarks in the event and chart tests come from.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2024, 3, 1, 22, 0, 0);

        /// <summary>The caller's data, in memory: rows with begin &lt;= Date &lt; end, in date order.</summary>
        class Source : IReportDataSource
        {
            public readonly List<DataSaubReport> Data = new List<DataSaubReport>();
            public readonly List<MessageReport> Messages = new List<MessageReport>();
            /// <summary>
            /// Settable so the file-name test can put a slash into the cluster.
            /// </summary>
            public string Cluster = "12";
            /// <summary>A read of the rows up to this time fails, as on a lost connection.</summary>
            public DateTime? LostAt;

            public WellInfoReport GetWellInfo() => new WellInfoReport
            {
                Customer = "Заказчик-1", Deposit = "Южное", Cluster = Cluster, Well = "1203",
                DrillingStartDate = T0.AddDays(-10), TimeZoneId = "UTC",
            };

            /// <summary>
            /// Throws only when end equals LostAt exactly, so just the read ending at that time
            /// fails and every other range still returns rows.
            /// </summary>
            public IEnumerable<DataSaubReport> GetDataSaubItems(DateTime begin, DateTime end) =>
                end == LostAt ? throw new IOException("Connection lost") : Data.Where(d => d.Date >= begin && d.Date < end);

            public IEnumerable<MessageReport> GetMessages(DateTime begin, DateTime end) =>
                Messages.Where(m => m.Date >= begin && m.Date < end);

            /// <summary>
            /// DefaultIfEmpty makes an empty Data give DateTime.MinValue for both bounds instead of
            /// Min and Max throwing on an empty sequence.
            /// </summary>
            public AnalyzeResult Analyze() =>
                new AnalyzeResult { MinDate = Data.Select(d => d.Date).DefaultIfEmpty().Min(), MaxDate = Data.Select(d => d.Date).DefaultIfEmpty().Max() };

            /// <summary>A row a minute from T0 + from minutes, the depth rising by 1 a row.</summary>
            public Source AddRows(int from, int count)
            {
                // Mode is i / 20 % 4, so rows 0-19 are mode 0, 20-39 mode 1, 40-59 mode 2, 60-79
                // mode 3, and row 80 is mode 0 again; depth 1000 + i makes row 63 depth 1063.
                for (var i = from; i < from + count; i++)
                    Data.Add(new DataSaubReport
                    {
                        Id = i + 1, Date = T0.AddMinutes(i), Mode = i / 20 % 4, WellDepth = 1000 + i,
                        RotorTorque = 10 + i % 7, BlockPosition = i % 25, BlockSpeed = 50, HookWeight = 80,
                        AxialLoad = 5, Flow = 30, RotorSpeed = 60, Pressure = 90, PressureSp = 100, PressureSpDevelop = 80,
                    });
                // Returns the same source so AddRows and AddMessages calls can be chained.
                return this;
            }

            public Source AddMessages(int count, int everyMinutes)
            {
                // Message 0 is dated T0 itself, which the begin-inclusive filter in GetMessages
                // keeps.
                for (var i = 0; i < count; i++)
                    Messages.Add(new MessageReport { Date = T0.AddMinutes(i * everyMinutes), Text = $"Сообщение {i}", User = "Иванов" });
                return this;
            }
        }

        /// <summary>
        /// Begin to End is 180 one-minute steps; the chart tests read it as three 64-minute slices
        /// covering 192 minutes.
        /// </summary>
        static PdfReprotGenerator Generator(Source source, bool withCharts, bool withEvents) =>
            new PdfReprotGenerator(source)
            {
                Begin = T0, End = T0.AddHours(3), Step = TimeSpan.FromMinutes(1),
                WithCharts = withCharts, WithEvents = withEvents,
            };

        static PdfPigDocument Make(PdfReprotGenerator generator)
        {
            // A new GUID per call keeps reports from different tests from sharing a file.
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            generator.Make(fileName);
            // The caller disposes the returned document, hence the using in each test.
            return PdfPigDocument.Open(File.ReadAllBytes(fileName));
        }

        /// <summary>
        /// With no outline an empty list comes back, so the title assertions fail on content rather
        /// than on null.
        /// </summary>
        static IReadOnlyList<BookmarkNode> Bookmarks(PdfPigDocument document) =>
            document.TryGetBookmarks(out var bookmarks) ? bookmarks.Roots : new List<BookmarkNode>();

        static string[] Titles(IEnumerable<BookmarkNode> nodes) => nodes.Select(n => n.Title).ToArray();

        [Fact]
        public void TitlePageAloneHoldsWellAndPeriod()
        {
            using var pdf = Make(Generator(new Source(), false, false));

            // With no sections switched on, only the title page is written.
            Assert.Equal(1, pdf.NumberOfPages);
            var text = pdf.GetPage(1).Text;
            foreach (var expected in new[] { "Заказчик-1", "Южное", "Куст: 12", "1203", "01.03.2024 22:00", "02.03.2024 01:00" })
                Assert.Contains(expected, text);
            Assert.Equal(new[] { "Титульный лист" }, Titles(Bookmarks(pdf)));
        }

        [Fact]
        public void EventLogHas27RowsAPageAndADayBookmarkPerDay()
        {
            // 30 messages, every 5 minutes from 22:00: the last six fall on the next day.
            using var pdf = Make(Generator(new Source().AddMessages(30, 5), false, true));

            // Title page plus two event pages: 27 rows on the first and the remaining 3 on the
            // second.
            Assert.Equal(3, pdf.NumberOfPages);
            // Each message text is "Сообщение N", so counting that word counts table rows.
            int Rows(int page) => pdf.GetPage(page).GetWords().Count(w => w.Text == "Сообщение");
            Assert.Equal(27, Rows(2));
            Assert.Equal(3, Rows(3));
            // The section header is checked on the continuation page.
            Assert.Contains("Раздел \"События\"", pdf.GetPage(3).Text);
            var events = Bookmarks(pdf).Single(b => b.Title == "Сообщения");
            Assert.Equal(new[] { "01.03.2024", "02.03.2024" }, Titles(events.Children));
        }

        [Fact]
        public void EventLogWithNoMessagesInThePeriodIsLeftOut()
        {
            var source = new Source();
            // One hour before Begin, so GetMessages filters it out and the section has nothing to
            // show.
            source.Messages.Add(new MessageReport { Date = T0.AddHours(-1), Text = "До периода" });

            using var pdf = Make(Generator(source, false, true));

            Assert.Equal(1, pdf.NumberOfPages);
            Assert.Equal(new[] { "Титульный лист" }, Titles(Bookmarks(pdf)));
        }

        [Fact]
        public void ChartsHaveAPagePerSliceWithLegendAndDayBookmarks()
        {
            // Three hours from 22:00 make three 64-minute slices, the last one past midnight.
            using var pdf = Make(Generator(new Source().AddRows(0, 180), true, false));

            // Title, well-depth page, then one page for each of the three slices.
            Assert.Equal(5, pdf.NumberOfPages);
            // Rows change mode every 20 minutes: four mode bands on the first slice.
            Assert.Equal(4, pdf.GetPage(3).Paths.Count(p => p.IsFilled && !p.IsStroked));
            var text = pdf.GetPage(3).Text;
            // 23:04 is 22:00 plus 64 minutes, and 1063.0 is the depth of row 63, the last row in
            // that slice.
            foreach (var expected in new[] { "Раздел \"графики\"", "c 01.03.24 22:00 по 01.03.24 23:04", "РОТОР", "Момент на роторе", "1063.0" })
                Assert.Contains(expected, text);
            var charts = (DocumentBookmarkNode)Bookmarks(pdf).Single(b => b.Title == "Графики");
            // The section bookmark points at the first slice page, not at the depth page on page
            // 2.
            Assert.Equal(3, charts.PageNumber);
            Assert.Equal(new[] { "01.03.2024", "02.03.2024" }, Titles(charts.Children));
        }

        [Fact]
        public void ChartSliceWithNoDataMakesNoPage()
        {
            // Rows in the first and third slices only.
            var source = new Source().AddRows(0, 64).AddRows(128, 52);

            using var pdf = Make(Generator(source, true, false));

            // Title, depth page and two slice pages; page 4 is the third slice, 00:08 and 01:12
            // being 128 and 192 minutes after 22:00.
            Assert.Equal(4, pdf.NumberOfPages);
            Assert.Contains("c 02.03.24 00:08 по 02.03.24 01:12", pdf.GetPage(4).Text);

            // A slice whose read fails fails the report, not just that page.
            source.LostAt = T0.AddMinutes(128);
            // LostAt at 128 minutes fails the read that ends there, and the exception comes out of
            // Make.
            Assert.Throws<IOException>(() => Make(Generator(source, true, false)));
        }

        [Fact]
        public void WellDepthPageDrawsTheDepthOverTheWholeSpan()
        {
            using var pdf = Make(Generator(new Source().AddRows(0, 180), true, false));

            // The depth line is the one path of width 1; its middle row is drawn half way down.
            var line = pdf.GetPage(2).Paths.Single(p => p.IsStroked && p.LineWidth == 1);
            var points = line.SelectMany(s => s.Commands).OfType<PdfSubpath.Line>().Select(l => l.To).ToList();
            Assert.InRange(points[points.Count / 2].Y, 842 * 0.4, 842 * 0.6);
            Assert.DoesNotContain("Раздел", pdf.GetPage(2).Text);

            // With no data at all the page is left empty.
            using var empty = Make(Generator(new Source(), true, false));
            // The Графики bookmark is still written when Source has no rows.
            Assert.Contains("Графики", Titles(Bookmarks(empty)));
        }

        [Fact]
        public void ProgressRunsFrom0To100WithACallPerPage()
        {
            var generator = Generator(new Source().AddRows(0, 180).AddMessages(30, 5), true, true);
            var calls = new List<(float Progress, string CurrentOperation)>();
            // The event args are a (float, string) tuple and are stored as they come.
            generator.OnProgress += (sender, e) => calls.Add(e);

            using var pdf = Make(generator);

            Assert.Equal((0f, "Запуск формирования"), calls.First());
            Assert.Equal((100f, "Отчет успешно сформирован"), calls.Last());
            // Exactly one "стр." call for each page written.
            Assert.Equal(pdf.NumberOfPages, calls.Count(c => c.CurrentOperation.StartsWith("стр.")));
            Assert.Equal(100f, generator.Progress);
            Assert.Equal("Отчет успешно сформирован", generator.CurrentOperation);
        }

        [Fact]
        public void PagesCountIsTitleAndTheSectionsThatAreOn()
        {
            var generator = Generator(new Source().AddRows(0, 180).AddMessages(30, 5), true, true);

            // 1 title page + 2 event pages + 1 depth page + 3 slice pages = 7.
            Assert.Equal(1 + 2 + 1 + 3, generator.GetPagesCount());
            using var pdf = Make(generator);
            Assert.Equal(generator.GetPagesCount(), pdf.NumberOfPages);
        }

        [Fact]
        public void DefaultFileNameReplacesCharactersNotAllowedInAFileName()
        {
            // The slash in "К/12" must come back as "К_12" in the name.
            var name = Generator(new Source { Cluster = "К/12" }, false, false).GetReportDefaultFileName();

            Assert.StartsWith("saub_report_Южное_К_12_1203_", name);
            Assert.EndsWith(".pdf", name);
        }

        [Fact]
        public void ResourceFileBesideTheAssemblyWinsOverTheEmbeddedOne()
        {
            var embedded = PdfReprotGenerator.GetResourceFile("logo.jpg");
            var folder = Path.Combine(Path.GetDirectoryName(typeof(PdfReprotGenerator).Assembly.Location), "Resources");
            var local = Path.Combine(folder, "logo.jpg");
            Directory.CreateDirectory(folder);
            // Two extra zero bytes make the local copy two bytes longer, so the length alone shows
            // which copy was read.
            File.WriteAllBytes(local, embedded.Concat(new byte[] { 0, 0 }).ToArray());
            try
            {
                Assert.Equal(embedded.Length + 2, PdfReprotGenerator.GetResourceFile("logo.jpg").Length);
            }
            finally
            {
                // Deleting in finally means later lookups of logo.jpg find the embedded copy again
                // even if the assertion fails.
                File.Delete(local);
            }
        }

        [Fact]
        public void ResourceInNeitherPlaceThrowsNamingIt()
        {
            var error = Assert.Throws<ArgumentException>(() => PdfReprotGenerator.GetResourceFile("missing.png"));

            Assert.Contains("missing.png", error.Message);
        }

        [Theory]
        [InlineData(37, false, 35)]
        [InlineData(37, true, 40)]
        [InlineData(0.37, false, 0.35)]
        [InlineData(0.37, true, 0.4)]
        [InlineData(-37, false, -35)]
        [InlineData(-37, true, -40)]
        [InlineData(0, true, 0)]
        public void NiceNumberRoundsToATwentiethOfThePowerOfTenAbove(double value, bool ceil, double expected)
        {
            // The step is a twentieth of the power of ten above the magnitude: 37 gives a step of
            // 5, so 35 floored and 40 ceiled, and 0.37 gives 0.05. For -37, ceil gives -40, so
            // ceil rounds the magnitude up. Nine decimal places absorb floating-point error in
            // cases like 0.35.
            Assert.Equal(expected, value.NiceNumber(ceil), 9);
        }

        [Fact]
        public void MakeCreatesAMissingOutputFolder()
        {
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out", "report.pdf");

            // Neither the GUID folder nor "out" exists beforehand.
            Generator(new Source(), false, false).Make(fileName);

            Assert.True(File.Exists(fileName));
        }
    }
}
