/*
 * Plain data holder for one device row, read and written by DeviceInfoDAL. ID is set from the
 * value AddDeviceInfo returns. InPutStatus, InRelayStatus, ProbeIndex, LimitTemp and LowerTemp are
 * nullable and may hold no value.
 */
using System;

namespace ServerTestModel
{
    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceInfo
    {
        public int ID { get; set; }
        public string MAC { get; set; }
        public string IP { get; set; }
        public string DeviceID { get; set; }
        public string DevicePwd { get; set; }
        public string DeviceType { get; set; }
        public string VersionInfo { get; set; }
        public int DeviceState { get; set; }
        public int? InPutStatus { get; set; }
        public int? InRelayStatus { get; set; }
        public int? ProbeIndex { get; set; }
        public double? LimitTemp { get; set; }
        public double? LowerTemp { get; set; }
    }
}
