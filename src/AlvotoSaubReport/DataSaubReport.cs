using System;

namespace AlvotoSaubReport.Model
{
    /// <summary>
    /// One row of the drilling parameters. Mode is the operating mode id that ModeParams.Id names.
    /// </summary>
    public class DataSaubReport
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public int? Mode { get; set; }
        public double? WellDepth { get; set; }
        public double? RotorTorque { get; set; }
        public double? BlockPosition { get; set; }
        public double? BlockSpeed { get; set; }
        public double? HookWeight { get; set; }
        public double? AxialLoad { get; set; }
        public double? Flow { get; set; }
        public double? RotorSpeed { get; set; }
        public double? Pressure { get; set; }
        public double? PressureSp { get; set; }
        public double? PressureSpDevelop { get; set; }
    }
}
