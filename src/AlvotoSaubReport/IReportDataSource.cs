using System;
using System.Collections.Generic;

namespace AlvotoSaubReport.Model
{
    /// <summary>
    /// The report's data, handed in by the caller. Rows come with begin &lt;= Date &lt; end, in date order.
    /// </summary>
    public interface IReportDataSource
    {
        WellInfoReport GetWellInfo();
        IEnumerable<DataSaubReport> GetDataSaubItems(DateTime begin, DateTime end);
        IEnumerable<MessageReport> GetMessages(DateTime begin, DateTime end);
        AnalyzeResult Analyze();
    }
}
