/*
 * The well's identifying names, drilling start date and a time zone id, as GetWellInfo returns
 * them.
 */
using System;

namespace AlvotoSaubReport.Model
{
    public class WellInfoReport
    {
        public string Customer { get; set; }
        public string Deposit { get; set; }
        public string Cluster { get; set; }
        public string Well { get; set; }
        public DateTime DrillingStartDate { get; set; }
        public string TimeZoneId { get; set; }
    }
}
