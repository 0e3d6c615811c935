using System;

namespace AlvotoSaubReport
{
    /// <summary>
    /// What a caller uses of a report generator: the period and the sections, then the page count,
    /// the default file name and the writing of the file, with its progress.
    /// </summary>
    public interface IReportGenerator
    {
        DateTime Begin { get; set; }
        DateTime End { get; set; }
        TimeSpan Step { get; set; }
        bool WithCharts { get; set; }
        bool WithEvents { get; set; }
        float Progress { get; }
        string CurrentOperation { get; }
        event EventHandler<(float Progress, string CurrentOperation)> OnProgress;
        string GetReportDefaultFileName();
        int GetPagesCount();
        void Make(string fileName);
    }
}
