/*
 * Reads and writes rows of the DeviceInfo table through DBHelper. It turns each returned DataTable
 * row into a DeviceInfo object and turns each DeviceInfo back into SQL parameters. All members are
 * static and keep no state. Query methods build a SQL string and pass it, with or without
 * parameters, to one of the two GetDeviceInfoBySql overloads, which differ in how they treat NULL
 * columns. Insert and update go straight to DBHelper: an insert returns the new identity, and
 * update and delete report success from the affected row count.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
using ServerTestModel;
namespace ServerTestDAL
{
    /// <summary>
    /// 数据访问类:DeviceInfoDAL
    /// </summary>
    public class DeviceInfoDAL
    {

        #region 辅助，转换函数

        /// <summary>
        /// Maps the rows of an unparameterized query into a list, which is empty when the query
        /// returns no rows. Columns are read by name, so the query must return all thirteen columns
        /// used here, or the indexer throws. ID and DeviceState are converted without a DBNull
        /// check, and Convert.ToInt32 throws on DBNull, so those columns must be non-null here. The
        /// nullable int and double columns become null, and MAC becomes an empty string.
        /// </summary>
        private static IList<DeviceInfo> GetDeviceInfoBySql(string sql)
        {
            List<DeviceInfo> deviceinfoList = new List<DeviceInfo>();
            DataTable dt = DBHelper.GetDataSet(sql);
            //将dt中的数据转到集合中并返回
            foreach (DataRow dr in dt.Rows)
            {
                DeviceInfo deviceInfo = new DeviceInfo();
                deviceInfo.ID = Convert.ToInt32(dr["ID"]);
                deviceInfo.IP = dr["IP"].ToString();
                deviceInfo.DeviceID = dr["DeviceID"].ToString();
                deviceInfo.DevicePwd = dr["DevicePwd"].ToString();
                deviceInfo.DeviceState = Convert.ToInt32(dr["DeviceState"]);
                deviceInfo.DeviceType = dr["DeviceType"].ToString();
                deviceInfo.MAC = dr["MAC"] is DBNull ? "" : dr["MAC"].ToString();
                deviceInfo.InPutStatus = dr["InPutStatus"] is DBNull ? (int?)null : Convert.ToInt32(dr["InPutStatus"]);
                deviceInfo.InRelayStatus = dr["InRelayStatus"] is DBNull ? (int?)null : Convert.ToInt32(dr["InRelayStatus"]);
                deviceInfo.VersionInfo = dr["VersionInfo"].ToString();
                deviceInfo.ProbeIndex = dr["ProbeIndex"] is DBNull ? (int?)null : Convert.ToInt32(dr["ProbeIndex"]);
                deviceInfo.LimitTemp = dr["LimitTemp"] is DBNull ? (double?)null : Convert.ToDouble(dr["LimitTemp"]);
                deviceInfo.LowerTemp = dr["LowerTemp"] is DBNull ? (double?)null : Convert.ToDouble(dr["LowerTemp"]);

                deviceinfoList.Add(deviceInfo);
            }
            return deviceinfoList;
        }

        /// <summary>
        /// Same mapping as the overload above, but for parameterized queries, and it is more
        /// tolerant of NULL. When ID or DeviceState is DBNull, the field keeps its default value
        /// instead of throwing. IP, DeviceID, DevicePwd and DeviceType become empty strings.
        /// </summary>
        private static IList<DeviceInfo> GetDeviceInfoBySql(string sql, params SqlParameter[] parameters)
        {
            List<DeviceInfo> deviceinfoList = new List<DeviceInfo>();
            DataTable dt = DBHelper.GetDataSet(sql, parameters);
            //将dt中的数据转到集合中并返回
            foreach (DataRow dr in dt.Rows)
            {
                DeviceInfo deviceInfo = new DeviceInfo();
                if (!(dr["ID"] is DBNull))
                {
                    deviceInfo.ID = Convert.ToInt32(dr["ID"]);
                }
                deviceInfo.InPutStatus = dr["InPutStatus"] is DBNull ? (int?)null : Convert.ToInt32(dr["InPutStatus"]);
                deviceInfo.InRelayStatus = dr["InRelayStatus"] is DBNull ? (int?)null : Convert.ToInt32(dr["InRelayStatus"]);
                deviceInfo.MAC = dr["MAC"] is DBNull ? "" : dr["MAC"].ToString();
                deviceInfo.IP = dr["IP"] is DBNull ? "" : dr["IP"].ToString();
                deviceInfo.DeviceID = dr["DeviceID"] is DBNull ? "" : dr["DeviceID"].ToString();
                deviceInfo.DevicePwd = dr["DevicePwd"] is DBNull ? "" : dr["DevicePwd"].ToString();
                if (!(dr["DeviceState"] is DBNull))
                {
                    deviceInfo.DeviceState = Convert.ToInt32(dr["DeviceState"]);
                }
                deviceInfo.DeviceType = dr["DeviceType"] is DBNull ? "" : dr["DeviceType"].ToString();
                // No DBNull check is needed here, because DBNull.ToString() gives an empty string,
                // the same result the checked string columns get.
                deviceInfo.VersionInfo = dr["VersionInfo"].ToString();
                deviceInfo.ProbeIndex = dr["ProbeIndex"] is DBNull ? (int?)null : Convert.ToInt32(dr["ProbeIndex"]);
                deviceInfo.LimitTemp = dr["LimitTemp"] is DBNull ? (double?)null : Convert.ToDouble(dr["LimitTemp"]);
                deviceInfo.LowerTemp = dr["LowerTemp"] is DBNull ? (double?)null : Convert.ToDouble(dr["LowerTemp"]);

                deviceinfoList.Add(deviceInfo);
            }
            return deviceinfoList;
        }

        #endregion

        #region  数据库操作方法

        /// <summary>
        /// 获取所有设备信息
        /// </summary>
        /// <returns></returns>
        public static IList<DeviceInfo> GetDeviceInfoAll()
        {
            // Relies on the table containing every column the mapper reads; the rows come back in
            // no guaranteed order.
            string sql = "select * from DeviceInfo";
            return GetDeviceInfoBySql(sql);
        }

        /// <summary>
        /// 根据id获取设备的信息
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static DeviceInfo GetDeviceInfoByID(int ID)
        {
            StringBuilder strSql = new StringBuilder();
            // The explicit column list has to keep every column the mapper reads, even though only
            // the ID filter matters here.
            strSql.Append("select ID,MAC,IP,DeviceID,DevicePwd,VersionInfo,DeviceType,DeviceState,InRelayStatus,InPutStatus,ProbeIndex,LimitTemp,LowerTemp from DeviceInfo where ");
            strSql.Append("ID=@ID");
            SqlParameter sqpr = new SqlParameter("ID", ID);

            IList<DeviceInfo> ls_deviceinfo = GetDeviceInfoBySql(strSql.ToString(), sqpr);
            // Returns null when no row has this ID; if several rows matched, only the first is
            // returned.
            if (ls_deviceinfo.Count > 0)
            {
                return ls_deviceinfo[0];
            }
            return null;
        }

        /// <summary>
        /// 根据条件查询设备
        /// </summary>
        /// <param name="sqlwhere">带后面的条件（where 后面的字符）</param>
        /// <returns></returns>
        public static IList<DeviceInfo> GetDeviceInfoByWhere(string sqlwhere)
        {
            StringBuilder strSql = new StringBuilder();
            // The sqlwhere text goes in verbatim after "where", so it must be a complete,
            // non-empty SQL condition.
            strSql.Append("select * from DeviceInfo where ");
            strSql.Append(sqlwhere);
            return GetDeviceInfoBySql(strSql.ToString());
        }
        /// <summary>
        /// 根据条件查询设备
        /// </summary>
        /// <param name="Top">前Top条</param>
        /// <param name="sqlwhere">带后面的条件（where 后面的字符）</param>
        /// <returns></returns>
        public static IList<DeviceInfo> GetDeviceInfoByWhere(int Top, string sqlwhere, string filedOrder, string xushu)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select ");
            // With Top = 10 this yields "select top 10 ID,..."; a Top of zero or less leaves the
            // row count unlimited.
            if (Top > 0)
            {
                strSql.Append("top " + Top);
            }
            strSql.Append(" ID,MAC,IP,DeviceID,DevicePwd,DeviceState,DeviceType,InPutStatus,InRelayStatus,VersionInfo,");
            strSql.Append("ProbeIndex,LimitTemp,LowerTemp");
            strSql.Append(" from DeviceInfo");
            // Trim is called on sqlwhere, filedOrder and xushu, so each must be non-null; empty or
            // blank values just skip their clause.
            if (sqlwhere.Trim() != "")
            {
                strSql.Append(" where ");
                strSql.Append(sqlwhere);
            }
            if (filedOrder.Trim() != "")
            {
                strSql.Append(" order by " + filedOrder);
            }
            // Appended after the ordering, so filedOrder "ID" with xushu "desc" produces " order
            // by ID desc".
            if (xushu.Trim() != "")
            {
                strSql.Append(" " + xushu);
            }
            return GetDeviceInfoBySql(strSql.ToString());
        }

        /// <summary>
        /// 根据id删除设备
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static bool DeleteDeviceInfo(int ID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from DeviceInfo where ID=@ID");
            SqlParameter sqpr = new SqlParameter("@ID", ID);

            // Returns true only when DBHelper reports at least one deleted row, so an unknown ID
            // gives false.
            int rows = DBHelper.ExecuteCommand(strSql.ToString(), sqpr);
            if (rows > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 添加设备信息
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static int AddDeviceInfo(DeviceInfo device)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.Append("insert into DeviceInfo( ");
            strSql.Append("MAC,IP,DeviceID,DevicePwd,VersionInfo,DeviceType,DeviceState,InRelayStatus,InPutStatus");
            strSql.Append(",ProbeIndex,LimitTemp,LowerTemp)");
            strSql.Append(" values(");
            strSql.Append("@MAC,@IP,@DeviceID,@DevicePwd,@VersionInfo,@DeviceType,@DeviceState,@InRelayStatus,@InPutStatus");
            strSql.Append(",@ProbeIndex,@LimitTemp,@LowerTemp)");
            // The batch ends by selecting @@IDENTITY, so the scalar coming back is the identity
            // value the insert just generated.
            strSql.Append(";select @@IDENTITY");

            // SqlClient matches these parameters by name, so their order need not follow the
            // column list. However, the DBNull fixes below address entries by index, so 6, 7, 9,
            // 10 and 11 must stay InPutStatus, InRelayStatus, ProbeIndex, LimitTemp and LowerTemp.
            SqlParameter[] sqpr ={
                new SqlParameter("@MAC",device.MAC),    
                new SqlParameter("@IP",device.IP),    
                new SqlParameter("@DeviceID",device.DeviceID),    
                new SqlParameter("@DevicePwd",device.DevicePwd),    
                new SqlParameter("@DeviceState",device.DeviceState),    
                new SqlParameter("@DeviceType",device.DeviceType),    
                new SqlParameter("@InPutStatus",device.InPutStatus),    
                new SqlParameter("@InRelayStatus",device.InRelayStatus),    
                new SqlParameter("@VersionInfo",device.VersionInfo),    
                new SqlParameter("@ProbeIndex",device.ProbeIndex),    
                new SqlParameter("@LimitTemp",device.LimitTemp),    
                new SqlParameter("@LowerTemp",device.LowerTemp),
            };
            // A nullable without a value gives the parameter a null Value, which ADO.NET treats as
            // not supplied. Setting DBNull stores SQL NULL instead; for example, a null LimitTemp
            // makes sqpr[10] DBNull and the column NULL.
            if (!device.ProbeIndex.HasValue)
            {
                sqpr[9].Value = DBNull.Value;
            }
            if (!device.LimitTemp.HasValue)
            {
                sqpr[10].Value = DBNull.Value;
            }
            if (!device.LowerTemp.HasValue)
            {
                sqpr[11].Value = DBNull.Value;
            }
            if (!device.InPutStatus.HasValue)
            {
                sqpr[6].Value = DBNull.Value;
            }
            if (!device.InRelayStatus.HasValue)
            {
                sqpr[7].Value = DBNull.Value;
            }

            // Passes the whole batch to DBHelper.GetScalar, whose int result is returned to the
            // caller as the new ID.
            return DBHelper.GetScalar(strSql.ToString(), sqpr);
        }

        /// <summary>
        /// 更新设备
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static bool UpdateDeviceInfo(DeviceInfo device)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update DeviceInfo set ");
            strSql.Append("MAC=@MAC,IP=@IP,DeviceID=@DeviceID,DevicePwd=@DevicePwd,");
            strSql.Append("DeviceState=@DeviceState,DeviceType=@DeviceType,InPutStatus=@InPutStatus,");
            strSql.Append("InRelayStatus=@InRelayStatus,VersionInfo=@VersionInfo,ProbeIndex=@ProbeIndex,LimitTemp=@LimitTemp,LowerTemp=@LowerTemp");
            strSql.Append(" where ID=@ID");
            // Same index layout as the insert, with @ID appended at index 12 so the DBNull fixes
            // below still hit the right entries.
            SqlParameter[] sqpr ={   
                new SqlParameter("@MAC",device.MAC),    
                new SqlParameter("@IP",device.IP),    
                new SqlParameter("@DeviceID",device.DeviceID),    
                new SqlParameter("@DevicePwd",device.DevicePwd),    
                new SqlParameter("@DeviceState",device.DeviceState),    
                new SqlParameter("@DeviceType",device.DeviceType),    
                new SqlParameter("@InPutStatus",device.InPutStatus),    
                new SqlParameter("@InRelayStatus",device.InRelayStatus),    
                new SqlParameter("@VersionInfo",device.VersionInfo),    
                new SqlParameter("@ProbeIndex",device.ProbeIndex),    
                new SqlParameter("@LimitTemp",device.LimitTemp),    
                new SqlParameter("@LowerTemp",device.LowerTemp),    
                new SqlParameter("@ID",device.ID),    
            };
            // Nullable fields without a value are sent as DBNull, so the update clears those
            // columns to NULL instead of failing on a missing parameter.
            if (!device.ProbeIndex.HasValue)
            {
                sqpr[9].Value = DBNull.Value;
            }
            if (!device.LimitTemp.HasValue)
            {
                sqpr[10].Value = DBNull.Value;
            }
            if (!device.LowerTemp.HasValue)
            {
                sqpr[11].Value = DBNull.Value;
            }
            if (!device.InPutStatus.HasValue)
            {
                sqpr[6].Value = DBNull.Value;
            }
            if (!device.InRelayStatus.HasValue)
            {
                sqpr[7].Value = DBNull.Value;
            }

            // Every column is overwritten from the object. False means no row has device.ID.
            int rows = DBHelper.ExecuteCommand(strSql.ToString(), sqpr);
            if (rows > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
