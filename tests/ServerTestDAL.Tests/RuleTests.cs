/*
 * Exercises rules that all the DAL classes share, using the single database connection of the
 * Database collection. Nullable columns come back null through both update and insert. Lookups of
 * a missing ID give null, while updates and deletes of it give false. Rejected SQL surfaces as
 * SqlException without spoiling later calls, and the connection reopens after Close. The paged
 * where/order queries honour their top, filter and order arguments. Each test builds its own rows
 * through Make and gives them distinct values, so filters pick out only that test's rows among
 * everything earlier tests left behind.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ServerTestModel;
using Xunit;

namespace ServerTestDAL.Tests
{
    /// <summary>
    /// 各 DAL 所依赖的规则与出错路径
    /// </summary>
    [Collection("Database")]
    public class RuleTests
    {
        [Fact]
        public void NullableColumnsGoInAndComeBackNull()
        {
            // Make saves a row with every column filled. Updating with the nullable fields set to
            // null proves null overwrites a stored value, and then inserting the same object
            // proves the insert path writes null too.
            DeviceInfo device = Make.Device("空值", 1);
            device.InPutStatus = device.InRelayStatus = device.ProbeIndex = null;
            device.LimitTemp = device.LowerTemp = null;
            Assert.True(DeviceInfoDAL.UpdateDeviceInfo(device));
            Assert.Equivalent(device, DeviceInfoDAL.GetDeviceInfoByID(device.ID));
            // The insert returns the new ID, which replaces the old one so the read-back checks
            // the freshly inserted row.
            device.ID = DeviceInfoDAL.AddDeviceInfo(device);
            Assert.Equivalent(device, DeviceInfoDAL.GetDeviceInfoByID(device.ID));

            ProbeInfo probe = Make.Probe(device, "空值", 1);
            probe.Temp = probe.Calibrate = null;
            Assert.True(ProbeInfoDAL.UpdateProbeInfo(probe));
            Assert.Equivalent(probe, ProbeInfoDAL.GetProbeInfoByID(probe.ID));
            probe.ID = ProbeInfoDAL.AddProbeInfo(probe);
            Assert.Equivalent(probe, ProbeInfoDAL.GetProbeInfoByID(probe.ID));

            UserInfo user = Make.User(Make.Role("空值", 1), "空值", 1);
            user.BeginTime = user.EndTime = null;
            Assert.True(UserInfoDAL.UpdateUserInfo(user));
            Assert.Equivalent(user, UserInfoDAL.GetUserByID(user.UserID));
            // A fresh LoginID keeps the second user from sharing the first one's login, which is
            // the value GetUserByLoginId looks up.
            user.LoginID = Make.Tag();
            user.UserID = UserInfoDAL.AddUserInfo(user);
            Assert.Equivalent(user, UserInfoDAL.GetUserByID(user.UserID));

            UserDevice userDevice = Make.UserDevice(user, device, "空值");
            userDevice.SpreadField = null;
            Assert.True(UserDeviceDAL.UpdateUserDevice(userDevice));
            Assert.Equivalent(userDevice, UserDeviceDAL.GetUserDeviceByID(userDevice.ID));
            userDevice.ID = UserDeviceDAL.AddUserDevice(userDevice);
            Assert.Equivalent(userDevice, UserDeviceDAL.GetUserDeviceByID(userDevice.ID));
        }

        [Fact]
        public void MissingIdGivesNullAndUpdatingOrDeletingItGivesFalse()
        {
            // -1 is used throughout as an ID that no inserted row carries, and a new tag serves as
            // a name or login that nobody has.
            Assert.Null(DeviceInfoDAL.GetDeviceInfoByID(-1));
            Assert.Null(ProbeInfoDAL.GetProbeInfoByID(-1));
            Assert.Null(RoleInfoDAL.GetRoleById(-1));
            Assert.Null(RoleInfoDAL.GetRoleByRoleName(Make.Tag()));
            Assert.Null(SysFunDAL.GetSysFunByNodeId(-1));
            Assert.Null(RoleRightDAL.GetRoleRightById(-1));
            Assert.Null(UserInfoDAL.GetUserByID(-1));
            Assert.Null(UserInfoDAL.GetUserByLoginId(Make.Tag()));
            Assert.Null(UserDeviceDAL.GetUserDeviceByID(-1));

            // Deletes report false rather than throwing when no row matched.
            Assert.False(DeviceInfoDAL.DeleteDeviceInfo(-1));
            Assert.False(ProbeInfoDAL.DeleteProbeInfo(-1));
            Assert.False(RoleInfoDAL.DeleteRoleName(-1));
            Assert.False(SysFunDAL.DeleteSysFun(-1));
            Assert.False(RoleRightDAL.DeleteRoleRight(-1));
            Assert.False(UserInfoDAL.DeleteUserByID(-1));
            Assert.False(UserDeviceDAL.DeleteUserDevice(-1));

            // Every string field and referenced object is filled, so each update has a value for
            // every field and its false result rests on no row matching ID -1.
            DeviceInfo device = new DeviceInfo { ID = -1, MAC = "", IP = "", DeviceID = "", DevicePwd = "", DeviceType = "", VersionInfo = "" };
            RoleInfo role = new RoleInfo { RoleId = -1, RoleName = "", RoleDesc = "" };
            SysFun node = new SysFun { NodeId = -1, DisplayName = "", NodeURL = "" };
            UserInfo user = new UserInfo { UserID = -1, LoginID = "", LoginPwd = "", UserName = "", CompanyName = "", Email = "", UserRole = role };
            Assert.False(DeviceInfoDAL.UpdateDeviceInfo(device));
            Assert.False(ProbeInfoDAL.UpdateProbeInfo(new ProbeInfo { ID = -1, ProbeId = "", ProbeName = "", ProbeType = "", Device = device }));
            Assert.False(RoleInfoDAL.UpdateRole(role));
            Assert.False(SysFunDAL.UpdateSysFun(node));
            Assert.False(RoleRightDAL.UpdateRoleRight(new RoleRight { RoleRightId = -1, Role = role, Node = node }));
            Assert.False(UserInfoDAL.UpdateUserInfo(user));
            Assert.False(UserDeviceDAL.UpdateUserDevice(new UserDevice { ID = -1, User = user, Device = device }));
        }

        [Fact]
        public void RejectedSqlThrowsSqlExceptionAndTheNextCallWorks()
        {
            // The where text is pasted into the SQL, so an unknown column makes the server reject
            // the statement. The message check confirms the server's text is carried in the
            // exception.
            SqlException e = Assert.Throws<SqlException>(() => DeviceInfoDAL.GetDeviceInfoByWhere("NoSuchColumn=1"));
            Assert.Contains("no such column: NoSuchColumn", e.Message);
            // Reading a new row right after the failure shows the shared connection is left
            // usable.
            DeviceInfo device = Make.Device("出错之后", 1);
            Assert.Equivalent(device, DeviceInfoDAL.GetDeviceInfoByID(device.ID));
        }

        [Fact]
        public void ConnectionOpensAgainAfterItWasClosed()
        {
            // After an explicit Close, simply reading DBHelper.Connection must hand back an open
            // connection, and a query through DBHelper must still work.
            DBHelper.Connection.Close();
            Assert.Equal(ConnectionState.Open, DBHelper.Connection.State);
            Assert.Equal(1, DBHelper.GetScalar("select 1"));
        }

        [Fact]
        public void GetUserByLoginIdSkipsDeletedUsers()
        {
            // The same user is flagged deleted and then restored, so the null and non-null lookups
            // differ only by IsDelete.
            UserInfo user = Make.User(Make.Role("登录", 1), "登录", 1);
            user.IsDelete = true;
            Assert.True(UserInfoDAL.UpdateUserInfo(user));
            Assert.Null(UserInfoDAL.GetUserByLoginId(user.LoginID));
            user.IsDelete = false;
            Assert.True(UserInfoDAL.UpdateUserInfo(user));
            Assert.Equal(user.UserID, UserInfoDAL.GetUserByLoginId(user.LoginID).UserID);
        }

        [Fact]
        public void RoleRightsByRoleAndParentAreThatRolesRightsUnderThatParent()
        {
            // Decoys surround the one expected right: role's right on a node under another parent,
            // role's right on the parent itself, and the other role's right on the child. Only
            // role's right on child belongs to that role and sits directly under parent.
            RoleInfo role = Make.Role("父节点权限", 1);
            RoleInfo other = Make.Role("父节点权限", 2);
            SysFun parent = Make.Node("父节点", 0, 1);
            SysFun child = Make.Node("子节点", parent.NodeId, 1);
            RoleRight right = Make.Right(role, child);
            // Adding 100000 gives a ParentNodeId that differs from parent's, so this node lies
            // outside parent.
            Make.Right(role, Make.Node("别处的节点", parent.NodeId + 100000, 1));
            Make.Right(role, parent);
            Make.Right(other, child);
            Assert.Equal(right.RoleRightId, Assert.Single(RoleRightDAL.GetRoleRightByRoleIdAndParentNodeId(role.RoleId, parent.NodeId)).RoleRightId);
        }

        [Fact]
        public void TopWithAnOrderReturnsTheFirstNInThatOrder()
        {
            // One tag shared by every row here lets the where clauses select exactly these three
            // rows in each table.
            string tag = Make.Tag();
            RoleInfo[] roles = Enumerable.Range(1, 3).Select(i => Make.Role(tag, i)).ToArray();
            SysFun[] nodes = Enumerable.Range(1, 3).Select(i => Make.Node(tag, 0, i)).ToArray();
            DeviceInfo[] devices = Enumerable.Range(1, 3).Select(i => Make.Device(tag, i)).ToArray();
            // Probes and users copy the state of their device or the DisCount of their role, so
            // each table holds the values 1, 2 and 3.
            ProbeInfo[] probes = devices.Select(d => Make.Probe(d, tag, d.DeviceState)).ToArray();
            UserInfo[] users = roles.Select(r => Make.User(r, tag, r.DisCount)).ToArray();
            RoleRight[] rights = nodes.Select(n => Make.Right(roles[0], n)).ToArray();
            UserDevice[] userDevices = devices.Select(d => Make.UserDevice(users[0], d, tag)).ToArray();
            // With a column name in front this reads, for example, DeviceType='tag'. Tags are hex
            // digits only, so they need no escaping inside the quotes.
            string where = "='" + tag + "'";

            // Top 2 ordered by state descending out of 1, 2 and 3 keeps 3 then 2, which proves
            // both the limit and the order.
            Assert.Equal(new[] { 3, 2 }, DeviceInfoDAL.GetDeviceInfoByWhere(2, "DeviceType" + where, "DeviceState", "desc").Select(d => d.DeviceState));
            Assert.Equal(new[] { 3, 2 }, ProbeInfoDAL.GetProbeInfoByWhere(2, "ProbeType" + where, "ProbeState", "desc").Select(p => p.ProbeState));
            Assert.Equal(new[] { 3, 2 }, RoleInfoDAL.GetRoleList(2, "RoleDesc" + where, "DisCount", "desc").Select(r => r.DisCount));
            Assert.Equal(new[] { 3, 2 }, SysFunDAL.GetSysFunByWhere(2, "DisplayName" + where, "DisplayOrder", "desc").Select(n => n.DisplayOrder));
            Assert.Equal(new[] { 3, 2 }, UserInfoDAL.GetUserInfoBySqlWhere(2, "CompanvName" + where, "UserState", "desc").Select(u => u.UserState));
            // Rights and user-device links are ordered by ID instead, which expects later inserts
            // to get larger IDs, so the last two made come back newest first.
            Assert.Equal(new[] { rights[2].RoleRightId, rights[1].RoleRightId }, RoleRightDAL.GetRoleRightByWhere(2, "RoleId=" + roles[0].RoleId, "RoleRightId", "desc").Select(r => r.RoleRightId));
            Assert.Equal(new[] { userDevices[2].ID, userDevices[1].ID }, UserDeviceDAL.GetUserDeviceByWhere(2, "SpreadField" + where, "ID", "desc").Select(u => u.ID));
        }

        [Fact]
        public void EmptyWhereOrEmptyOrderLeavesThatClauseOut()
        {
            // One row per table keeps the comparisons below from being between empty lists.
            DeviceInfo device = Make.Device("全部", 1);
            RoleInfo role = Make.Role("全部", 1);
            UserInfo user = Make.User(role, "全部", 1);
            SysFun node = Make.Node("全部", 0, 1);
            RoleRight right = Make.Right(role, node);
            Make.UserDevice(user, device, "全部");
            Make.Probe(device, "全部", 1);

            // Top 0 with an empty where must return every row, matching the All method once both
            // are sorted by ID descending.
            Assert.Equal(DeviceInfoDAL.GetDeviceInfoAll().Select(d => d.ID).OrderByDescending(id => id), DeviceInfoDAL.GetDeviceInfoByWhere(0, "", "ID", "desc").Select(d => d.ID));
            Assert.Equal(ProbeInfoDAL.GetProbeInfoAll().Select(p => p.ID).OrderByDescending(id => id), ProbeInfoDAL.GetProbeInfoByWhere(0, "", "ID", "desc").Select(p => p.ID));
            Assert.Equal(UserDeviceDAL.GetUserDeviceAll().Select(u => u.ID).OrderByDescending(id => id), UserDeviceDAL.GetUserDeviceByWhere(0, "", "ID", "desc").Select(u => u.ID));
            Assert.Equal(RoleInfoDAL.GetRoleInfoAll().Select(r => r.RoleId).OrderByDescending(id => id), RoleInfoDAL.GetRoleList(0, "", "RoleId", "desc").Select(r => r.RoleId));
            Assert.Equal(UserInfoDAL.GetUserAll().Select(u => u.UserID).OrderByDescending(id => id), UserInfoDAL.GetUserInfoBySqlWhere(0, "", "UserID", "desc").Select(u => u.UserID));
            Assert.Equal(SysFunDAL.GetSysFunAll().Select(n => n.NodeId).OrderByDescending(id => id), SysFunDAL.GetSysFunByWhere(0, "", "NodeId", "desc").Select(n => n.NodeId));
            Assert.Equal(RoleRightDAL.GetRoleRightAll().Select(r => r.RoleRightId).OrderByDescending(id => id), RoleRightDAL.GetRoleRightByWhere(0, "", "RoleRightId", "desc").Select(r => r.RoleRightId));

            // An empty order with a where still finds the single matching row, and its columns
            // read back equal to what was written.
            Assert.Equivalent(role, Assert.Single(RoleInfoDAL.GetRoleList(0, "RoleId=" + role.RoleId, "", "")));
            Assert.Equivalent(user, Assert.Single(UserInfoDAL.GetUserInfoBySqlWhere(0, "UserID=" + user.UserID, "", "")));
            Assert.Equivalent(node, Assert.Single(SysFunDAL.GetSysFunByWhere(0, "NodeId=" + node.NodeId, "", "")));
            Assert.Equivalent(right, Assert.Single(RoleRightDAL.GetRoleRightByWhere(0, "RoleRightId=" + right.RoleRightId, "", "")));
        }
    }
}
