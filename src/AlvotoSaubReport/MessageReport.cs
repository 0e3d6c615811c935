/*
 * A dated text with its user, which the data source returns by Date range.
 */
using System;

namespace AlvotoSaubReport.Model
{
    public class MessageReport
    {
        public DateTime Date { get; set; }
        public string Text { get; set; }
        public string User { get; set; }
    }
}
