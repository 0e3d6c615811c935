using System;

namespace AlvotoSaubReport.Model
{
    /// <summary>
    /// The smallest and largest Date of the data rows.
    /// </summary>
    public class AnalyzeResult
    {
        public DateTime MinDate { get; set; }
        public DateTime MaxDate { get; set; }
    }
}
