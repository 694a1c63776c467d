/*
 * Sets up the database the tests run against and the helpers that fill it. The collection fixture
 * is built once, before any test in the Database collection runs. It starts a server in this
 * process from the ServerTest.sql script and points the connection string variable at it. Make
 * then inserts rows through the DAL classes and returns the model objects with their new IDs
 * stored, so tests can compare them with what the DAL reads back.
 */
using System;
using System.IO;
using ServerTestModel;
using Xunit;

namespace ServerTestDAL.Tests
{
    /// <summary>
    /// 在进程内启动 SQL Server 替身（任取空闲端口），并在 DBHelper 第一次使用前把 SERVERTEST_CONNSTR 指向它
    /// </summary>
    public class StandInFixture
    {
        public StandInFixture()
        {
            // Port 0 lets Start choose the port, and its return value is the port actually used.
            // The script is looked up beside the test binaries.
            int port = SqlServer.Program.Start(0, Path.Combine(AppContext.BaseDirectory, "ServerTest.sql"));
            Environment.SetEnvironmentVariable("SERVERTEST_CONNSTR", "server=127.0.0.1," + port + ";database=ServerTest;uid=sa;pwd=x");
        }
    }

    /// <summary>
    /// 所有测试共用一个替身，并依次运行（DBHelper 只有一个连接）
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<StandInFixture>
    {
    }

    /// <summary>
    /// 通过 DAL 写入测试用的行，每行带上自己的值
    /// </summary>
    static class Make
    {
        /// <summary>
        /// Takes the first 12 of the 32 hex digits of a new GUID, a short value unique enough to
        /// tell one test's rows from another's.
        /// </summary>
        public static string Tag()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public static RoleInfo Role(string desc, int disCount)
        {
            // RoleName gets a tag, so repeated calls with the same desc still make distinct names.
            RoleInfo role = new RoleInfo { RoleName = Tag(), RoleDesc = desc, DisCount = disCount, IsDelete = false };
            role.RoleId = RoleInfoDAL.AddRoleInfo(role);
            return role;
        }

        public static SysFun Node(string name, int parentNodeId, int displayOrder)
        {
            // The tag keeps each node's NodeURL distinct even when names and orders repeat.
            SysFun node = new SysFun { DisplayName = name, NodeURL = "Page/" + Tag() + ".aspx", DisplayOrder = displayOrder, ParentNodeId = parentNodeId };
            node.NodeId = SysFunDAL.AddSysFun(node);
            return node;
        }

        public static RoleRight Right(RoleInfo role, SysFun node)
        {
            RoleRight right = new RoleRight { Role = role, Node = node };
            right.RoleRightId = RoleRightDAL.AddRoleRight(right);
            return right;
        }

        public static DeviceInfo Device(string type, int state)
        {
            // Most fields are derived from state, for example state 2 gives DevicePwd pwd2 and
            // VersionInfo v2, while DeviceID is a fresh tag. The nullable fields get non-null
            // values so tests have something to clear.
            DeviceInfo device = new DeviceInfo
            {
                MAC = "00-11-22-33-44-" + state, IP = "127.0.0." + state, DeviceID = Tag(), DevicePwd = "pwd" + state, DeviceType = type,
                VersionInfo = "v" + state, DeviceState = state, InPutStatus = 1, InRelayStatus = 0, ProbeIndex = state, LimitTemp = 30.5, LowerTemp = -2.25
            };
            device.ID = DeviceInfoDAL.AddDeviceInfo(device);
            return device;
        }

        public static ProbeInfo Probe(DeviceInfo device, string type, int state)
        {
            // Temp and Calibrate start non-null, so setting them to null later is an actual
            // change.
            ProbeInfo probe = new ProbeInfo { ProbeId = Tag(), ProbeName = "探头" + state, ProbeType = type, ProbeState = state, Temp = 4.5, Calibrate = 0.25, Device = device };
            probe.ID = ProbeInfoDAL.AddProbeInfo(probe);
            return probe;
        }

        public static UserInfo User(RoleInfo role, string company, int state)
        {
            UserInfo user = new UserInfo
            {
                LoginID = Tag(), LoginPwd = "pwd", UserName = "张三", CompanyName = company, Email = "a@example.com", Loginstate = 1, UserState = state,
                Gender = true, IsDelete = false, UserRole = role, BeginTime = new DateTime(2026, 1, 2, 8, 30, 0), EndTime = new DateTime(2026, 12, 31, 18, 0, 0)
            };
            // The returned identity is stored back, so the object matches the saved row when
            // compared later.
            user.UserID = UserInfoDAL.AddUserInfo(user);
            return user;
        }

        public static UserDevice UserDevice(UserInfo user, DeviceInfo device, string spreadField)
        {
            UserDevice userDevice = new UserDevice { User = user, Device = device, SpreadField = spreadField };
            userDevice.ID = UserDeviceDAL.AddUserDevice(userDevice);
            return userDevice;
        }
    }
}
