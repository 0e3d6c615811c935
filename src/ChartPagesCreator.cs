/*
 * Draws the chart section of the report: the span from Begin to End is cut into slices of Step
 * times TimeStepsPerPage, and one shared Chart draws each slice onto the document's last page. A
 * slice that is drawn then gets a header with its time span, a page-number footer and, on a new
 * calendar day, a day bookmark nested under the section bookmark. The constructor builds the chart
 * once, with four value areas, the mode colors for its header, a grid and a well-depth table
 * series, so the public properties only choose the range, the slice length and the font.
 * GetPagesCount estimates the page total from the data source's own date range.
 */
using AlvotoSaubReport.Model;
using DrateZa.Chart;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrateZa
{
    internal class ChartPagesCreator : PagesCreatorBase
    {
        /// <summary>
        /// One chart, built in the constructor, draws every slice; between pages only the time
        /// window passed to Draw changes.
        /// </summary>
        private readonly Chart.Chart chart;
        private readonly IReportDataSource dataSource;

        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
        public TimeSpan Step { get; set; }
        public int TimeStepsPerPage { get; set; }
        /// <summary>
        /// The setter passes the font only to the chart and its table series; the areas keep the
        /// font that was read from the chart when MakeAreas ran in the constructor.
        /// </summary>
        public PdfFont FontBase
        {
            get => chart.FontBase;
            set
            {
                chart.FontBase = value;
                chart.TableSeries.FontBase = value;
            }
        }

        /// <summary>
        /// Length of one page's slice; for example, a Step of 1 minute and 60 TimeStepsPerPage give
        /// one hour per page.
        /// </summary>
        private TimeSpan TimePerPage => Step * TimeStepsPerPage;

        public ChartPagesCreator(IReportDataSource dataSource) : base()
        {
            chart = new Chart.Chart(dataSource);
            // MakeAreas runs after chart is assigned because the area builders read FontBase, and
            // FontBase reads chart.FontBase.
            chart.Areas = MakeAreas();
            // Each header mode pairs a mode number with its label and an RGB fill; the numbers
            // jump from 6 to 10.
            chart.HeaderModes = new List<ModeParams>
            {
                new ModeParams(0, "ручной", 240, 240, 240),
                new ModeParams(1, "РОТОР", 255, 245, 203),
                new ModeParams(2, "ПРОРАБОТКА", 229, 255, 255),
                new ModeParams(3, "СЛАЙД", 187, 225, 187),
                new ModeParams(4, "СПУСК СПО", 188, 191, 224),
                new ModeParams(5, "ПОДЪЕМ СПО", 214, 188, 224),
                new ModeParams(6, "ПОДЪЕМ С ПРОРАБОТКОЙ", 234, 200, 159),
                new ModeParams(10, "БЛОКИРОВКА", 251, 178, 177),
            };
            // This grid is a separate object from the one the areas share in MakeAreas, though it
            // has the same color and the same 6 by 65 counts; the table series copies its color
            // and step count.
            chart.Grid = new Chart.Grid
            {
                Color = new iText.Kernel.Colors.DeviceRgb(180, 180, 180),
                HCount = 6,
                VCount = 65,
            };
            // The table series gets one step per vertical grid division, 65, and shows well depth
            // converted to float.
            chart.TableSeries = new TableSeries
            {
                Color = chart.Grid.Color,
                FontBase = FontBase,
                StepsCount = chart.Grid.VCount,
                Accessor = (a) => (float)a.WellDepth,
            };
            HeaderPrefix = "Раздел \"графики\"";
            this.dataSource = dataSource;
        }

        public override int GetPagesCount()
        {
            // Uses the whole data range reported by Analyze rather than Begin and End, so the
            // result can differ from the number of pages AddPages draws.
            var analyzeResult = dataSource.Analyze();
            var totalTime = analyzeResult.MaxDate - analyzeResult.MinDate;
            // The fractional page count is rounded up: 25 hours of data over one-hour pages gives
            // 25, and 25.5 hours gives 26.
            int graphsPageCount = (int)Math.Ceiling(1.0 * totalTime / TimePerPage);

            return graphsPageCount;
        }

        public override void AddPages(Document document)
        {
            // Top-level section bookmark, pointing at the page that is last when AddPages starts;
            // the day bookmarks are nested under it.
            var outline = MakeBookmarkOnCurrentPage("Графики", document, document.GetPdfDocument().GetOutlines(false));

            // Set one day before Begin so that the first drawn slice always has a different date
            // and gets a day bookmark.
            var lastOutlineDay = Begin.AddDays(-1);
            // Each slice covers stepBegin up to stepBegin plus TimePerPage; the last slice may end
            // past End, and its header then shows that later end.
            for (var stepBegin = Begin; stepBegin < End; stepBegin += TimePerPage)
            {
                var begin = stepBegin;
                var end = stepBegin + TimePerPage;

                // Draws on whatever page is last; when Draw returns false nothing else is added,
                // so the next slice tries the same page.
                var canvas = new PdfCanvas(document.GetPdfDocument().GetLastPage());
                if (chart.Draw(canvas, stepBegin, TimePerPage))
                {
                    // Only the first drawn slice of each calendar day gets a bookmark, placed
                    // under the section bookmark.
                    if (lastOutlineDay.Date != begin.Date)
                    {
                        lastOutlineDay = begin;
                        MakeBookmarkOnCurrentPage(begin.ToString("dd.MM.yyyy"), document, outline);
                    }
                    AddHeader(document, $" c {begin:dd.MM.yy HH:mm} по {end:dd.MM.yy HH:mm}");
                    // The page count equals this page's number because this page is still the last
                    // one.
                    AddFooter(document, $"{document.GetPdfDocument().GetNumberOfPages()}", TextAlignment.RIGHT);

                    // No break when no later slice has data, so no empty trailing page is created.
                    if (stepBegin + TimePerPage < End && dataSource.GetDataSaubItems(stepBegin + TimePerPage, End).Any())
                    {
                        // The break itself creates the new page, and the next iteration builds its
                        // canvas on that page.
                        document.Add(new AreaBreak(AreaBreakType.NEXT_PAGE));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the four value areas, each with its scale fixed at zero below and all sharing one
        /// grid object; every line series reads its value from a data item through its Accessor.
        /// </summary>
        private List<Area> MakeAreas()
        {
            var commonGrid = new Chart.Grid
            {
                Color = new iText.Kernel.Colors.DeviceRgb(180, 180, 180),
                HCount = 6,
                VCount = 65,
            };
            var areas = new List<Area>
            {
                new Area
                {
                    // The same grid object is used in all four areas, so any change to it affects
                    // every area.
                    Grid = commonGrid,
                    IsMinValueFixed = true, MinValue = 0,
                    FontBase = FontBase,
                    Series = new List<ISeries>{
                        new LineSeries
                            {
                                // Rotor torque and block position share this area's single
                                // zero-based scale.
                                Accessor = (a) => a.RotorTorque,
                                Color = new iText.Kernel.Colors.DeviceRgb(2, 73, 160),
                                Title = "Момент на роторе",
                            },
                        new LineSeries
                            {
                                Accessor = (a) => a.BlockPosition,
                                Color = new iText.Kernel.Colors.DeviceRgb(0, 0, 0),
                                Title = "Высота таль-блока",
                            },
                    }
                },
                new Area
                {
                    Grid = commonGrid,
                    IsMinValueFixed = true, MinValue = 0,
                    MaxValue = 240, IsMaxValueLimited = true,
                    FontBase = FontBase,
                    Series = new List<ISeries>{ new LineSeries
                        {
                            // This is the only area with a capped maximum: its scale stops at 240
                            // whatever the block speed values are.
                            Accessor = (a) => a.BlockSpeed,
                            Color = new iText.Kernel.Colors.DeviceRgb(0, 178, 0),
                            Title = "Скорость бурения",
                        },
                    }
                },
                new Area
                {
                    Grid = commonGrid,
                    IsMinValueFixed = true, MinValue = 0,
                    FontBase = FontBase,
                    Series = new List<ISeries>
                    {
                        new LineSeries
                            {
                                // Four series share this area's single scale, which starts at
                                // zero.
                                Accessor = (a) => a.HookWeight,
                                Color = new iText.Kernel.Colors.DeviceRgb(0, 255, 255),
                                Title = "Вес на крюке",
                            },
                        new LineSeries
                            {
                                Accessor = (a) => a.AxialLoad,
                                Color = new iText.Kernel.Colors.DeviceRgb(0, 0, 255),
                                Title = "Осевая нагрузка",
                            },
                        new LineSeries
                            {
                                Accessor = (a) => a.Flow,
                                Color = new iText.Kernel.Colors.DeviceRgb(255, 0, 255),
                                Title = "Расход",
                            },
                        new LineSeries
                            {
                                Accessor = (a) => a.RotorSpeed,
                                Color = new iText.Kernel.Colors.DeviceRgb(255, 0, 0),
                                Title = "Обороты ротора",
                            },
                    }
                },
                new Area
                {
                    Grid = commonGrid,
                    IsMinValueFixed = true, MinValue = 0,
                    FontBase = FontBase,
                    Series = new List<ISeries>{
                        new LineSeries
                            {
                                // The three pressure series share one zero-based scale.
                                Accessor = (a) => a.Pressure,
                                Color = new iText.Kernel.Colors.DeviceRgb(178, 0, 0),
                                Title = "Рабочее давление",
                            },
                        new LineSeries
                            {
                                Accessor = (a) => a.PressureSp,
                                Color = new iText.Kernel.Colors.DeviceRgb(208, 108, 0),
                                Title = "Заданное давление",
                            },
                        new LineSeries
                            {
                                Accessor = (a) => a.PressureSpDevelop,
                                Color = new iText.Kernel.Colors.DeviceRgb(255, 255, 0),
                                Title = "Давление в прораб",
                            },
                    }
                },
            };
            return areas;
        }
    }

}
