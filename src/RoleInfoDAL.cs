/*
 * Maps the RoleInfo table to RoleInfo objects through DBHelper. Query methods build SQL and pass
 * it to one of two GetRoleInfoBySql overloads, which turn DataTable rows into a list; single-role
 * lookups take the first element or return null. Update, delete and insert go straight to
 * DBHelper. They report success from the affected row count or return the new identity value.
 * Every member is static and no state is shared between calls.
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
    /// 角色信息DAL
    /// </summary>
    public class RoleInfoDAL
    {
        #region  辅助方法，充datatable中导ilist中

        /// <summary>
        /// 将Datatable中的数据导到ilist中
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static IList<RoleInfo> GetRoleInfoBySql(string sql, params SqlParameter[] parameters)
        {
            // Parameterized variant of the mapper. RoleId, DisCount and IsDelete are converted
            // without DBNull checks, so NULL in those columns throws. RoleName and RoleDesc turn
            // DBNull into an empty string through ToString.
            List<RoleInfo> roleInfoList = new List<RoleInfo>();
            DataTable dt = DBHelper.GetDataSet(sql, parameters);
            foreach (DataRow dr in dt.Rows)
            {
                RoleInfo roleInfo = new RoleInfo();

                roleInfo.RoleId = Convert.ToInt32(dr["RoleId"]);
                roleInfo.RoleName = dr["RoleName"].ToString();
                roleInfo.RoleDesc = dr["RoleDesc"].ToString();
                roleInfo.DisCount = Convert.ToInt32(dr["DisCount"]);
                roleInfo.IsDelete = Convert.ToBoolean(dr["IsDelete"]);
                roleInfoList.Add(roleInfo);
            }
            return roleInfoList;
        }
        #endregion



        #region  辅助方法，充datatable中导ilist中

        /// <summary>
        /// 将Datatable中的数据导到ilist中
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static IList<RoleInfo> GetRoleInfoBySql(string sql)
        {
            // Same row mapping for plain SQL strings; the result is an empty list when nothing
            // matches.
            List<RoleInfo> roleInfoList = new List<RoleInfo>();
            DataTable dt = DBHelper.GetDataSet(sql);
            foreach (DataRow dr in dt.Rows)
            {
                RoleInfo roleInfo = new RoleInfo();

                roleInfo.RoleId = Convert.ToInt32(dr["RoleId"]);
                roleInfo.RoleName = dr["RoleName"].ToString();
                roleInfo.RoleDesc = dr["RoleDesc"].ToString();
                roleInfo.DisCount = Convert.ToInt32(dr["DisCount"]);
                roleInfo.IsDelete = Convert.ToBoolean(dr["IsDelete"]);
                roleInfoList.Add(roleInfo);
            }
            return roleInfoList;
        }
        #endregion


        /// <summary>
        /// 查询所有的角色
        /// </summary>
        /// <returns></returns>
        public static IList<RoleInfo> GetRoleInfoAll()
        {
            string sql = "select * from RoleInfo";
            return GetRoleInfoBySql(sql);
        }


        /// <summary>
        /// 根据编码获得一个角色（若没找到返回null）
        /// </summary>
        /// <param name="id">表示角色编码的id值</param>
        /// <returns></returns>
        public static RoleInfo GetRoleById(int id)
        {
            // Uses select *, so the table must contain all five columns the mapper reads.
            string sql = "select * from RoleInfo where RoleId=@RoleId";
            SqlParameter sqpr = new SqlParameter("RoleId", id);

            IList<RoleInfo> ls_role = GetRoleInfoBySql(sql, sqpr);
            if (ls_role.Count > 0)
            {
                // Only the first row is returned if several share the id; null signals no match.
                return ls_role[0];
            }
            return null;
        }

        /// <summary>
        /// 根据名称获得一个角色（若没找到返回null）
        /// </summary>
        /// <param name="RoleName">角色名称</param>
        /// <returns></returns>
        public static RoleInfo GetRoleByRoleName(string RoleName)
        {
            // Role names are matched exactly as the database compares them; if duplicates exist,
            // the first row returned wins.
            string sql = "select * from RoleInfo where RoleName=@RoleName";
            SqlParameter sqpr = new SqlParameter("RoleName", RoleName);

            IList<RoleInfo> ls_role = GetRoleInfoBySql(sql, sqpr);
            if (ls_role.Count > 0)
            {
                return ls_role[0];
            }
            return null;
        }

        /// <summary>
        /// 查询角色列表
        /// </summary>
        /// <returns> List(GenObj_RoleInfo);</returns>
        public static IList<RoleInfo> GetRoleList(string where)
        {
            // The where text is inserted verbatim, so it must be a non-empty condition. Results
            // come back with the highest RoleId first.
            string sql = "select * from RoleInfo where " + where + " order by RoleId desc";
            return GetRoleInfoBySql(sql);
        }

        /// <summary>   
        /// 获得列表数据    
        /// </summary>
        /// <param name="Top">前Top条</param>
        /// <param name="strWhere">查询条件</param>
        /// <param name="filedOrder">排序字段</param>
        /// <param name="xushu">顺序或倒序</param>
        /// <returns></returns>
        public static IList<RoleInfo> GetRoleList(int Top, string strWhere, string filedOrder, string xushu)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select ");
            // For example, Top = 5 produces "select top 5 RoleId,..."; zero or a negative Top
            // returns all matching rows.
            if (Top > 0)
            {
                sql.Append("top " + Top);
            }
            sql.Append(" RoleId,RoleName,RoleDesc,DisCount,IsDelete,IsDelete");
            sql.Append(" from RoleInfo");
            // strWhere and filedOrder are trimmed, so they must be non-null; a blank value leaves
            // out its clause.
            if (strWhere.Trim() != "")
            {
                sql.Append(" where " + strWhere);
            }
            if (filedOrder.Trim() != "")
            {
                // xushu is only appended when an order field is given, so filedOrder "RoleName"
                // with xushu "asc" yields " order by RoleName asc", and xushu is ignored
                // otherwise.
                sql.Append(" order by " + filedOrder);
                sql.Append(" " + xushu);
            }
            return GetRoleInfoBySql(sql.ToString());
        }

        /// <summary>
        /// 根据id删除角色
        /// </summary>
        /// <param name="RoleId"></param>
        /// <returns></returns>
        public static bool DeleteRoleName(int RoleId)
        {
            string sql = "delete from RoleInfo where RoleId=@RoleId";
            SqlParameter sqpr = new SqlParameter("RoleId", RoleId);
            // True only when at least one row was removed; an unknown RoleId returns false.
            int rows = DBHelper.ExecuteCommand(sql, sqpr);
            if (rows > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 修改角色信息
        /// </summary>
        /// <param name="roleInfo"></param>
        /// <returns></returns>
        public static bool UpdateRole(RoleInfo roleInfo)
        {
            // Overwrites all four editable columns of the row matching RoleId.
            string sql = "update RoleInfo set RoleName=@RoleName,RoleDesc=@RoleDesc,DisCount=@DisCount,IsDelete=@IsDelete where RoleId=@RoleId";
            SqlParameter[] sqpr = new SqlParameter[]
			{
				new SqlParameter("RoleName",roleInfo.RoleName),
				new SqlParameter("RoleDesc",roleInfo.RoleDesc),
				new SqlParameter("DisCount",roleInfo.DisCount),
				new SqlParameter("IsDelete",roleInfo.IsDelete),
				new SqlParameter("RoleId",roleInfo.RoleId)
			};
            // False means no row has the given RoleId.
            int rows = DBHelper.ExecuteCommand(sql, sqpr);
            if (rows > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 新增角色
        /// </summary>
        /// <param name="roleInfo"></param>
        /// <returns></returns>
        public static int AddRoleInfo(RoleInfo roleInfo)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("insert into RoleInfo(");
            sql.Append("RoleName,RoleDesc,DisCount,IsDelete)");
            sql.Append(" values (");
            sql.Append("@RoleName,@RoleDesc,@DisCount,@IsDelete)");
            // Selecting @@IDENTITY after the insert makes the batch's scalar result the new
            // RoleId.
            sql.Append(";select @@IDENTITY");



            // The array order differs from the column list, which works because SqlClient binds
            // parameters by name, not position.
            SqlParameter[] sqpr = new SqlParameter[]
			{
				new SqlParameter("RoleName",roleInfo.RoleName),
				new SqlParameter("RoleDesc",roleInfo.RoleDesc),
				new SqlParameter("IsDelete",roleInfo.IsDelete),
				new SqlParameter("DisCount",roleInfo.DisCount)
			};
            return DBHelper.GetScalar(sql.ToString(), sqpr);
        }


    }
}
