/*
 * Walks the DAL through a full setup. It adds a role, a menu node and the right that links them, a
 * user holding that role, a device with one probe, and the user-device link. Each returned id is
 * written back into its object so that later rows can refer to it. It then reads the user, the
 * probes, the user devices and the rights back and prints them.
 */
using System;
using ServerTestDAL;
using ServerTestModel;

namespace ServerTestExample
{
    /// <summary>
    /// 示例：通过 DAL 写入一个角色、菜单节点与权限、用户、设备、探头和用户设备，再读回并打印
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            RoleInfo role = new RoleInfo { RoleName = "管理员", RoleDesc = "管理所有设备", DisCount = 1 };
            // The new id must be stored here, before RoleRight and UserInfo use this object,
            // because they refer to the role through it.
            role.RoleId = RoleInfoDAL.AddRoleInfo(role);

            SysFun node = new SysFun { DisplayName = "设备管理", NodeURL = "Device/List.aspx", DisplayOrder = 1, ParentNodeId = 0 };
            node.NodeId = SysFunDAL.AddSysFun(node);
            RoleRightDAL.AddRoleRight(new RoleRight { Role = role, Node = node });

            UserInfo user = new UserInfo
            {
                LoginID = "zhangsan", LoginPwd = "123456", UserName = "张三", CompanyName = "某公司",
                Email = "zhangsan@example.com", Gender = true, UserRole = role,
                BeginTime = new DateTime(2026, 1, 1), EndTime = new DateTime(2026, 12, 31)
            };
            user.UserID = UserInfoDAL.AddUserInfo(user);

            DeviceInfo device = new DeviceInfo
            {
                MAC = "00-1A-2B-3C-4D-5E", IP = "127.0.0.1", DeviceID = "D001", DevicePwd = "pwd",
                DeviceType = "T1", VersionInfo = "1.0", DeviceState = 1, ProbeIndex = 1, LimitTemp = 30.5, LowerTemp = -5
            };
            device.ID = DeviceInfoDAL.AddDeviceInfo(device);
            ProbeInfoDAL.AddProbeInfo(new ProbeInfo { ProbeId = "P001", ProbeName = "冷库一号", ProbeType = "温度", ProbeState = 1, Temp = 4.5, Device = device });
            UserDeviceDAL.AddUserDevice(new UserDevice { User = user, Device = device, SpreadField = "主设备" });

            UserInfo found = UserInfoDAL.GetUserByLoginId("zhangsan");
            Console.WriteLine("用户: {0} {1} 角色: {2} 有效期: {3:yyyy-MM-dd} ~ {4:yyyy-MM-dd}", found.UserID, found.UserName, found.UserRole.RoleName, found.BeginTime, found.EndTime);
            // The filter is raw SQL text built from the device's numeric ID.
            foreach (ProbeInfo probe in ProbeInfoDAL.GetProbeInfoByWhere("DeviceID=" + device.ID))
            {
                Console.WriteLine("探头: {0} {1} 温度: {2} 设备: {3} 上限: {4}", probe.ProbeId, probe.ProbeName, probe.Temp, probe.Device.DeviceID, probe.Device.LimitTemp);
            }
            foreach (UserDevice userDevice in UserDeviceDAL.GetUserDeviceByWhere("UserID=" + user.UserID))
            {
                Console.WriteLine("用户设备: {0} 持有 {1} ({2})", userDevice.User.LoginID, userDevice.Device.DeviceID, userDevice.SpreadField);
            }
            // node.ParentNodeId is 0, so this asks for the role's rights on top-level nodes, which
            // include node.
            foreach (RoleRight right in RoleRightDAL.GetRoleRightByRoleIdAndParentNodeId(role.RoleId, node.ParentNodeId))
            {
                Console.WriteLine("权限: {0} 可访问 {1} ({2})", right.Role.RoleName, right.Node.DisplayName, right.Node.NodeURL);
            }
        }
    }
}
