/*
 * Holds one probe's values. Device refers to the whole DeviceInfo the probe belongs to, not just
 * its id, and Temp and Calibrate may be empty.
 */
using System;

namespace ServerTestModel
{
    /// <summary>
    /// 探头信息
    /// </summary>
    public class ProbeInfo
    {
        public int ID { get; set; }
        public string ProbeId { get; set; }
        public string ProbeName { get; set; }
        public string ProbeType { get; set; }
        public int ProbeState { get; set; }
        public double? Temp { get; set; }
        public double? Calibrate { get; set; }
        public DeviceInfo Device { get; set; }
    }
}
