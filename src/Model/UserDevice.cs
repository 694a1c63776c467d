/*
 * Links one user to one device, holding both whole objects plus a free-text SpreadField.
 */
using System;

namespace ServerTestModel
{
    /// <summary>
    /// 用户设备
    /// </summary>
    public class UserDevice
    {
        public int ID { get; set; }
        public UserInfo User { get; set; }
        public DeviceInfo Device { get; set; }
        public string SpreadField { get; set; }
    }
}
