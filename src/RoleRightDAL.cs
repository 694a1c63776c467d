/*
 * Reads and writes rows of the RoleRight table, which pairs a role id with a node id, and turns
 * each row into a RoleRight object. Query methods only build SQL text and parameters and hand them
 * to one of two private mappers. These pull a DataTable through DBHelper.GetDataSet and, for each
 * row, resolve the role through RoleInfoDAL.GetRoleById and the node through
 * SysFunDAL.GetSysFunByNodeId. Insert, update and delete go straight to DBHelper, taking the ids
 * from the Role and Node objects held by the RoleRight passed in.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;
using ServerTestModel;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

namespace ServerTestDAL
{
    /// <summary>
    /// 操作角色权限的类
    /// </summary>
    public class RoleRightDAL
    {
        #region 私有的，通过sql返回角色集合
        /// <summary>
        /// 通过sql返回角色集合
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static IList<RoleRight> GetRoleRightBySql(string sql)
        {
            //声明一个集合对象
            List<RoleRight> roleRightlist = new List<RoleRight>();

            //创建一个DataTable,用于存储返回的数据
            DataTable dataTable = DBHelper.GetDataSet(sql);
            //使用DataTable来遍历返回的数据
            foreach (DataRow dataRow in dataTable.Rows)
            {
                //创建一个roleRight类的对象
                RoleRight roleRight = new RoleRight();

                //基于取到的数据构建一个roleRight对象
                //1实例化对象
                roleRight.RoleRightId = Convert.ToInt32(dataRow["RoleRightId"]);
                // The table is fully buffered before this loop, so the shared connection is free
                // for these per-row lookups. Each row costs two more calls, so 10 rows mean 20
                // lookups. A DBNull id makes Convert.ToInt32 throw, and Role and Node hold
                // whatever the lookups return.
                roleRight.Role = RoleInfoDAL.GetRoleById(Convert.ToInt32(dataRow["RoleId"]));
                roleRight.Node = SysFunDAL.GetSysFunByNodeId(Convert.ToInt32(dataRow["NodeId"]));
                //2添加到List中去
                roleRightlist.Add(roleRight);
            }
            return roleRightlist;
        }
        #endregion
         
        #region 私有的，通过sql返回角色集合
        /// <summary>
        /// 通过sql返回角色集合
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static IList<RoleRight> GetRoleRightBySql(string sql, params SqlParameter[] parameters)
        {
            //声明一个集合对象
            List<RoleRight> roleRightlist = new List<RoleRight>();

            //创建一个DataTable,用于存储返回的数据
            DataTable dataTable = DBHelper.GetDataSet(sql, parameters);
            //使用DataTable来遍历返回的数据
            foreach (DataRow dataRow in dataTable.Rows)
            {
                //创建一个roleRight类的对象
                RoleRight roleRight = new RoleRight();

                //基于取到的数据构建一个roleRight对象
                //1实例化对象
                roleRight.RoleRightId = Convert.ToInt32(dataRow["RoleRightId"]);
                // Same row mapping as the parameterless overload; only the query differs, because
                // the parameters are passed to GetDataSet. A change to either mapper has to be
                // repeated in the other.
                roleRight.Role = RoleInfoDAL.GetRoleById(Convert.ToInt32(dataRow["RoleId"]));
                roleRight.Node = SysFunDAL.GetSysFunByNodeId(Convert.ToInt32(dataRow["NodeId"]));
                //2添加到List中去
                roleRightlist.Add(roleRight);
            }
            return roleRightlist;
        }
        #endregion
        #region 获取所有的角色信息
        /// <summary>
        /// 获取所有的角色信息
        /// </summary>
        /// <returns></returns>
        public static IList<RoleRight> GetRoleRightAll()
        {
            //声明sql语句
            string sql = "select * from RoleRight";
            //返回查询出来的集合对象
            return RoleRightDAL.GetRoleRightBySql(sql);
        }
        #endregion

        #region 通过id得到角色权限类对象
        /// <summary>
        /// 通过id得到角色权限类对象
        /// </summary>
        /// <param name="id">记录id</param>
        /// <returns>角色权限类对象</returns>
        public static RoleRight GetRoleRightById(int id)
        {
            //声明参数列表
            String sql = "select * from RoleRight where RoleRightId=@RoleRightId";
            SqlParameter roleRightId = new SqlParameter("RoleRightId", id);
            IList<RoleRight> roleRights = RoleRightDAL.GetRoleRightBySql(sql, roleRightId);

            // At most the first mapped row is returned; null means no row had that id.
            if (roleRights.Count > 0)
            {
                return roleRights[0];
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region 根据条件查询角色权限
        /// <summary>
        /// 根据条件查询角色权限
        /// </summary>
        /// <param name="where">查询条件主要根据RoleId</param>
        /// <returns></returns>
        public static IList<RoleRight> GetRoleRightByWhere(string where)
        {
            //声明sql语句
            String sql ="select * from RoleRight where "+where+" order by RoleRightId desc";
            // where is spliced in as raw SQL. "RoleId=3" gives select * from RoleRight where
            // RoleId=3 order by RoleRightId desc. An empty condition leaves where directly before
            // order by, which the server rejects, so a condition is required. Results come newest
            // id first.
            return GetRoleRightBySql(sql);
        }
        #endregion

        #region  通过sql语句、排序方式返回角色信息
        /// <summary>
        /// 通过sql语句、排序方式返回角色信息
        /// </summary>
        /// <param name="top"></param>
        /// <param name="where"></param>
        /// <param name="filedOrder"></param>
        /// <param name="xushu"></param>
        /// <returns></returns>
        public static IList<RoleRight> GetRoleRightByWhere(int top, string where, string filedOrder, string xushu)
        {
            // With top=5, where="RoleId=2", filedOrder="NodeId" and xushu="desc", this builds
            // select Top 5 RoleRightId,NodeId,RoleId from RoleRight where RoleId=2 order by NodeId
            // desc.
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append("select ");
            // A top of 0 or less leaves out Top, and every matching row is returned.
            if (top > 0)
            {
                strSQL.Append("Top " + top);
            }
            // Only the three columns the mapper reads are selected; the leading space separates
            // them from the Top value.
            strSQL.Append(" RoleRightId,NodeId,RoleId");
            strSQL.Append(" from RoleRight");
            // A blank where or filedOrder skips that clause, but a null one throws on Trim, so
            // pass an empty string. xushu is appended as raw text, and only when an order field is
            // given.
            if (where.Trim() != "")
            {
                strSQL.Append(" where ");
                strSQL.Append(where);
            }
            if (filedOrder.Trim() != "")
            {
                strSQL.Append(" order by " + filedOrder + " " + xushu + "");
            }
            return RoleRightDAL.GetRoleRightBySql(strSQL.ToString());
        }

        #endregion


        #region 根据roleid和parentId查找权限
        /// <summary>
        /// 根据roleid和parentId查找权限
        /// </summary>
        /// <param name="RoleId">要查询的角色的ID</param>
        /// <param name="ParentNodeId">父栏目编号</param>
        /// <returns></returns>
        public static IList<RoleRight> GetRoleRightByRoleIdAndParentNodeId(int RoleId, int ParentNodeId)
        {
            //声明sql语句
            String sql = "select * from RoleRight where RoleId =@roleId and NodeId in(select NodeId from SysFun where ParentNodeId=@nodeId)";
            //声明参数列表
            SqlParameter[] parameter = { new SqlParameter("@roleId",RoleId),
                                       new SqlParameter("@nodeId",ParentNodeId)
                                       };
            // The subquery keeps only the rights of RoleId whose NodeId is a direct child of
            // ParentNodeId in SysFun. Both ids are sent as parameters.
            return GetRoleRightBySql(sql, parameter);
        }


        #endregion

        #region 添加
        /// <summary>
        /// 添加角色权限
        /// </summary>
        /// <param name="roleRight">角色权限对象</param>
        public static int AddRoleRight(RoleRight roleRight)
        {
            //拼接语句
            StringBuilder strSQL = new StringBuilder();
            // The insert and the identity select run as one batch on the same connection, so
            // @@identity reads the RoleRightId just generated. GetScalar converts it to int.
            strSQL.Append("insert into RoleRight(");
            strSQL.Append("RoleId,NodeId)");//返回id至上
            strSQL.Append(" values(@RoleId,@NodeId)");
            strSQL.Append(";select @@identity");

            // Role and Node must be set, since their ids are read here; the RoleRightId of the
            // argument is ignored.
            SqlParameter[] parameters = new SqlParameter[]{
                                     new SqlParameter("@RoleId",roleRight.Role.RoleId),
                                     new SqlParameter("@NodeId",roleRight.Node.NodeId)
                                     };

            return DBHelper.GetScalar(strSQL.ToString(), parameters);
        }
        #endregion


        #region 更新
        //修改角色权限信息
        public static bool UpdateRoleRight(RoleRight roleRight)
        {
            //声明一个sql命令
            StringBuilder strSql = new StringBuilder("update RoleRight set ");
            //添加第一个参数值
            strSql.Append("RoleId=@RoleId,NodeId=@NodeId");
            //声明要更新的条件
            strSql.Append(" where RoleRightId=@RoleRightId");
            //声明参数列表
            SqlParameter[] parameters = {
                                     new SqlParameter("@RoleId",roleRight.Role.RoleId),
                                     new SqlParameter("@NodeId",roleRight.Node.NodeId),
                                     new SqlParameter("@RoleRightId",roleRight.RoleRightId)
                                     };
            // RoleId and NodeId are both overwritten together. The method returns false when no
            // row has that RoleRightId.
            int result = DBHelper.ExecuteCommand(strSql.ToString(), parameters);
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 通过角色权限编号删除一个角色权限信息
        /// <summary>
        /// 通过角色权限编号删除一个角色权限信息
        /// </summary>
        /// <param name="id">角色权限编号</param>
        /// <returns>成功删除返回true，否则返回false</returns>
        public static bool DeleteRoleRight(int id)
        {
            //声明一个参数
            String sql = "delete from RoleRight where RoleRightId=@RoleRightId";
            // A missing id affects zero rows, so the method returns false rather than throwing.
            SqlParameter roleRightId = new SqlParameter("RoleRightId", id);
            int result = DBHelper.ExecuteCommand(sql, roleRightId);
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        } 
        #endregion

    }
}
