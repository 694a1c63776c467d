/*
 * Runs one xUnit test per data-access class, plus one for DBHelper itself, against the live
 * database. Each entity test creates rows through Make and reads them back through every lookup
 * method. Assert.Equivalent compares each result with the written object, including nested objects
 * such as Device, User, UserRole and Node. The test then changes some fields, updates, reads
 * again, deletes and expects null. The Database collection keeps these tests from running in
 * parallel with one another, since they share the same tables.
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
    /// 每个 DAL 一个测试：写入、读回、更新、删除
    /// </summary>
    [Collection("Database")]
    public class JobTests
    {
        /// <summary>
        /// Exercises every DBHelper entry point, with and without SqlParameter arguments, on a
        /// RoleInfo row it inserts with literal SQL and deletes at the end. ExecuteCommand is
        /// expected to return the affected row count, 1 each time here.
        /// </summary>
        [Fact]
        public void DBHelperRunsSqlWithAndWithoutParameters()
        {
            Assert.Equal(1, DBHelper.ExecuteCommand("insert into RoleInfo(RoleName,RoleDesc,DisCount,IsDelete) values('DBHelper','无参数',3,0)"));
            // max(RoleId) takes the highest id when several rows named DBHelper exist. The rest of
            // the test then works on the newest such row.
            int id = DBHelper.GetScalar("select max(RoleId) from RoleInfo where RoleName='DBHelper'");
            Assert.Equal(id, DBHelper.GetScalar("select RoleId from RoleInfo where RoleId=@RoleId", new SqlParameter("@RoleId", id)));
            Assert.Equal(1, DBHelper.ExecuteCommand("update RoleInfo set DisCount=@DisCount where RoleId=@RoleId", new SqlParameter("@DisCount", 7), new SqlParameter("@RoleId", id)));

            DataTable table = DBHelper.GetDataSet("select * from RoleInfo where RoleName='DBHelper'");
            // The casts check the types that come back: RoleId and DisCount as int, IsDelete as
            // bool. DisCount must already show the update to 7.
            Assert.Contains(table.Rows.Cast<DataRow>(), row => (int)row["RoleId"] == id && (int)row["DisCount"] == 7 && (bool)row["IsDelete"] == false);
            table = DBHelper.GetDataSet("select RoleDesc from RoleInfo where RoleId=@RoleId", new SqlParameter("@RoleId", id));
            Assert.Equal("无参数", table.Rows[0]["RoleDesc"]);
            // Each reader sits in a using block, so it is closed before the next DBHelper call.
            using (SqlDataReader reader = DBHelper.GetReader("select RoleName from RoleInfo where RoleName='DBHelper'"))
            {
                Assert.True(reader.Read());
                Assert.Equal("DBHelper", reader.GetString(0));
            }
            using (SqlDataReader reader = DBHelper.GetReader("select DisCount from RoleInfo where RoleId=@RoleId", new SqlParameter("@RoleId", id)))
            {
                Assert.True(reader.Read());
                Assert.Equal(7, reader.GetInt32(0));
            }
            Assert.Equal(1, DBHelper.ExecuteCommand("delete from RoleInfo where RoleId=@RoleId", new SqlParameter("@RoleId", id)));
        }

        [Fact]
        public void Devices()
        {
            // Every filtered lookup below uses this DeviceType, so Assert.Single holds only while
            // no other device row has the same value from Make.Tag.
            string type = Make.Tag();
            DeviceInfo device = Make.Device(type, 1);
            Assert.True(device.ID > 0);
            // Assert.Equivalent compares property by property, so the read must return every
            // field, nullable ones included, exactly as written.
            Assert.Equivalent(device, DeviceInfoDAL.GetDeviceInfoByID(device.ID));
            Assert.Equivalent(device, Assert.Single(DeviceInfoDAL.GetDeviceInfoAll(), d => d.ID == device.ID));
            Assert.Equivalent(device, Assert.Single(DeviceInfoDAL.GetDeviceInfoByWhere("DeviceType='" + type + "'")));
            // The overload that takes 0, a filter, an order column and a direction must give the
            // same single row as the plain filter.
            Assert.Equivalent(device, Assert.Single(DeviceInfoDAL.GetDeviceInfoByWhere(0, "DeviceType='" + type + "'", "ID", "desc")));

            device.IP = "127.0.0.9";
            device.DeviceState = 2;
            // A non-integral LimitTemp checks that the fraction survives the round trip.
            device.LimitTemp = 40.75;
            Assert.True(DeviceInfoDAL.UpdateDeviceInfo(device));
            Assert.Equivalent(device, DeviceInfoDAL.GetDeviceInfoByID(device.ID));
            Assert.True(DeviceInfoDAL.DeleteDeviceInfo(device.ID));
            // After deletion, the by-id lookup must return null rather than throw.
            Assert.Null(DeviceInfoDAL.GetDeviceInfoByID(device.ID));
        }

        [Fact]
        public void Probes()
        {
            string type = Make.Tag();
            ProbeInfo probe = Make.Probe(Make.Device("探头设备", 1), type, 1);
            Assert.True(probe.ID > 0);
            // The equivalence includes the nested Device, so GetProbeInfoByID must rebuild the
            // whole DeviceInfo, not just its id.
            Assert.Equivalent(probe, ProbeInfoDAL.GetProbeInfoByID(probe.ID));
            Assert.Equivalent(probe, Assert.Single(ProbeInfoDAL.GetProbeInfoAll(), p => p.ID == probe.ID));
            Assert.Equivalent(probe, Assert.Single(ProbeInfoDAL.GetProbeInfoByWhere("ProbeType='" + type + "'")));
            Assert.Equivalent(probe, Assert.Single(ProbeInfoDAL.GetProbeInfoByWhere(0, "ProbeType='" + type + "'", "ID", "desc")));

            // Pointing the probe at a second device checks that UpdateProbeInfo rewrites the
            // device link as well as the plain fields.
            probe.Device = Make.Device("探头设备", 2);
            probe.Temp = -18.5;
            probe.ProbeState = 0;
            Assert.True(ProbeInfoDAL.UpdateProbeInfo(probe));
            Assert.Equivalent(probe, ProbeInfoDAL.GetProbeInfoByID(probe.ID));
            Assert.True(ProbeInfoDAL.DeleteProbeInfo(probe.ID));
            Assert.Null(ProbeInfoDAL.GetProbeInfoByID(probe.ID));
        }

        [Fact]
        public void Roles()
        {
            string desc = Make.Tag();
            RoleInfo role = Make.Role(desc, 5);
            Assert.True(role.RoleId > 0);
            Assert.Equivalent(role, RoleInfoDAL.GetRoleById(role.RoleId));
            Assert.Equivalent(role, RoleInfoDAL.GetRoleByRoleName(role.RoleName));
            Assert.Equivalent(role, Assert.Single(RoleInfoDAL.GetRoleInfoAll(), r => r.RoleId == role.RoleId));
            // RoleDesc carries the tag, so this filter finds exactly the role made above.
            Assert.Equivalent(role, Assert.Single(RoleInfoDAL.GetRoleList("RoleDesc='" + desc + "'")));
            Assert.Equivalent(role, Assert.Single(RoleInfoDAL.GetRoleList(0, "RoleDesc='" + desc + "'", "RoleId", "desc")));

            role.RoleName = Make.Tag();
            role.DisCount = 9;
            role.IsDelete = false;
            Assert.True(RoleInfoDAL.UpdateRole(role));
            Assert.Equivalent(role, RoleInfoDAL.GetRoleById(role.RoleId));
            Assert.True(RoleInfoDAL.DeleteRoleName(role.RoleId));
            Assert.Null(RoleInfoDAL.GetRoleById(role.RoleId));
        }

        [Fact]
        public void MenuNodes()
        {
            string name = Make.Tag();
            SysFun parent = Make.Node(name, 0, 1);
            SysFun node = Make.Node(name, parent.NodeId, 2);
            // The child is added after its parent, so the assertion expects NodeId to grow in
            // insert order.
            Assert.True(node.NodeId > parent.NodeId);
            Assert.Equivalent(node, SysFunDAL.GetSysFunByNodeId(node.NodeId));
            // GetSysFunByParentNodeId must return only the child, not the parent itself.
            Assert.Equivalent(node, Assert.Single(SysFunDAL.GetSysFunByParentNodeId(parent.NodeId)));
            Assert.Equivalent(node, Assert.Single(SysFunDAL.GetSysFunAll(), n => n.NodeId == node.NodeId));
            // With strict set to true, both nodes must be present and no other row may be. The
            // comparison does not check their order.
            Assert.Equivalent(new[] { node, parent }, SysFunDAL.GetSysFunByWhere("DisplayName='" + name + "'"), true);
            Assert.Equivalent(new[] { parent, node }, SysFunDAL.GetSysFunByWhere(0, "DisplayName='" + name + "'", "DisplayOrder", "asc"), true);

            node.DisplayName = Make.Tag();
            node.NodeURL = "Page/Updated.aspx";
            node.ParentNodeId = 0;
            Assert.True(SysFunDAL.UpdateSysFun(node));
            Assert.Equivalent(node, SysFunDAL.GetSysFunByNodeId(node.NodeId));
            // Moving the node to the root with ParentNodeId 0 leaves the parent with no children.
            Assert.Empty(SysFunDAL.GetSysFunByParentNodeId(parent.NodeId));
            Assert.True(SysFunDAL.DeleteSysFun(node.NodeId));
            Assert.Null(SysFunDAL.GetSysFunByNodeId(node.NodeId));
        }

        [Fact]
        public void RoleRights()
        {
            RoleInfo role = Make.Role("权限", 1);
            SysFun parent = Make.Node("父节点", 0, 1);
            // The right points at a child of parent, which is what
            // GetRoleRightByRoleIdAndParentNodeId searches by.
            RoleRight right = Make.Right(role, Make.Node("子节点", parent.NodeId, 1));
            Assert.True(right.RoleRightId > 0);
            Assert.Equivalent(right, RoleRightDAL.GetRoleRightById(right.RoleRightId));
            Assert.Equivalent(right, Assert.Single(RoleRightDAL.GetRoleRightAll(), r => r.RoleRightId == right.RoleRightId));
            Assert.Equivalent(right, Assert.Single(RoleRightDAL.GetRoleRightByWhere("RoleId=" + role.RoleId)));
            Assert.Equivalent(right, Assert.Single(RoleRightDAL.GetRoleRightByWhere(0, "RoleId=" + role.RoleId, "RoleRightId", "desc")));
            Assert.Equivalent(right, Assert.Single(RoleRightDAL.GetRoleRightByRoleIdAndParentNodeId(role.RoleId, parent.NodeId)));

            // Switching the right to a top-level node checks that UpdateRoleRight rewrites the
            // node link.
            right.Node = Make.Node("另一个节点", 0, 2);
            Assert.True(RoleRightDAL.UpdateRoleRight(right));
            Assert.Equivalent(right, RoleRightDAL.GetRoleRightById(right.RoleRightId));
            Assert.True(RoleRightDAL.DeleteRoleRight(right.RoleRightId));
            Assert.Null(RoleRightDAL.GetRoleRightById(right.RoleRightId));
        }

        [Fact]
        public void Users()
        {
            string company = Make.Tag();
            RoleInfo role = Make.Role("用户", 1);
            // 先有一个用户，新的 UserID 便不会碰巧等于插入的行数 1
            Make.User(role, Make.Tag(), 1);
            UserInfo user = Make.User(role, company, 1);
            // Matching the highest UserID shows that AddUserInfo returned the new row's id.
            Assert.Equal(UserInfoDAL.GetUserAll().Max(u => u.UserID), user.UserID);
            Assert.Equivalent(user, UserInfoDAL.GetUserByID(user.UserID));
            Assert.Equivalent(user, UserInfoDAL.GetUserByLoginId(user.LoginID));
            Assert.Equivalent(user, Assert.Single(UserInfoDAL.GetUserAll(), u => u.UserID == user.UserID));
            // The filter value comes from Make.Tag, so only the user made with it matches. The
            // same where text also goes through both GetUserInfoBySqlWhere overloads below.
            Assert.Equivalent(user, Assert.Single(UserInfoDAL.GetUserByWhere("CompanvName='" + company + "'")));
            Assert.Equivalent(user, Assert.Single(UserInfoDAL.GetUserInfoBySqlWhere("CompanvName='" + company + "'")));
            Assert.Equivalent(user, Assert.Single(UserInfoDAL.GetUserInfoBySqlWhere(0, "CompanvName='" + company + "'", "UserID", "desc")));

            user.UserName = "李四";
            user.Gender = false;
            // Giving the user another role checks that the update rewrites UserRole, and the next
            // read compares the nested role.
            user.UserRole = Make.Role("另一个角色", 2);
            // An EndTime with a time of day checks that hours, minutes and seconds survive the
            // write and read, not only the date.
            user.EndTime = new DateTime(2027, 6, 30, 12, 15, 30);
            Assert.True(UserInfoDAL.UpdateUserInfo(user));
            Assert.Equivalent(user, UserInfoDAL.GetUserByID(user.UserID));
            Assert.True(UserInfoDAL.DeleteUserByID(user.UserID));
            Assert.Null(UserInfoDAL.GetUserByID(user.UserID));
        }

        [Fact]
        public void UserDevices()
        {
            string spread = Make.Tag();
            // The user, its role and the device are all made inline, so every read compares the
            // nested User, its UserRole and Device.
            UserDevice userDevice = Make.UserDevice(Make.User(Make.Role("持有者", 1), "公司", 1), Make.Device("用户设备", 1), spread);
            Assert.True(userDevice.ID > 0);
            Assert.Equivalent(userDevice, UserDeviceDAL.GetUserDeviceByID(userDevice.ID));
            Assert.Equivalent(userDevice, Assert.Single(UserDeviceDAL.GetUserDeviceAll(), u => u.ID == userDevice.ID));
            Assert.Equivalent(userDevice, Assert.Single(UserDeviceDAL.GetUserDeviceByWhere("SpreadField='" + spread + "'")));
            Assert.Equivalent(userDevice, Assert.Single(UserDeviceDAL.GetUserDeviceByWhere(0, "SpreadField='" + spread + "'", "ID", "desc")));

            // A second device and a new SpreadField check that UpdateUserDevice rewrites both the
            // link and the text.
            userDevice.Device = Make.Device("用户设备", 2);
            userDevice.SpreadField = Make.Tag();
            Assert.True(UserDeviceDAL.UpdateUserDevice(userDevice));
            Assert.Equivalent(userDevice, UserDeviceDAL.GetUserDeviceByID(userDevice.ID));
            Assert.True(UserDeviceDAL.DeleteUserDevice(userDevice.ID));
            Assert.Null(UserDeviceDAL.GetUserDeviceByID(userDevice.ID));
        }
    }
}
