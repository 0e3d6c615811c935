/*
 * Runs the report from the command line: it reads a JSON file into ReportFile, wraps that in
 * JsonDataSource as the generator's data, and copies the period and section flags onto a
 * PdfReprotGenerator. It then prints the page count and writes the PDF, printing each progress
 * event as it comes. JsonDataSource answers the generator by filtering lists held in memory, so
 * the file is read only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using AlvotoSaubReport;
using AlvotoSaubReport.Model;

namespace DrateZa.Example
{
    /// <summary>
    /// The caller's part: reads the report's period, sections and data from a JSON file and makes
    /// the report. Usage: example DATA.json [OUT.pdf]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: example DATA.json [OUT.pdf]");
                // Exit code 2 means the data file argument is missing; 0 is returned once the file
                // is written.
                return 2;
            }

            var file = JsonSerializer.Deserialize<ReportFile>(File.ReadAllText(args[0]));
            IReportGenerator generator = new PdfReprotGenerator(new JsonDataSource(file))
            {
                Begin = file.Begin,
                End = file.End,
                Step = file.Step,
                WithCharts = file.WithCharts,
                WithEvents = file.WithEvents,
            };
            Console.WriteLine($"Pages: {generator.GetPagesCount()}");
            // This handler is attached after GetPagesCount, so only progress raised later, such as
            // by Make, is printed. A progress of 12.5 prints right-aligned in seven characters as
            // "   12.5".
            generator.OnProgress += (sender, e) => Console.WriteLine($"{e.Progress,7:0.##} {e.CurrentOperation}");

            var fileName = args.Length > 1 ? args[1] : generator.GetReportDefaultFileName();
            generator.Make(fileName);
            Console.WriteLine($"Written: {Path.GetFullPath(fileName)}");
            return 0;
        }
    }

    class ReportFile
    {
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }
        public TimeSpan Step { get; set; }
        public bool WithCharts { get; set; }
        public bool WithEvents { get; set; }
        public WellInfoReport Well { get; set; }
        /// <summary>
        /// Both lists start empty, so a file without the Data or Messages key still gives empty
        /// lists to the filters and to Analyze.
        /// </summary>
        public List<DataSaubReport> Data { get; set; } = new List<DataSaubReport>();
        public List<MessageReport> Messages { get; set; } = new List<MessageReport>();
    }

    /// <summary>The rows of the file with begin &lt;= Date &lt; end, in date order.</summary>
    class JsonDataSource : IReportDataSource
    {
        private readonly ReportFile file;

        public JsonDataSource(ReportFile file)
        {
            this.file = file;
        }

        public WellInfoReport GetWellInfo() => file.Well;

        public IEnumerable<DataSaubReport> GetDataSaubItems(DateTime begin, DateTime end) =>
            file.Data.Where(d => d.Date >= begin && d.Date < end).OrderBy(d => d.Date);

        public IEnumerable<MessageReport> GetMessages(DateTime begin, DateTime end) =>
            file.Messages.Where(m => m.Date >= begin && m.Date < end).OrderBy(m => m.Date);

        /// <summary>
        /// DefaultIfEmpty keeps Min and Max from throwing when there are no rows; both dates are
        /// then default(DateTime), that is DateTime.MinValue.
        /// </summary>
        public AnalyzeResult Analyze() => new AnalyzeResult
        {
            MinDate = file.Data.Select(d => d.Date).DefaultIfEmpty().Min(),
            MaxDate = file.Data.Select(d => d.Date).DefaultIfEmpty().Max(),
        };
    }
}
